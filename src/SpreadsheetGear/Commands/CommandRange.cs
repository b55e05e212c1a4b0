using System;
using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Advanced.Cells;
using RangeState = RangeAdapter.AreaCursor.RangeState;
using WorkbookSet = WorkbookSetImpl;
using RangeStateFlags = RangeAdapter.AreaCursor.RangeState.RangeStateFlags;

namespace SpreadsheetGear.Commands
{
	/// <summary>
	/// Base class for command objects that work on the passed in Range.
	/// SpreadsheetGear.Commands
	/// </summary>
	public abstract class CommandRange : Command
	{
		#region Private members

		IRange _range;
		IRange? _reselectRange;
		bool _reselectOnUndoRedo;

		#endregion

		#region Constructor

		/// <summary>
		/// Constructor
		/// </summary>
		public CommandRange(IRange range) : base(range.Worksheet.Workbook)
		{
			_range = range;
			_reselectOnUndoRedo = true;
		}

		#endregion

		#region Public members

		/// <summary>
		/// Gets the range being operated on.
		/// </summary>
		public IRange Range
		{
			get {return _range;}
		}

		/// <summary>
		/// Cleans up this object.
		/// </summary>
		public override void Dispose()
		{
			if (_rangeState != null)
			{
				_rangeState.Dispose();
				_rangeState = null;
			}
			base.Dispose();
		}
	
		/// <summary>
		/// Gets the type of undo support that is support by this command.
		/// </summary>
		public override CommandUndoSupport UndoSupport
		{
			get
			{
				// A command that keeps no undo flags reports no undo support, so nothing is saved
				// for it.
				return UndoFlags == CommandRangeUndoFlags.None ? CommandUndoSupport.None : CommandUndoSupport.Full;
			}
		}
		#endregion

		#region Protected members

		/// <summary>
		/// Gets or sets the UndoFlags for the RangeState that will automatically be saved for you.
		/// </summary>
		protected virtual CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.None; }
		}
		protected override bool Undo()
		{
			// Only valid after a state was saved. The field is then cleared, so a second Undo
			// without a new save would fail.
			_rangeState!.Undo();
			_rangeState = null;
			return true;
		}

		#endregion

		#region Internal members

		internal override bool HasValidUndoState
		{
			get
			{
				// Undo is possible only while a saved state exists and the RangeState still
				// reports it as valid.
				return _rangeState != null && _rangeState.IsValid();
			}
		}

		internal virtual IRange ModifiedRange
		{
			get
			{
				return Range;
			}
		}

		internal override async Task BeforeExecuteAsync(UiJob uiJob, bool redo)
		{
			await AsyncBridge.AwaitJob(uiJob, base.BeforeExecuteAsync(uiJob, redo));
			await AsyncBridge.AwaitJob(uiJob, SaveRangeStateAsync(uiJob));
			// This runs after the state is saved, so the saved state reflects the cells before the
			// redo, not the reselection.
			if (redo && ReselectOnUndoRedo)
				GetUndoRedoSelectRange(true).Select();
		}

		internal override async Task BeforeUndoAsync(UiJob uiJob)
		{
			await AsyncBridge.AwaitJob(uiJob, base.BeforeUndoAsync(uiJob));
			if (ReselectOnUndoRedo)
				GetUndoRedoSelectRange(false).Select();
		}

		internal bool ReselectOnUndoRedo
		{
			get { return _reselectOnUndoRedo; }
			set { _reselectOnUndoRedo = value; }
		}

		internal IRange? ReselectRange
		{
			get { return _reselectRange; }
			set { _reselectRange = value; }
		}

		internal void CheckSingleRange()
		{
			RangeValidator.CheckSingleAreaOnly(Range);
		}

		internal virtual IRange GetUndoRedoSelectRange(bool redo)
		{
			// An explicit ReselectRange takes priority. Otherwise redo selects ModifiedRange,
			// which a subclass may change, and undo selects the original Range.
			return ReselectRange != null ? ReselectRange : redo ? ModifiedRange : Range;
		}
		internal RangeStateFlags UndoFlagsToRangeStateFlags
		{
			// This direct cast requires CommandRangeUndoFlags and RangeStateFlags to use the same
			// bit values.
			get {return (RangeStateFlags)UndoFlags;}
		}
		internal virtual Task SaveRangeStateAsync(UiJob uiJob)
		{
			// A state is saved only when the manager supports undo and the command's flags are not
			// None, so commands that need no undo never copy any cells.
			if (CommandManager.UndoSupported && UndoSupport == CommandUndoSupport.Full)
				return WorkbookSet.RunOrInvokeAsync(uiJob, () => _rangeState = new RangeState(ModifiedRange, UndoFlagsToRangeStateFlags));
			return Task.CompletedTask;
		}

		#endregion

		#region Named Commands

		/// <summary>
		/// Clear range format and contents
		/// </summary>
		public class Clear : CommandRange
		{
			/// <summary>
			/// Constructor that takes in the range.
			/// </summary>
			public Clear(IRange range) : base(range)
			{
			}

			/// <summary>
			/// The "Document Undo" text string that is displayed in the Edit | Undo menu.
			/// </summary>
			public override string DisplayText
			{
				get {return "Clear";}
			}
			protected override CommandRangeUndoFlags UndoFlags
			{
				get { return CommandRangeUndoFlags.Formats | CommandRangeUndoFlags.Values | CommandRangeUndoFlags.Hyperlinks |
					CommandRangeUndoFlags.MergeState | CommandRangeUndoFlags.Comments | CommandRangeUndoFlags.Validation | 
					CommandRangeUndoFlags.FormatConditions | CommandRangeUndoFlags.AutoFilters;}
			}
			protected override bool Execute()
			{
				Range.Clear();
				return true;
			}
		}

		/// <summary>
		/// Clear range contents
		/// </summary>
		public class ClearContents : CommandRange
		{
			/// <summary>
			/// Constructor that takes in the range.
			/// </summary>
			public ClearContents(IRange range) : base(range)
			{
			}

			/// <summary>
			/// The "Document Undo" text string that is displayed in the Edit | Undo menu.
			/// </summary>
			public override string DisplayText
			{
				get {return "Clear";}
			}
			protected override CommandRangeUndoFlags UndoFlags
			{
				get { return CommandRangeUndoFlags.Values | CommandRangeUndoFlags.Hyperlinks | CommandRangeUndoFlags.AutoFilters;}
			}
			protected override bool Execute()
			{
				Range.ClearContents();
				return true;
			}
		}

		/// <summary>
		/// Clear range formats
		/// </summary>
		public class ClearFormats : CommandRange
		{
			/// <summary>
			/// Constructor that takes in the range.
			/// </summary>
			public ClearFormats(IRange range) : base(range)
			{
			}

			/// <summary>
			/// The "Document Undo" text string that is displayed in the Edit | Undo menu.
			/// </summary>
			public override string DisplayText
			{
				get {return "Clear";}
			}
			protected override CommandRangeUndoFlags UndoFlags
			{
				get { return CommandRangeUndoFlags.Formats | CommandRangeUndoFlags.MergeState | 
					CommandRangeUndoFlags.FormatConditions | CommandRangeUndoFlags.AutoFilters;}
			}
			protected override bool Execute()
			{
				Range.ClearFormats();
				return true;
			}
		}

		/// <summary>
		/// Copy range to clipboard
		/// </summary>
		public class Copy : CommandRange
		{
			/// <summary>
			/// Constructor that takes in the range.
			/// </summary>
			public Copy(IRange range) : base(range)
			{
			}

			/// <summary>
			/// The "Document Undo" text string that is displayed in the Edit | Undo menu.
			/// </summary>
			public override string DisplayText
			{
				get {return "Copy";}
			}
			public override CommandUndoSupport UndoSupport
			{
				// Ignore, because copying leaves the cells unchanged and there is nothing to undo.
				get { return CommandUndoSupport.Ignore;}
			}
			internal override Task<bool> DoWorkAsync(UiJob uiJob, bool redo)
			{
				// A modal job awaits the work directly. Otherwise Execute starts a high-priority
				// UI job and blocks on it until it finishes.
				return uiJob.IsModal ? _DoWorkAsync(uiJob) : Task.FromResult(Execute());
			}
			protected override bool Execute()
			{
				// Blocks the calling thread until the UI job finishes and returns its result.
				return UIManager.RunAndWait<bool>(UiJob.UIPriority.High, uiJob => AsyncBridge.Wait<bool>(uiJob, _DoWorkAsync(uiJob)));
			}
			async Task<bool> _DoWorkAsync(UiJob uiJob)
			{
				CheckSingleRange();
				// We need to ensure that this is executed within the UIThread, but it must also be done within a data lock.
				Action? uiAction = null;
				// Copy and Cut build their clipboard action inside the data lock through
				// RunOrInvokeAsync, then call it here outside that lock.
				await AsyncBridge.AwaitJob(uiJob, WorkbookSet.RunOrInvokeAsync(uiJob, () => uiAction = CommandClipboard.Copy(this, Range)));
				uiAction!();
				return true;
			}

		}

		/// <summary>
		/// Cut range to clipboard
		/// </summary>
		public class Cut : CommandRange
		{
			/// <summary>
			/// Constructor that takes in the range.
			/// </summary>
			public Cut(IRange range) : base(range)
			{
			}

			/// <summary>
			/// The "Document Undo" text string that is displayed in the Edit | Undo menu.
			/// </summary>
			public override string DisplayText
			{
				get {return "Cut";}
			}
			protected override CommandRangeUndoFlags UndoFlags
			{
				get { return CommandRangeUndoFlags.Formats | CommandRangeUndoFlags.Values | CommandRangeUndoFlags.Hyperlinks |
					CommandRangeUndoFlags.MergeState | CommandRangeUndoFlags.Comments | CommandRangeUndoFlags.Validation | 
					CommandRangeUndoFlags.FormatConditions; }
			}
			internal override Task<bool> DoWorkAsync(UiJob uiJob, bool redo)
			{
				return uiJob.IsModal ? _DoWorkAsync(uiJob) : Task.FromResult(Execute());
			}
			protected override bool Execute()
			{
				return UIManager.RunAndWait<bool>(UiJob.UIPriority.High, uiJob => AsyncBridge.Wait<bool>(uiJob, _DoWorkAsync(uiJob)));
			}
			async Task<bool> _DoWorkAsync(UiJob uiJob)
			{
				CheckSingleRange();
				// We need to ensure that this is executed within the UIThread, but it must also be done within a data lock.
				Action? uiAction = null;
				await AsyncBridge.AwaitJob(uiJob, WorkbookSet.RunOrInvokeAsync(uiJob, () => uiAction = CommandClipboard.Cut(this, Range)));
				uiAction!();
				return true;
			}
		}

		/// <summary>
		/// Delete cells from worksheet
		/// </summary>
		public class Delete : CommandRange
		{
			DeleteShiftDirection _shiftDirection;
			bool _useShift;

			/// <summary>
			/// Constructor that takes in the range.
			/// </summary>
			public Delete(IRange range) : base(range)
			{
				_useShift = false;
			}

			/// <summary>
			/// Constructor that takes in the range and shift direction.
			/// </summary>
			public Delete(IRange range, DeleteShiftDirection shiftDirection) : base(range)
			{
				_shiftDirection = shiftDirection;
				_useShift = true;
			}

			/// <summary>
			/// The "Document Undo" text string that is displayed in the Edit | Undo menu.
			/// </summary>
			public override string DisplayText
			{
				get {return "Delete Cells";}
			}

			protected override CommandRangeUndoFlags UndoFlags
			{
				get 
				{
					var flags = CommandRangeUndoFlags.Formats | CommandRangeUndoFlags.Values | CommandRangeUndoFlags.Hyperlinks |
						CommandRangeUndoFlags.MergeState | CommandRangeUndoFlags.Comments | CommandRangeUndoFlags.Validation |
						CommandRangeUndoFlags.FormatConditions | CommandRangeUndoFlags.AutoFilters;
					// When whole columns or rows are deleted, their widths and heights go too, so
					// that information must also be saved for undo.
					if (Range.IsEntireColumns)
						flags |= CommandRangeUndoFlags.ColumnInfo;
					if (Range.IsEntireRows)
						flags |= CommandRangeUndoFlags.RowInfo;
					return flags;
				}
			}

			protected override bool Execute()
			{
				CheckSingleRange();
				IWorkbookSet workbookSet = Range.WorkbookSet;
				((WorkbookSet)workbookSet)._SetRangeState(_rangeState);
				try
				{
					if (_useShift)
						Range.Delete(_shiftDirection);
					else
						Range.Delete();
				}
				finally { ((WorkbookSet)workbookSet)._SetRangeState(null); }
				return true;
			}
			protected override bool Undo()
			{
				// Restore the deleted cells before base.Undo replays the saved state, with the
				// same shift choice Execute used, so the values go back into reopened cells rather
				// than into the cells that slid over.
				_rangeState!.RestoreDeletedCells(_useShift, _shiftDirection);
				return base.Undo ();
			}
		}

		/// <summary>
		/// Insert cells into worksheet
		/// </summary>
		public class Insert : CommandRange
		{
			InsertShiftDirection _shiftDirection;
			bool _useShift;

			/// <summary>
			/// Constructor that takes in the range.
			/// </summary>
			public Insert(IRange range) : base(range)
			{
				_useShift = false;
			}

			/// <summary>
			/// Constructor that takes in the range and shift direction.
			/// </summary>
			public Insert(IRange range, InsertShiftDirection shiftDirection) : base(range)
			{
				_shiftDirection = shiftDirection;
				_useShift = true;
			}

			/// <summary>
			/// The "Document Undo" text string that is displayed in the Edit | Undo menu.
			/// </summary>
			public override string DisplayText
			{
				get {return "Insert Cells";}
			}

			protected override CommandRangeUndoFlags UndoFlags
			{
				// Only formula fixups are saved, because the cells in the inserted block have no
				// earlier contents to restore.
				get {return CommandRangeUndoFlags.FormulaFixups;}
			}

			protected override bool Execute()
			{
				CheckSingleRange();
				IWorkbookSet workbookSet = Range.WorkbookSet;
				((WorkbookSet)workbookSet)._SetRangeState(_rangeState);
				try
				{
					if (_useShift)
						Range.Insert(_shiftDirection);
					else
						Range.Insert();
				}
				finally { ((WorkbookSet)workbookSet)._SetRangeState(null); }
				return true;
			}
			protected override bool Undo()
			{
				if (_useShift)
					Range.Delete(_shiftDirection == InsertShiftDirection.Right ? DeleteShiftDirection.Left : DeleteShiftDirection.Up);
				else
					Range.Delete();
				// This runs after the delete, so the FormulaFixups saved for the range are applied
				// to the restored layout.
				return base.Undo ();
			}
		}

		/// <summary>
		/// Paste from clipboard. Equivalent to Command.PasteSpecial with PasteType=PasteType.All.
		/// </summary>
		public class Paste : PasteSpecial
		{
			/// <summary>
			/// Constructor that takes in the range.
			/// </summary>
			public Paste(IRange range) : base(range, PasteType.All, PasteOperation.None, false, false)
			{
			}

			/// <summary>
			/// The "Document Undo" text string that is displayed in the Edit | Undo menu.
			/// </summary>
			public override string DisplayText
			{
				get {return "Paste";}
			}
		}

		/// <summary>
		/// Paste from clipboard with specific options.
		/// </summary>
		public class PasteSpecial : CommandRange
		{
			#region Public members

			public PasteSpecial(IRange range, PasteType pasteType, PasteOperation pasteOperation, bool skipBlanks, bool transpose) : base(range)
			{
				_pasteType = pasteType;
				_pasteOperation = pasteOperation;
				_skipBlanks = skipBlanks;
				_transpose = transpose;
			}

			/// <summary>
			/// The "Document Undo" text string that is displayed in the Edit | Undo menu.
			/// </summary>
			public override string DisplayText
			{
				get {return "Paste Special";}
			}

			/// <summary>
			/// Gets the type of undo support provided by this command object.
			/// </summary>
			public override CommandUndoSupport UndoSupport
			{	
				// Paste support depends on whether SaveRangeStateForPaste ran. Until a paste has
				// saved its state this reports None, whatever UndoFlags returns.
				get {return _rangeState == null ? CommandUndoSupport.None : CommandUndoSupport.Full;}
			}

			protected override CommandRangeUndoFlags UndoFlags
			{
				get {return PasteTypeToUndoFlags;}
			}
			internal override Task<bool> DoWorkAsync(UiJob uiJob, bool redo)
			{
				return uiJob.IsModal ? _DoWorkAsync(uiJob) : Task.FromResult(Execute());
			}
			protected override bool Execute()
			{
				return UIManager.RunAndWait<bool>(UiJob.UIPriority.High, uiJob => AsyncBridge.Wait<bool>(uiJob, _DoWorkAsync(uiJob)));
			}
			async Task<bool> _DoWorkAsync(UiJob uiJob)
			{
				CheckSingleRange();
				try { await AsyncBridge.AwaitJob(uiJob, CommandClipboard.PasteAsync(uiJob, this, Range, _pasteType, _pasteOperation, _skipBlanks, _transpose, await UIManager.GetWindowAsync(uiJob, Range.Worksheet.Workbook, true))); }
				finally
				{
					((WorkbookSet)Range.WorkbookSet)._SetRangeState(null);
				}
				return true;
			}
			protected virtual void Pasting(IRange pasteRange)
			{
			}
			protected override bool Undo()
			{
				// The cell state is always restored first. Then a redo is kept only when the
				// clipboard still holds the same source range. If it does not, redo history is
				// cleared and false is returned, because replaying the paste would use other
				// contents.
				base.Undo ();
				if (_clipboardRange != null && _clipboardRange == CommandClipboard.Range)
				{
					// Passes the cut source, which may be null when the clipboard came from a
					// copy.
					CommandClipboard.CutRange = _cutRange;
					return true;
				}
				CommandManager.ClearCommandsRedos();
				return false;
			}

			#endregion
			#region Internal members

			/// <summary>
			/// Skipped here because the range the paste will change is not known before it runs.
			/// SaveRangeStateForPaste saves it instead, once the target is resolved.
			/// </summary>
			internal override Task SaveRangeStateAsync(UiJob uiJob)
			{
				// We will call SaveRangeStateForPaste directly.
				return Task.CompletedTask;
			}

			/// <summary>
			/// Called during the paste with the resolved target. Pasting runs first so a subclass
			/// can react before the state is captured. The RangeState is also stored on the
			/// workbook set, and _DoWorkAsync clears it from there in its finally step.
			/// </summary>
			internal void SaveRangeStateForPaste(IRange pasteRange, IRange clipboardRange, IRange? cutRange)
			{
				Pasting(pasteRange);
				if (CommandManager.UndoSupported)
				{
					_rangeState = new RangeState(pasteRange, UndoFlagsToRangeStateFlags);
					_clipboardRange = clipboardRange;
					_cutRange = cutRange;
					((WorkbookSet)Range.WorkbookSet)._SetRangeState(_rangeState);
				}
			}

			CommandRangeUndoFlags PasteTypeToUndoFlags
			{
				get 
				{
					switch (_pasteType)
					{
						// Pasting column widths changes only column information, so only that is
						// saved.
						case PasteType.ColumnWidths: return CommandRangeUndoFlags.ColumnInfo;
						case PasteType.Comments: return CommandRangeUndoFlags.Comments;
						case PasteType.Validation: return CommandRangeUndoFlags.Validation;
						case PasteType.FormulasAndNumberFormats:
						case PasteType.ValuesAndNumberFormats:
							return CommandRangeUndoFlags.Formats | CommandRangeUndoFlags.Values | 
								CommandRangeUndoFlags.Hyperlinks | CommandRangeUndoFlags.MergeState;
						case PasteType.Formats: return CommandRangeUndoFlags.Formats | CommandRangeUndoFlags.MergeState |
							CommandRangeUndoFlags.FormatConditions;
						case PasteType.Formulas:
						case PasteType.Values:
							return CommandRangeUndoFlags.Values | CommandRangeUndoFlags.Hyperlinks;
						// PasteType.All and any type not listed here save everything except
						// AutoFilters and row or column info.
						default: return CommandRangeUndoFlags.Formats | CommandRangeUndoFlags.Values |
							CommandRangeUndoFlags.Hyperlinks | CommandRangeUndoFlags.MergeState |
							CommandRangeUndoFlags.Comments | CommandRangeUndoFlags.Validation | CommandRangeUndoFlags.FormatConditions;
					}
				}
			}
			#endregion

			#region Private members
			IRange? _clipboardRange;
			PasteType _pasteType;
			PasteOperation _pasteOperation;
			bool _skipBlanks;
			bool _transpose;
			IRange? _cutRange;
			#endregion
		}

		#endregion
	}
}
