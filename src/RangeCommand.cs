using System;
using System.Linq;
using System.Threading.Tasks;

using SpreadsheetGear;
using SpreadsheetGear.Commands;
using SpreadsheetGear.Shapes;
using BorderSide = BorderPositions;
using DialogAnswer = MessageResult;
using DialogRequest = EntryFailure;
using FormatAlignmentPageLogic = FormatAlignment.Settings;
using FormatBorderPageLogic = FormatBorders.Settings;
using FormatFontPageLogic = FontFormatting.FontChanges;
using FormatHyperlinkPageLogic = HyperlinkFormatting.HyperlinkState;
using FormatInteriorPageLogic = InteriorChanges;
using FormatNumberPageLogic = NumberFormatting.Options;
using FormatValidationPageLogic = DataValidation.Settings;
using RangeAddress = CellRange;
using RangeUtil = EscWorksheetEventsSuppress;
using WorksheetAPI = RangeAdapter.ProtectionImpl;

abstract partial class RangeCommand : CommandRange
{
	internal RangeCommand(IRange range) : base(range) { }

	internal RangeAdapter Worksheet { get { return (RangeAdapter)Range.Worksheet; } }

	internal WorkbookCloser Manager { get { return UIManager; } }

	/// <summary>
	/// Looks the condition up again by its index in the current range's FormatConditions, so a
	/// reference kept by a command keeps working after undo or redo has rebuilt the collection. The
	/// passed condition must be a FormatConditionAPI, because its Index is read without a null
	/// check.
	/// </summary>
	protected IFormatCondition GetFormatCondition(ref IFormatCondition formatCondition)
	{
		RangeAdapter.AreaCursor.FormatConditionAPI api = formatCondition as RangeAdapter.AreaCursor.FormatConditionAPI;
		formatCondition = Range.FormatConditions[api.Index];
		api = formatCondition as RangeAdapter.AreaCursor.FormatConditionAPI;
		// SetRange is called on the freshly fetched condition, not on the one that was passed in.
		api.SetRange(true);
		return formatCondition;
	}


	/// <summary>
	/// Restoring the default line style removes the edge a neighbouring cell draws against the new
	/// border.
	/// </summary>
	private void ResetBorder(IBorder border)
	{
		border.LineStyle = LineStyle.None;
	}



	/// <summary>
	/// Adds a comments to the current selection.
	/// </summary>
	internal class CommentInsertCommand : RangeCommand
	{
		private IComment insertedComment;
		private string text;

		/// <summary>
		/// Contructs CommentInsertCommand object.
		/// </summary>
		/// <param name="range">active range</param>
		/// <param name="text">comment text string</param>
		internal CommentInsertCommand(IRange range, string text)
			: base(range)
		{
			this.text = text;
		}

		/// <summary>
		/// Gets the created comment
		/// </summary>
		internal IComment Comment
		{
			get
			{
				return insertedComment;
			}
		}

		/// <summary>
		/// Gets the display text.
		/// </summary>
		public override string DisplayText
		{
			get { return "Insert Comment"; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.Comments; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			this.insertedComment = this.Range.AddComment(this.text);
			return true;
		}
	}


	/// <summary>
	/// Adds the <see cref="SpreadsheetGear.FormatConditionType"/>.
	/// </summary>
	internal class FormatConditionAddCommand : RangeCommand
	{
		private IRange targetRange;
		private IFormatCondition formatCondition;
		private FormatConditionType type;
		private FormatConditionOperator condition;
		private string formula1;
		private string formula2;

		/// <summary>
		/// Contructs FormatConditionAddCommand object.
		/// </summary>
		/// <param name="range">active range</param>
		/// <param name="targetRange"><see cref="SpreadsheetGear.IRange"/> format condition is to apply to</param>
		/// <param name="type">format condition type</param>
		/// <param name="condition">condition operator</param>
		/// <param name="formula1">formula 1 string</param>
		/// <param name="formula2">formula 2 string</param>
		internal FormatConditionAddCommand(IRange range, IRange targetRange, FormatConditionType type, FormatConditionOperator condition, string formula1, string formula2)
			: base(range)
		{
			this.targetRange = targetRange;
			this.type = type;
			this.condition = condition;
			this.formula1 = formula1;
			this.formula2 = formula2;
		}

		/// <summary>
		/// Gets the created format cond.
		/// </summary>
		internal IFormatCondition FormatCondition
		{
			get
			{
				return formatCondition;
			}
		}

		/// <summary>
		/// Gets the display text.
		/// </summary>
		public override string DisplayText
		{
			get { return "Add Conditional Format"; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.FormatConditions; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			this.formatCondition = this.targetRange.FormatConditions.Add(type, condition, formula1, formula2);
			return true;
		}
	}

	/// <summary>
	/// Auto Fills the source range into the current range destination range.
	/// </summary>
	internal class AutoFill : RangeCommand
	{
		private IRange range;
		private AutoFillType type;

		/// <summary>
		/// Contructs AutoFill object.
		/// </summary>
		/// <param name="destination">active range</param>
		/// <param name="range">the range to start the autofill with</param>
		/// <param name="type">autofill type</param>
		internal AutoFill(IRange destination, IRange range, AutoFillType type)
			: base(destination)
		{
			this.range = range;
			this.type = type;
		}

		/// <summary>
		/// Gets the display text.
		/// </summary>
		public override string DisplayText
		{
			get { return "Auto Fill"; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.Formats | CommandRangeUndoFlags.Values | CommandRangeUndoFlags.Hyperlinks | CommandRangeUndoFlags.MergeState | CommandRangeUndoFlags.Validation | CommandRangeUndoFlags.FormatConditions; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			this.CheckSingleRange();
			this.Range.AutoFill(range, type);
			return true;
		}

		/// <summary>
		/// Undo covers the source range passed in rather than the destination.
		/// </summary>
		internal override IRange ModifiedRange
		{
			get
			{
				return range;
			}
		}
	}

	internal class AutoFilter : RangeCommand
	{
		private int field;
		private object criteria1;
		private object criteria2;
		private AutoFilterOperator filterOperator;

		internal AutoFilter(IRange range, int field, object criteria1, object criteria2, AutoFilterOperator filterOperator)
			: base(range)
		{
			this.field = field;
			this.criteria1 = criteria1;
			this.criteria2 = criteria2;
			this.filterOperator = filterOperator;

			// A filter change keeps the current selection on undo and redo.
			ReselectOnUndoRedo = false;
		}

		public override string DisplayText { get { return "Filter"; } }

		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.AutoFilters; }
		}

		protected override bool Execute()
		{
			Range.AutoFilter(field, criteria1, filterOperator, criteria2, true);
			return true;
		}
	}

	/// <summary>
	/// Sets the AutoFilter
	/// </summary>
	internal class AutoFilterOn : RangeCommand
	{
		private bool set;

		/// <summary>
		/// Contructs AutoFilterOn object.
		/// </summary>
		/// <param name="range">active range</param>
		/// <param name="set">true to turn AutoFilter on, false to remove AutoFilter</param>
		internal AutoFilterOn(IRange range, bool set)
			: base(range)
		{
			this.set = set;
		}

		/// <summary>
		/// Gets the DisplayText
		/// </summary>
		public override string DisplayText
		{
			get { return "AutoFilter " + (this.set ? "On" : "Off"); }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.AutoFilters; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			// Only turning the filter on requires a single-area range. Turning it off works on any
			// selection.
			if (this.set)
				this.CheckSingleRange();

			Range.AutoFilter();
			return true;
		}
	}

	internal class AutoFilterApply : RangeCommand
	{
		private bool apply;

		internal AutoFilterApply(IRange range, bool apply)
			: base(range)
		{
			this.apply = apply;
		}

		public override string DisplayText { get { return "AutoFilter " + (this.apply ? "Apply" : "Clear"); } }

		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.AutoFilters; }
		}

		protected override bool Execute()
		{
			IAutoFilter af = Range.Worksheet.AutoFilter;

			if (this.apply)
				af.ApplyFilter();
			else
				af.ShowAllData();

			return true;
		}
	}

	/// <summary>
	/// Clears the comments of the current selection.
	/// </summary>
	internal class ClearComments : RangeCommand
	{
		/// <summary>
		/// Contructs ClearComments object.
		/// </summary>
		/// <param name="range">active range</param>
		internal ClearComments(IRange range)
			: base(range)
		{
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return "Clear Comments"; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.Comments; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			this.Range.ClearComments();
			return true;
		}
	}

	internal class ClearOutline : RangeCommand
	{
		internal ClearOutline(IRange range)
			: base(range)
		{
		}

		public override string DisplayText { get { return "Clear Outline"; } }

		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.RowInfo | CommandRangeUndoFlags.ColumnInfo; }
		}

		protected override bool Execute()
		{
			this.CheckSingleRange();
			this.Range.ClearOutline();
			return true;
		}

		internal override IRange ModifiedRange
		{
			get
			{
				// Clearing an outline can affect any row or column, so the whole sheet is
				// recorded.
				return Range.Worksheet.Cells;
			}
		}
	}

	/// <summary>
	/// Fills the data series.
	/// </summary>
	internal class DataSeriesCommand : RangeCommand
	{
		private DataSeriesType type;
		private DataSeriesDate dateUnit;
		private bool columns;
		private bool trend;
		private double stepValue;
		private double stopValue;

		/// <summary>
		/// Contructs DataSeriesCommand object.
		/// </summary>
		/// <param name="range">active range</param>
		/// <param name="type">series type</param>
		/// <param name="dateUnit">date unit</param>
		/// <param name="columns">true for columns, false for rows</param>
		/// <param name="trend">true to adjust for a trend</param>
		/// <param name="stepValue">step value</param>
		/// <param name="stopValue">stop value</param>
		internal DataSeriesCommand(IRange range, DataSeriesType type, DataSeriesDate dateUnit, bool columns, bool trend, double stepValue, double stopValue)
			: base(range)
		{
			this.type = type;
			this.dateUnit = dateUnit;
			this.columns = columns;
			this.trend = trend;
			this.stepValue = stepValue;
			this.stopValue = stopValue;
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return "Data Series"; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.Formats | CommandRangeUndoFlags.Values | CommandRangeUndoFlags.Hyperlinks | CommandRangeUndoFlags.MergeState | CommandRangeUndoFlags.Validation | CommandRangeUndoFlags.FormatConditions; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			this.CheckSingleRange();
			this.Range.DataSeries(this.columns, this.type, this.dateUnit, this.stepValue, this.stopValue, this.trend);
			return true;
		}
	}

	/// <summary>
	/// Deletes the selected conditional format.
	/// </summary>
	internal class DeleteFormatConditionCommand : RangeCommand
	{
		private IFormatCondition formatCondition;

		/// <summary>
		/// Contructs DeleteFormatConditionCommand object.
		/// </summary>
		/// <param name="range">active range</param>
		/// <param name="formatCondition">format condition to be deleted</param>
		internal DeleteFormatConditionCommand(IRange range, IFormatCondition formatCondition)
			: base(range)
		{
			this.formatCondition = formatCondition;
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return "Delete Conditional Format"; }
		}

		internal override IRange ModifiedRange
		{
			get
			{
				return GetFormatCondition(ref formatCondition).AppliesTo;
			}
		}

		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.FormatConditions; }
		}

		protected override bool Execute()
		{
			this.GetFormatCondition(ref formatCondition);
			formatCondition.Delete();
			return true;
		}
	}

	/// <summary>
	/// Deletes the hyerlink the current selection.
	/// </summary>
	internal class DeleteHyperlinkCommand : RangeCommand
	{
		/// <summary>
		/// Contructs DeleteHyperlinkCommand object.
		/// </summary>
		/// <param name="range">active range</param>
		internal DeleteHyperlinkCommand(IRange range)
			: base(range)
		{
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return "Delete Hyperlink"; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.Formats | CommandRangeUndoFlags.Values | CommandRangeUndoFlags.Hyperlinks; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			this.Range.Hyperlinks.Delete();
			return true;
		}
	}

	/// <summary>
	/// Deletes the validation of the current selection
	/// </summary>
	internal class DeleteValidationCommand : RangeCommand
	{
		/// <summary>
		/// Contructs DeleteValidationCommand object.
		/// </summary>
		/// <param name="range">active range</param>
		internal DeleteValidationCommand(IRange range)
			: base(range)
		{
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return "Delete Validation"; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.Validation; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			this.Range.Validation.Delete();
			return true;
		}
	}

	/// <summary>
	/// Enters data as the current selection.
	/// </summary>
	internal partial class CellEntryCommand : RangeCommand
	{
		private readonly string entryText;
		private IRange targetRange;
		private EntryType entryMode;
		private DialogRequest.ValidationFailure validationResult;
		private bool exitCellEdit = true;
		private RichRun.RichText richText;

		/// <summary>
		/// Contructs CellEntryCommand object.
		/// </summary>
		/// <param name="range">active range</param>
		/// <param name="targetRange">target range</param>
		/// <param name="text">text to enter</param>
		/// <param name="type">entry type (normal, array)</param>
		internal CellEntryCommand(IRange range, IRange targetRange, string text, EntryType type)
			: base(type == EntryType.Normal ? targetRange : range)
		{
			this.entryText = text;
			this.targetRange = targetRange;
			this.entryMode = type;
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get
			{
				// Long entries are cut to 32 characters and line breaks become spaces, so the undo
				// text stays on one line.
				string text = UiUtility.Truncate(this.entryText, 32);
				text = text.Replace("\n", " ");
				string address = NameValidator.AddressWithHeadings(this.Range);
				return "Entry '" + text + "' in " + address;
			}
		}

		internal RichRun.RichText RichText
		{
			get
			{
				return richText;
			}
			set
			{
				richText = value;
			}
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.Formats | CommandRangeUndoFlags.Values | CommandRangeUndoFlags.Hyperlinks; }
		}

		public override void Dispose()
		{
			// The shared _rangeState belongs to the undo manager, so only a separately captured
			// state is disposed here.
			if (rangeState != null)
			{
				if (rangeState != this._rangeState)
					// We don't want to dispose the range state that is going to be added to the undo manager
					rangeState.Dispose();
				rangeState = null;
			}

			base.Dispose();
		}

		/// <summary>
		/// The cell value has already been entered at this point. This step only checks it and may
		/// roll it back.
		/// </summary>
		internal override Task<bool> DoWorkAsync(UiJob uiJob, bool redo)
		{
			return ValidateAsync(uiJob);
		}

		internal bool ExitCellEdit
		{
			get
			{
				return exitCellEdit;
			}
			set
			{
				exitCellEdit = value;
			}
		}

		internal bool HasValidationResult
		{
			get
			{
				return ValidationResult != null;
			}
		}

		internal DialogRequest.ValidationFailure ValidationResult
		{
			get
			{
				return validationResult;
			}
		}

		/// <summary>
		/// Nothing is captured when the target cell is not stored in the sheet. An existing
		/// _rangeState is reused when this area contains it, instead of taking a second snapshot.
		/// </summary>
		private void CaptureRangeState(IRange range)
		{
			RangeAdapter.AreaCursor area = RangeUtil.Get(range);
			bool found;
			if (area.GetSheet().GetCells().Find(RangeUtil.Get(targetRange), out found) == null)
				return;

			if (_rangeState != null && area.Contains(_rangeState.GetArea()))
			{
				rangeState = _rangeState;
				return;
			}

			rangeState = new RangeAdapter.AreaCursor.RangeState(area, UndoFlagsToRangeStateFlags);
		}

		/// <summary>
		/// Checks the entered value against the validation of the target range.
		/// </summary>
		/// <returns>false if the entry was rejected and undone; true otherwise</returns>
		private async Task<bool> ValidateAsync(UiJob uiJob)
		{
			// With no captured state there is nothing to roll back, so the entry is always
			// accepted.
			if (rangeState != null)
			{
				IValidation validation = this.targetRange.Validation;

				if (validation.Value) // It's valid
				{
					if (rangeState != this._rangeState)
						// We don't want to dispose the range state that is going to be added to the undo manager
						rangeState.Dispose();
					rangeState = null;
				}
				else
				{
					bool ok = false;
					// While the cell is still being edited, no dialog is shown and ok stays false,
					// so an invalid value is rolled back.
					if (exitCellEdit)
					{
						// When the validation has no error alert, an invalid value is accepted
						// without asking.
						if (validation.ShowError)
						{
							validationResult = new DialogRequest.ValidationFailure(validation);
							await Manager.ShowDialogAsync(validationResult);
							// Only Ok or Yes keeps the value. No, Cancel and any other answer roll
							// it back.
							switch (validationResult.GetResult())
							{
								case DialogAnswer.Ok:
								case DialogAnswer.Yes:
									ok = true;
									break;
								case DialogAnswer.No:
									break;
								default:
									break;
							}
						}
						else
							ok = true;
					}

					if (ok)
					{
						if (rangeState != this._rangeState)
							// We don't want to dispose the range state that is going to be added to the undo manager
							rangeState.Dispose();
						rangeState = null;
					}
					else
					{
						// Restoring the snapshot undoes the entry. Returning false keeps the
						// command out of the undo history, and _rangeState is cleared so it is not
						// disposed or reused later.
						if (rangeState.GetArea() != null)
						{
							rangeState.Undo();
							if (rangeState == this._rangeState)
								this._rangeState = null;
							rangeState = null;
							return false;
						}
						else
							rangeState = null;
					}
				}
			}
			return true;
		}

		private void ApplyRichText()
		{
			// The sheet may have been closed while the dialog was open.
			if (RangeUtil.Get(targetRange).GetWorksheet().IsDisposed)
				return;

			RangeAdapter ws = (RangeAdapter)this.targetRange.Worksheet;
			CellStore.CellInfo info = default(CellStore.CellInfo);
			if (!ws.GetCellInfo(targetRange.Row, targetRange.Column, ref info))
				return;

			if (RichText != null && RichText.IsRich)
			{
				// Each run is written at the running offset pos. For example, runs "ab" and "cde"
				// give characters (0,2) and (2,3). Empty or null runs add nothing.
				int pos = 0;
				for (int i = 0, richRunCount = RichText.RichRunCount; i < richRunCount; i++)
				{
					RichRun richRun = RichText.GetRichRun(i);
					string str = richRun.Text;
					int length = str == null ? 0 : str.Length;
					if (length > 0)
					{
						ICharacters characters = targetRange.GetCharacters(pos, length);
						IFont targetRangeFont = characters.Font;
						characters.Text = str;
						targetRangeFont.Bold = richRun.Bold;
						targetRangeFont.Italic = richRun.Italic;
						targetRangeFont.Name = richRun.Name;
						targetRangeFont.Size = richRun.Size;
						targetRangeFont.Strikethrough = richRun.Strikethrough;
						targetRangeFont.Underline = richRun.Underline;
						targetRangeFont.Color = richRun.Color;
						pos += length;
					}
				}
			}
		}
	}

	/// <summary>
	/// Fills the current selection from top to bottom.
	/// </summary>
	internal class FillDownCommand : RangeCommand
	{
		/// <summary>
		/// Contructs FillDownCommand object.
		/// </summary>
		/// <param name="range">active range</param>
		internal FillDownCommand(IRange range)
			: base(range)
		{
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return "Fill Down"; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.Formats | CommandRangeUndoFlags.Values | CommandRangeUndoFlags.Hyperlinks | CommandRangeUndoFlags.MergeState | CommandRangeUndoFlags.Validation | CommandRangeUndoFlags.FormatConditions; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			this.CheckSingleRange();
			this.Range.FillDown();
			return true;
		}
	}

	/// <summary>
	/// Fills the current selection from right to left.
	/// </summary>
	internal class FillLeftCommand : RangeCommand
	{
		/// <summary>
		/// Contructs FillLeftCommand object.
		/// </summary>
		/// <param name="range">active range</param>
		internal FillLeftCommand(IRange range)
			: base(range)
		{
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return "Fill Left"; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.Formats | CommandRangeUndoFlags.Values | CommandRangeUndoFlags.Hyperlinks | CommandRangeUndoFlags.MergeState | CommandRangeUndoFlags.Validation | CommandRangeUndoFlags.FormatConditions; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			this.CheckSingleRange();
			this.Range.FillLeft();
			return true;
		}
	}


	/// <summary>
	/// Fills the current selection from left to right.
	/// </summary>
	internal class FillRightCommand : RangeCommand
	{
		/// <summary>
		/// Contructs FillRightCommand object.
		/// </summary>
		/// <param name="range">active range</param>
		internal FillRightCommand(IRange range)
			: base(range)
		{
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return "Fill Right"; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.Formats | CommandRangeUndoFlags.Values | CommandRangeUndoFlags.Hyperlinks | CommandRangeUndoFlags.MergeState | CommandRangeUndoFlags.Validation | CommandRangeUndoFlags.FormatConditions; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			this.CheckSingleRange();
			this.Range.FillRight();
			return true;
		}
	}

	/// <summary>
	/// Fills the current selection from bottom to top.
	/// </summary>
	internal class FillUpCommand : RangeCommand
	{
		/// <summary>
		/// Contructs FillUpCommand object.
		/// </summary>
		/// <param name="range">active range</param>
		internal FillUpCommand(IRange range)
			: base(range)
		{
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return "Fill Up"; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.Formats | CommandRangeUndoFlags.Values | CommandRangeUndoFlags.Hyperlinks | CommandRangeUndoFlags.MergeState | CommandRangeUndoFlags.Validation | CommandRangeUndoFlags.FormatConditions; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			this.CheckSingleRange();
			this.Range.FillUp();
			return true;
		}
	}

	/// <summary>
	/// Formats the alignment of the current selection.
	/// </summary>
	internal class AlignmentCommand : RangeCommand
	{
		private FormatAlignmentPageLogic alignmentSettings;

		/// <summary>
		/// Contructs AlignmentCommand object.
		/// </summary>
		/// <param name="range">active range</param>
		internal AlignmentCommand(IRange range)
			: base(range)
		{
			alignmentSettings = new FormatAlignmentPageLogic();
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return Logic.GetDisplayName(); }
		}

		/// <summary>
		/// Gets the logic class.
		/// </summary>
		internal FormatAlignmentPageLogic Logic
		{
			get { return alignmentSettings; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get
			{
				// The flags follow the dirty state of the page, so a dialog that changed nothing
				// records no undo data.
				CommandRangeUndoFlags flags = CommandRangeUndoFlags.None;

				// Merging can discard the values and hyperlinks of the merged-away cells, so those
				// are recorded as well.
				if (Logic.IsMergeSet())
					flags |= CommandRangeUndoFlags.Values | CommandRangeUndoFlags.Hyperlinks | CommandRangeUndoFlags.MergeState;


				if (Logic.IsHorizontalAlignmentSet()
					|| Logic.IsVerticalAlignmentSet()
					|| Logic.IsOrientationSet()
					|| Logic.IsWrapTextSet())
					flags |= CommandRangeUndoFlags.Formats;

				return flags;
			}
		}

		internal override Task<bool> DoWorkAsync(UiJob uiJob, bool redo)
		{
			// Merging is applied first, so the alignment settings that follow land on the merged
			// result.
			bool mergeCells = Logic.IsMergeSet();

			if (mergeCells)
				Range.MergeCells = Logic.GetMerge();

			if (Logic.IsHorizontalAlignmentSet())
				Range.HorizontalAlignment = Logic.GetHorizontalAlignment();

			if (Logic.IsVerticalAlignmentSet())
				Range.VerticalAlignment = Logic.GetVerticalAlignment();

			if (Logic.IsOrientationSet())
				Range.Orientation = Logic.GetOrientation();

			if (Logic.IsWrapTextSet())
				Range.WrapText = Logic.GetWrapText();

			return base.DoWorkAsync(uiJob, redo);
		}
	}


	internal class BordersCommand : RangeCommand
	{
		private FormatBorderPageLogic borderSettings;

		internal BordersCommand(IRange range)
			: base(range)
		{
			borderSettings = new FormatBorderPageLogic();
		}

		public override string DisplayText
		{
			get { return Logic.GetDisplayName(); }
		}

		internal FormatBorderPageLogic Logic
		{
			get { return borderSettings; }
		}

		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.Formats | CommandRangeUndoFlags.FormatBorders; }
		}

		protected override bool Execute()
		{
			Logic.ApplyTo(Range.Borders);

			BorderSide sideOperation = Logic.GetPositions();
			// When any outer side is being set, the facing edge of each neighbouring cell is
			// cleared, so an adjacent opposite border does not compete with the new one.
			if ((sideOperation & BorderSide.All) != 0)
			{
				IRange allCells = Range.Worksheet.Cells;
				// Each area of a multi-area selection is handled on its own with its own bounds,
				// for example an area at row 4, column 2 that is 3 rows by 2 columns gives rows 4
				// to 6 and columns 2 to 3.
				for (int i = 0; i < Range.AreaCount; i++)
				{
					IRange area = Range.Areas[i];
					int minRow = area.Row;
					int maxRow = minRow + area.RowCount - 1;
					int minColumn = area.Column;
					int maxColumn = minColumn + area.ColumnCount - 1;

					// If the worksheet is protected, permit changes while the neighboring borders are reset.
					WorksheetAPI worksheet = null;
					// Permission is taken only when contents are protected. It is always given
					// back in the finally block, even when a reset throws.
					if (Range.Worksheet.ProtectContents)
					{
						worksheet = (WorksheetAPI)Range.Worksheet.Protection;
						worksheet.PermitUnprotect();
					}

					try
					{
						if ((sideOperation & BorderSide.Top) != 0)
						{
							// Row 0 has nothing above it, so no bottom edge is cleared there.
							if (minRow > 0)
								ResetBorder(allCells[minRow - 1, minColumn, minRow - 1, maxColumn].Borders[BordersIndex.EdgeBottom]);
						}

						if ((sideOperation & BorderSide.Left) != 0)
						{
							if (minColumn > 0)
								ResetBorder(allCells[minRow, minColumn - 1, maxRow, minColumn - 1].Borders[BordersIndex.EdgeRight]);
						}

						if ((sideOperation & BorderSide.Right) != 0)
						{
							// 16383 is the last zero-based column index (16384 columns), so there
							// is no column to the right of it.
							if (maxColumn < CellRange.MaxColumn)
								ResetBorder(allCells[minRow, maxColumn + 1, maxRow, maxColumn + 1].Borders[BordersIndex.EdgeLeft]);
						}

						if ((sideOperation & BorderSide.Bottom) != 0)
						{
							// 1048575 is the last zero-based row index (1048576 rows), so there is
							// no row below it.
							if (maxRow < CellRange.MaxRow)
								ResetBorder(allCells[maxRow + 1, minColumn, maxRow + 1, maxColumn].Borders[BordersIndex.EdgeTop]);
						}
					}
					finally
					{
						if (worksheet != null)
							worksheet.PermitReprotect();
					}
				}

			}

			return true;
		}
	}


	/// <summary>
	/// Formats the column width of the current selection.
	/// </summary>
	internal class ColumnWidthCommand : RangeCommand
	{
		private double width;
		private bool autofit;

		/// <summary>
		/// Contructs ColumnWidthCommand object.
		/// </summary>
		/// <param name="range">active range</param>
		/// <param name="width">width</param>
		/// <param name="autofit">true to autofit</param>
		internal ColumnWidthCommand(IRange range, double width, bool autofit)
			: base(range)
		{
			// A negative width is stored as 0.
			this.width = Math.Max(0.0, width);
			this.autofit = autofit;
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return "Column Width"; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.ColumnInfo; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			// Autofit ignores the stored width.
			if (this.autofit)
				this.Range.Columns.AutoFit();
			else
				this.Range.ColumnWidth = this.width;

			return true;
		}
	}

	/// <summary>
	/// Formats the borders of the format condition passed.
	/// </summary>
	internal class FormatConditionBordersCommand : RangeCommand
	{
		private FormatBorderPageLogic logic;
		private IFormatCondition formatCondition;

		/// <summary>
		/// Contructs FormatConditionBordersCommand object.
		/// </summary>
		/// <param name="range">active range</param>
		/// <param name="formatCondition">format condition</param>
		internal FormatConditionBordersCommand(IRange range, IFormatCondition formatCondition)
			: base(range)
		{
			this.formatCondition = formatCondition;
			this.logic = new FormatBorderPageLogic();
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return Logic.GetDisplayName(); }
		}

		internal override IRange ModifiedRange
		{
			get
			{
				return GetFormatCondition(ref formatCondition).AppliesTo;
			}
		}

		/// <summary>
		/// Gets the logic class.
		/// </summary>
		internal FormatBorderPageLogic Logic
		{
			get { return this.logic; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.FormatConditions; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			this.GetFormatCondition(ref formatCondition);
			this.Logic.ApplyTo(formatCondition.Borders);
			return true;
		}
	}

	/// <summary>
	/// Formats the font of the format condition passed.
	/// </summary>
	internal class FormatConditionFontCommand : RangeCommand
	{
		private IFormatCondition formatCondition;
		private FormatFontPageLogic logic;

		/// <summary>
		/// Contructs FormatConditionFontCommand object.
		/// </summary>
		/// <param name="range">active range</param>
		/// <param name="formatCondition">format condition</param>
		internal FormatConditionFontCommand(IRange range, IFormatCondition formatCondition)
			: base(range)
		{
			this.formatCondition = formatCondition;
			this.logic = new FormatFontPageLogic();
		}

		internal override IRange ModifiedRange
		{
			get
			{
				return GetFormatCondition(ref formatCondition).AppliesTo;
			}
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return Logic.Description(); }
		}

		/// <summary>
		/// Gets the logic class.
		/// </summary>
		internal FormatFontPageLogic Logic
		{
			get { return this.logic; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.FormatConditions; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			this.GetFormatCondition(ref formatCondition);
			this.Logic.ApplyTo(formatCondition.Font);
			return true;
		}
	}

	/// <summary>
	/// Formats the conditional format of the current selection using the format condition passed.
	/// </summary>
	internal class FormatFormatCondition : RangeCommand
	{
		private IFormatCondition formatCondition;
		private IFormatCondition secondFormatCondition;
		private bool stopIfTrue;
		private ModifyFlags flags;

		/// <summary>
		/// Contructs FormatFormatCondition object.
		/// </summary>
		/// <param name="range">active range</param>
		/// <param name="formatCondition">format condition</param>
		internal FormatFormatCondition(IRange range, IFormatCondition formatCondition)
			: base(range)
		{
			this.formatCondition = formatCondition;
			this.flags = ModifyFlags.None;
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return "Conditional Format"; }
		}

		internal override IRange ModifiedRange
		{
			get
			{
				IRange range = GetFormatCondition(ref this.formatCondition).AppliesTo;
				RangeAdapter ws = range.Worksheet as RangeAdapter;
				// The address starts from the last column and row indices, and every affected area
				// is unioned into it. Undo then covers the old applies-to range, the copied-from
				// range and the new applies-to range together.
				RangeAddress ra = new RangeAddress(RangeAddress.MaxColumn, RangeAddress.MaxRow);
				ra.Union(RangeUtil.Get(range));
				// The second condition is resolved again in the same way as the first, because it
				// too may be a stale reference.
				if (secondFormatCondition != null)
				{
					IRange range_from_copy = GetFormatCondition(ref this.secondFormatCondition).AppliesTo;
					ra.Union(RangeUtil.Get(range_from_copy));
				}
				if (appliesToRange != null)
				{
					ra.Union(RangeUtil.Get(appliesToRange));
				}
				range = RangeAdapter.AreaCursor.GetRange(ws, ra);
				return range;
			}
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.FormatConditions; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			// The setters below mark which values are dirty. Only the marked values are applied,
			// so anything the user left alone keeps its current setting.
			this.GetFormatCondition(ref this.formatCondition);

			if (HasStopIfTrueValue())
				this.formatCondition.StopIfTrue = this.stopIfTrue;

			if (this.HasCopyFormatValue())
			{
				// CopyFormats expects the current condition to be a FormatConditionFormats.
				this.GetFormatCondition(ref this.secondFormatCondition);
				(this.formatCondition as FormatConditionFormats).CopyFormats(this.secondFormatCondition);
			}

			if (this.HasChangeRangeValue())
			{
				this.formatCondition.ModifyAppliesToRange(this.appliesToRange);
				// The new applies-to range is selected after it is set, so the selection shows
				// where the condition now applies.
				this.appliesToRange.Select();
			}

			return true;
		}


		#region Bits of values that are dirty
		private IRange appliesToRange;

		internal void SetChangeFormatRangeValue(IRange rang)
		{
			this.appliesToRange = rang;
			this.flags |= ModifyFlags.ChangeFormatRange;
		}
		private bool HasChangeRangeValue()
		{
			return (this.flags & ModifyFlags.ChangeFormatRange) != 0;
		}

		internal void SetCopyFormatRangeValue(IFormatCondition rang)
		{
			this.secondFormatCondition = rang;
			this.flags |= ModifyFlags.CopyFormatRange;
		}
		private bool HasCopyFormatValue()
		{
			return (this.flags & ModifyFlags.CopyFormatRange) != 0;
		}

		internal void SetStopIfTrue(bool stop)
		{
			this.stopIfTrue = stop;
			this.flags |= ModifyFlags.StopIfTrue;
		}
		private bool HasStopIfTrueValue()
		{
			return (this.flags & ModifyFlags.StopIfTrue) != 0;
		}
		#endregion

		/// <summary>
		/// Each value is a separate bit, so several settings can be marked dirty at once. All
		/// covers every bit.
		/// </summary>
		private enum ModifyFlags
		{
			None = 0,
			ChangeFormatRange = 1,
			CopyFormatRange = 1 << 1,
			StopIfTrue = 1 << 2,
			All = 0xff,
		}
	}

	/// <summary>
	/// Formats the conditional format of the current selection using the format condition passed.
	/// </summary>
	internal class FormatFormatConditionV2 : RangeCommand
	{
		private IFormatCondition formatCondition;
		private FormatConditionType conditionType;
		private FormatConditionOperator conditionOperator;
		private ContainsOperator containsOperator;
		private TimePeriods timePeriod;
		private string formula1;
		private string formula2;
		private string text;

		/// <summary>
		/// Contructs FormatFormatConditionV2 object.
		/// </summary>
		/// <param name="range">active range</param>
		/// <param name="formatCondition">format condition</param>
		/// <param name="type">format condition type</param>
		internal FormatFormatConditionV2(IRange range, IFormatCondition formatCondition, FormatConditionType type)
			: base(range)
		{
			this.formatCondition = formatCondition;
			this.conditionType = type;
			this.conditionOperator = FormatConditionOperator.None;
			this.containsOperator = 0;
			this.timePeriod = 0;
			this.formula1 = null;
			this.formula2 = null;
			this.text = null;
		}

		internal override IRange ModifiedRange
		{
			get
			{
				return GetFormatCondition(ref this.formatCondition).AppliesTo;
			}
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return "Conditional Format"; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.FormatConditions; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			this.GetFormatCondition(ref formatCondition);

			// Types not listed in this switch leave the condition unchanged, but the command still
			// returns true.
			switch (this.conditionType)
			{
				case FormatConditionType.CellValue:
				case FormatConditionType.Expression:
					// The operator and formulas are null or zero unless a setter has supplied
					// them.
					this.formatCondition.Modify(this.FormatConditionType, this.GetFormatConditionOperator(), this.GetFormula1(), this.GetFormula2());
					break;

				case FormatConditionType.TextString:
					this.formatCondition.Modify(FormatConditionType, GetContainsOperator(), GetText());
					break;

				case FormatConditionType.TimePeriod:
					this.formatCondition.Modify(FormatConditionType, GetTimePeriodsOperator());
					break;

				case FormatConditionType.ColorScale:
				case FormatConditionType.Databar:
				case FormatConditionType.Top10:
				case FormatConditionType.IconSets:
				case FormatConditionType.UniqueValues:
				case FormatConditionType.BlanksCondition:
				case FormatConditionType.AboveAverageCondition:
				case FormatConditionType.NoBlanksCondition:
				case FormatConditionType.ErrorsCondition:
				case FormatConditionType.NoErrorsCondition:
					this.formatCondition.Modify(FormatConditionType);
					break;
			}

			return true;
		}

		#region Bits of values that are dirty
		internal string GetText()
		{
			return text;
		}
		internal void SetText(string val)
		{
			text = val;
		}
		internal string GetFormula1()
		{
			return formula1;
		}
		internal void SetFormula1(string val)
		{
			formula1 = val;
		}
		internal string GetFormula2()
		{
			return formula2;
		}
		internal void SetFormula2(string val)
		{
			formula2 = val;
		}
		internal FormatConditionOperator GetFormatConditionOperator()
		{
			return conditionOperator;
		}
		internal void SetFormatConditionOperator(FormatConditionOperator val)
		{
			conditionOperator = val;
		}
		internal TimePeriods GetTimePeriodsOperator()
		{
			return timePeriod;
		}
		internal void SetTimePeriodsOperator(TimePeriods val)
		{
			timePeriod = val;
		}
		internal ContainsOperator GetContainsOperator()
		{
			return containsOperator;
		}
		internal void SetContainsOperator(ContainsOperator val)
		{
			containsOperator = val;
		}
		internal FormatConditionType FormatConditionType
		{
			get
			{
				return conditionType;
			}
			set
			{
				conditionType = value;
			}
		}
		#endregion
	}

	/// <summary>
	/// Formats the above or below average condition using the format condition passed.
	/// </summary>
	internal class AboveAverageConditionCommand : RangeCommand
	{
		private IFormatCondition formatCondition;
		private AboveBelow aboveBelow;
		private int numSD;
		private AboveAverageFlags flags;

		/// <summary>
		/// Contructs AboveAverageConditionCommand object.
		/// </summary>
		/// <param name="range">active range</param>
		/// <param name="formatCondition">format condition</param>
		internal AboveAverageConditionCommand(IRange range, IFormatCondition formatCondition)
			: base(range)
		{
			this.formatCondition = formatCondition;
			this.flags = AboveAverageFlags.None;
		}

		internal override IRange ModifiedRange
		{
			get
			{
				return GetFormatCondition(ref this.formatCondition).AppliesTo;
			}
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return "Conditional Format"; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.FormatConditions; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			this.GetFormatCondition(ref this.formatCondition);

			IAboveAverage aboveAverage = this.formatCondition.AboveAverage;
			if ((this.flags & AboveAverageFlags.HasAboveBelow) != 0)
				aboveAverage.AboveBelow = this.aboveBelow;
			// NumStdDev is written only for the standard-deviation variants, as the condition now
			// stands.
			if ((this.flags & AboveAverageFlags.HasNumStdDev) != 0)
			{
				switch (aboveAverage.AboveBelow)
				{
					case AboveBelow.AboveStdDev:
					case AboveBelow.BelowStdDev:
						aboveAverage.NumStdDev = this.numSD;
						break;
					default:
						// If the type is not supported, do not try to set the property.
						break;
				}
			}
			return true;
		}


		#region Bits of values that are dirty
		internal void SetNumStdDevValue(int numSD)
		{
			this.numSD = numSD;
			this.flags |= AboveAverageFlags.HasNumStdDev;
		}
		private bool HasNumStdDev()
		{
			return (this.flags & AboveAverageFlags.HasNumStdDev) != 0;
		}
		internal void SetAboveBelowValue(AboveBelow aboveBelow)
		{
			this.aboveBelow = aboveBelow;
			this.flags |= AboveAverageFlags.HasAboveBelow;
		}
		private bool HasAboveBelow()
		{
			return (this.flags & AboveAverageFlags.HasAboveBelow) != 0;
		}
		#endregion

		private enum AboveAverageFlags
		{
			None = 0,
			HasAboveBelow = 1,
			HasNumStdDev = 1 << 1,
			All = 0xff,
		}
	}

	/// <summary>
	/// Formats the top or bottom percentage of the current selection using the format condition passed.
	/// </summary>
	internal class Top10ConditionCommand : RangeCommand
	{
		private IFormatCondition formatCondition;
		private TopBottom topBottom;
		private bool percent;
		private int rank;
		private Top10Flags flags;

		/// <summary>
		/// Contructs Top10ConditionCommand object.
		/// </summary>
		/// <param name="range">active range</param>
		/// <param name="formatCondition">format condition</param>
		internal Top10ConditionCommand(IRange range, IFormatCondition formatCondition)
			: base(range)
		{
			this.formatCondition = formatCondition;
			this.flags = Top10Flags.None;
		}

		internal override IRange ModifiedRange
		{
			get
			{
				return GetFormatCondition(ref this.formatCondition).AppliesTo;
			}
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return "Conditional Format"; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.FormatConditions; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			this.GetFormatCondition(ref this.formatCondition);

			ITop10 top = this.formatCondition.Top10;
			if ((this.flags & Top10Flags.HasTopBottom) != 0)
				top.TopBottom = this.topBottom;
			if ((this.flags & Top10Flags.HasPercent) != 0)
				top.Percent = this.percent;
			if ((this.flags & Top10Flags.HasRank) != 0)
				top.Rank = this.rank;
			return true;
		}


		#region Bits of values that are dirty
		internal void SetPercentValue(bool per)
		{
			this.percent = per;
			this.flags |= Top10Flags.HasPercent;
		}
		private bool HasPercent()
		{
			return (this.flags & Top10Flags.HasPercent) != 0;
		}
		internal void SetRankValue(int rank)
		{
			this.rank = rank;
			this.flags |= Top10Flags.HasRank;
		}
		private bool HasRank()
		{
			return (this.flags & Top10Flags.HasRank) != 0;
		}
		internal void SetTopBottomValue(TopBottom topBottom)
		{
			this.topBottom = topBottom;
			this.flags |= Top10Flags.HasTopBottom;
		}
		private bool HasTopBottom()
		{
			return (this.flags & Top10Flags.HasTopBottom) != 0;
		}
		#endregion

		private enum Top10Flags
		{
			None = 0,
			HasTopBottom = 1,
			HasRank = 1 << 1,
			HasPercent = 1 << 2,
			All = 0xff,
		}
	}

	internal class DuplicateConditionCommand : RangeCommand
	{
		private IFormatCondition formatCondition;
		private DupeUnique dupeUnique;
		private DuplicateFlags flags;

		internal DuplicateConditionCommand(IRange range, IFormatCondition formatCondition)
			: base(range)
		{
			this.formatCondition = formatCondition;
			this.flags = DuplicateFlags.None;
		}

		internal override IRange ModifiedRange
		{
			get
			{
				return GetFormatCondition(ref this.formatCondition).AppliesTo;
			}
		}

		public override string DisplayText
		{
			get { return "Conditional Format"; }
		}

		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.FormatConditions; }
		}

		protected override bool Execute()
		{
			this.GetFormatCondition(ref this.formatCondition);

			IUniqueValues uniqueValues = this.formatCondition.UniqueValues;
			if ((this.flags & DuplicateFlags.HasDupeUnique) != 0)
				uniqueValues.DupeUnique = this.dupeUnique;
			return true;
		}


		#region Bits of values that are dirty
		internal void SetDupeUnique(DupeUnique v)
		{
			this.dupeUnique = v;
			this.flags |= DuplicateFlags.HasDupeUnique;
		}
		private bool HasDupeUnique()
		{
			return (this.flags & DuplicateFlags.HasDupeUnique) != 0;
		}
		#endregion

		private enum DuplicateFlags
		{
			None = 0,
			HasDupeUnique = 1,
			All = 0xff,
		}
	}

	/// <summary>
	/// Formats the icon set of the current selection using the format condition passed.
	/// </summary>
	internal class IconSetConditionCommand : RangeCommand
	{
		private IFormatCondition formatCondition;
		private IconSet iconSet;
		private bool reverseOrder;
		private bool showIconOnly;
		private IconSetFlags flags;

		/// <summary>
		/// Contructs IconSetConditionCommand object.
		/// </summary>
		/// <param name="range">active range</param>
		/// <param name="formatCondition">format condition</param>
		internal IconSetConditionCommand(IRange range, IFormatCondition formatCondition)
			: base(range)
		{
			this.formatCondition = formatCondition;
			this.flags = IconSetFlags.None;
		}

		internal override IRange ModifiedRange
		{
			get
			{
				return GetFormatCondition(ref this.formatCondition).AppliesTo;
			}
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return "Conditional Format"; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.FormatConditions; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			this.GetFormatCondition(ref this.formatCondition);

			IIconSetCondition iconSetCondition = this.formatCondition.IconSetCondition;
			if (this.HasChangeIconSetValue())
				iconSetCondition.IconSet = Workbook.IconSets[this.iconSet];

			if (HasReverseOrderValue())
				iconSetCondition.ReverseOrder = this.reverseOrder;

			if (this.HasShowIconOnlyValue())
				iconSetCondition.ShowIconOnly = this.showIconOnly;

			return true;
		}

		#region Bits of values that are dirty
		internal void SetChangeIconSetValue(IconSet iconSet)
		{
			this.iconSet = iconSet;
			this.flags |= IconSetFlags.HasChangeIconSet;
		}
		private bool HasChangeIconSetValue()
		{
			return (this.flags & IconSetFlags.HasChangeIconSet) != 0;
		}

		internal void SetReverseOrderValue(bool reverse)
		{
			this.reverseOrder = reverse;
			this.flags |= IconSetFlags.HasReverseOrder;
		}
		private bool HasReverseOrderValue()
		{
			return (this.flags & IconSetFlags.HasReverseOrder) != 0;
		}

		internal void SetShowIconOnly(bool iconOnly)
		{
			this.showIconOnly = iconOnly;
			this.flags |= IconSetFlags.HasShowIconOnly;
		}
		private bool HasShowIconOnlyValue()
		{
			return (this.flags & IconSetFlags.HasShowIconOnly) != 0;
		}
		#endregion

		private enum IconSetFlags
		{
			None = 0,
			HasChangeIconSet = 1,
			HasReverseOrder = 1 << 1,
			HasShowIconOnly = 1 << 2,
			All = 0xff,
		}
	}


	internal class IconCriterionCommand : RangeCommand
	{
		private IFormatCondition formatCondition;
		private Icon icon;
		private FormatConditionOperator conditionOperator;
		private ConditionValueTypes valueType;
		private object value;
		private IconCriterionFlags flags;

		private int userDefineIndex;

		internal IconCriterionCommand(IRange range, IFormatCondition formatCondition, int userDefinedIndex)
			: base(range)
		{
			this.formatCondition = formatCondition;
			userDefineIndex = userDefinedIndex;
			this.flags = IconCriterionFlags.None;
		}

		public override string DisplayText
		{
			get { return "Conditional Format"; }
		}

		internal override IRange ModifiedRange
		{
			get
			{
				return GetFormatCondition(ref this.formatCondition).AppliesTo;
			}
		}

		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.FormatConditions; }
		}

		protected override bool Execute()
		{
			this.GetFormatCondition(ref this.formatCondition);

			// userDefineIndex selects the icon criterion to edit, and it must be valid for the
			// current icon set.
			IIconCriterion iconCriterion = this.formatCondition.IconSetCondition.IconCriteria[userDefineIndex];
			if (this.HasIconValue())
				iconCriterion.Icon = icon;

			if (this.HasOperatorValue())
				iconCriterion.Operator = conditionOperator;

			if (this.HasValueTypeValue())
				iconCriterion.Type = valueType;

			if (this.HasValue())
				iconCriterion.Value = this.value;

			return true;
		}


		#region Bits of values that are dirty
		internal void SetIconValue(Icon val)
		{
			this.icon = val;
			this.flags |= IconCriterionFlags.HasIcon;
		}
		private bool HasIconValue()
		{
			return (this.flags & IconCriterionFlags.HasIcon) != 0;
		}
		internal void SetOperatorValue(FormatConditionOperator val)
		{
			this.conditionOperator = val;
			this.flags |= IconCriterionFlags.HasOperator;
		}
		private bool HasOperatorValue()
		{
			return (this.flags & IconCriterionFlags.HasOperator) != 0;
		}
		internal void SetValueTypeValue(ConditionValueTypes val)
		{
			this.valueType = val;
			this.flags |= IconCriterionFlags.HasValueType;
		}
		private bool HasValueTypeValue()
		{
			return (this.flags & IconCriterionFlags.HasValueType) != 0;
		}
		internal void SetValueValue(object val)
		{
			this.value = val;
			this.flags |= IconCriterionFlags.HasValue;
		}
		private bool HasValue()
		{
			return (this.flags & IconCriterionFlags.HasValue) != 0;
		}
		#endregion

		private enum IconCriterionFlags
		{
			None = 0,
			HasIcon = 1,
			HasOperator = 1 << 1,
			HasValueType = 1 << 2,
			HasValue = 1 << 3,
			All = 0xff,
		}
	}

	/// <summary>
	/// Formats the data bar settings of the format condition passed.
	/// </summary>
	internal class DataBarConditionCommand : RangeCommand
	{
		private IFormatCondition formatCondition;
		private DataBarAxisPosition axisPosition;
		private DataBarFillType fillType;
		private DataBarBorderType borderType;
		private DataBarNegativeColorType negativeColorType;
		private DataBarNegativeColorType negativeBorderColorType;
		private DataBarFlags flags;

		internal DataBarConditionCommand(IRange range, IFormatCondition formatCondition)
			: base(range)
		{
			this.formatCondition = formatCondition;
			this.flags = DataBarFlags.None;
		}

		public override string DisplayText
		{
			get { return "Conditional Format"; }
		}

		internal override IRange ModifiedRange
		{
			get
			{
				return GetFormatCondition(ref this.formatCondition).AppliesTo;
			}
		}

		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.FormatConditions; }
		}

		protected override bool Execute()
		{
			this.GetFormatCondition(ref this.formatCondition);

			IDatabar databar = this.formatCondition.Databar;
			if (this.HasAxisPositionValue())
				databar.AxisPosition = this.axisPosition;

			if (this.HasFillTypeValue())
				databar.BarFillType = this.fillType;

			if (this.HasBorderTypeValue())
				databar.BarBorder.Type = this.borderType;

			if (this.HasNegativeColorTypeValue())
				databar.NegativeBarFormat.ColorType = this.negativeColorType;

			if (this.HasNegativeBorderColorTypeValue())
				databar.NegativeBarFormat.BorderColorType = this.negativeBorderColorType;

			return true;
		}

		#region Bits of values that are dirty
		internal void SetAxisPositionValue(DataBarAxisPosition val)
		{
			this.axisPosition = val;
			this.flags |= DataBarFlags.HasAxisPosition;
		}
		internal bool HasAxisPositionValue()
		{
			return (this.flags & DataBarFlags.HasAxisPosition) != 0;
		}
		internal void SetFillTypeValue(DataBarFillType val)
		{
			this.fillType = val;
			this.flags |= DataBarFlags.HasFillType;
		}
		private bool HasFillTypeValue()
		{
			return (this.flags & DataBarFlags.HasFillType) != 0;
		}
		internal void SetBorderTypeValue(DataBarBorderType val)
		{
			this.borderType = val;
			this.flags |= DataBarFlags.HasBorderType;
		}
		private bool HasBorderTypeValue()
		{
			return (this.flags & DataBarFlags.HasBorderType) != 0;
		}
		internal void SetNegativeColorTypeValue(DataBarNegativeColorType val)
		{
			this.negativeColorType = val;
			this.flags |= DataBarFlags.HasNegativeColorType;
		}
		private bool HasNegativeColorTypeValue()
		{
			return (this.flags & DataBarFlags.HasNegativeColorType) != 0;
		}
		internal void SetNegativeBorderColorTypeValue(DataBarNegativeColorType val)
		{
			this.negativeBorderColorType = val;
			this.flags |= DataBarFlags.HasNegativeBorderColorType;
		}
		private bool HasNegativeBorderColorTypeValue()
		{
			return (this.flags & DataBarFlags.HasNegativeBorderColorType) != 0;
		}
		#endregion

		private enum DataBarFlags
		{
			None = 0,
			HasAxisPosition = 1,
			HasFillType = 1 << 1,
			HasBorderType = 1 << 2,
			HasNegativeColorType = 1 << 3,
			HasNegativeBorderColorType = 1 << 4,
			All = 0xff,
		}
	}

	/// <summary>
	/// Formats one of the data bar colors of the format condition passed.
	/// </summary>
	internal partial class DataBarColorCommand : RangeCommand
	{
		private IFormatCondition formatCondition;
		private DataBarColorFlags changeFlags;

		internal DataBarColorCommand(IRange range, IFormatCondition formatCondition)
			: base(range)
		{
			this.formatCondition = formatCondition;
			this.changeFlags = DataBarColorFlags.None;
		}

		public override string DisplayText
		{
			get { return "Conditional Format"; }
		}

		internal override IRange ModifiedRange
		{
			get
			{
				return GetFormatCondition(ref this.formatCondition).AppliesTo;
			}
		}

		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.FormatConditions; }
		}

		protected override bool Execute()
		{
			this.GetFormatCondition(ref this.formatCondition);

			IDatabar databar = this.formatCondition.Databar;
			// All five setters share the one color field. If several flags are set, the last check
			// that matches wins, in this order: axis, bar, border, negative, negative border.
			IFormatColor target = null;
			if (this.HasAxisColorValue())
				target = databar.AxisColor;

			if (this.HasBarColorValue())
				target = databar.BarColor;

			if (this.HasBorderColorValue())
				target = databar.BarBorder.Color;

			if (this.HasNegativeColorValue())
				target = databar.NegativeBarFormat.Color;

			if (this.HasNegativeBorderColorValue())
				target = databar.NegativeBarFormat.BorderColor;

			// With no flag set, target stays null and nothing is changed.
			if (target != null)
				((FormatColor)target).SetColor(color);

			return true;
		}

		#region Bits of values that are dirty
		internal void SetAxisColorValue(ColorValue val)
		{
			this.color = val;
			this.changeFlags |= DataBarColorFlags.HasAxisColor;
		}
		private bool HasAxisColorValue()
		{
			return (this.changeFlags & DataBarColorFlags.HasAxisColor) != 0;
		}
		internal void SetBarColorValue(ColorValue val)
		{
			this.color = val;
			this.changeFlags |= DataBarColorFlags.HasBarColor;
		}
		private bool HasBarColorValue()
		{
			return (this.changeFlags & DataBarColorFlags.HasBarColor) != 0;
		}
		internal void SetBorderColorValue(ColorValue val)
		{
			this.color = val;
			this.changeFlags |= DataBarColorFlags.HasBorderColor;
		}
		private bool HasBorderColorValue()
		{
			return (this.changeFlags & DataBarColorFlags.HasBorderColor) != 0;
		}
		internal void SetNegativeColorValue(ColorValue val)
		{
			this.color = val;
			this.changeFlags |= DataBarColorFlags.HasNegativeColor;
		}
		private bool HasNegativeColorValue()
		{
			return (this.changeFlags & DataBarColorFlags.HasNegativeColor) != 0;
		}
		internal void SetNegativeBorderColorValue(ColorValue val)
		{
			this.color = val;
			this.changeFlags |= DataBarColorFlags.HasNegativeBorderColor;
		}
		private bool HasNegativeBorderColorValue()
		{
			return (this.changeFlags & DataBarColorFlags.HasNegativeBorderColor) != 0;
		}
		#endregion

		private enum DataBarColorFlags
		{
			None = 0,
			HasAxisColor = 1,
			HasBarColor = 1 << 1,
			HasBorderColor = 1 << 2,
			HasNegativeColor = 1 << 3,
			HasNegativeBorderColor = 1 << 4,
			All = 0xff,
		}
	}

	/// <summary>
	/// Formats the color scale of the format condition passed.
	/// </summary>
	internal class ColorScaleCommand : RangeCommand
	{
		private IFormatCondition formatCondition;
		private int criteriaCount;
		private ColorScaleFlags flags;

		internal ColorScaleCommand(IRange range, IFormatCondition formatCondition)
			: base(range)
		{
			this.formatCondition = formatCondition;
			this.flags = ColorScaleFlags.None;
		}

		public override string DisplayText
		{
			get { return "Conditional Format"; }
		}

		internal override IRange ModifiedRange
		{
			get
			{
				return GetFormatCondition(ref this.formatCondition).AppliesTo;
			}
		}

		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.FormatConditions; }
		}

		protected override bool Execute()
		{
			this.GetFormatCondition(ref this.formatCondition);

			RangeAdapter.ConditionModel.ScaleModel.ColorScaleModel.ColorScaleImpl colorScale = this.formatCondition.ColorScale as RangeAdapter.ConditionModel.ScaleModel.ColorScaleModel.ColorScaleImpl;
			// The cast to ColorScaleImpl is needed because SetCriteriaCount is not part of the
			// public interface.
			if (this.HasCriteriaCountValue())
				colorScale.SetCriteriaCount(this.criteriaCount);

			return true;
		}

		#region Bits of values that are dirty
		internal void SetCriteriaCountValue(int count)
		{
			this.criteriaCount = count;
			this.flags |= ColorScaleFlags.HasCriteriaCount;
		}
		private bool HasCriteriaCountValue()
		{
			return (this.flags & ColorScaleFlags.HasCriteriaCount) != 0;
		}
		#endregion

		private enum ColorScaleFlags
		{
			None = 0,
			HasCriteriaCount = 1,
			All = 0xff,
		}
	}

	/// <summary>
	/// Formats one criterion of the color scale of the format condition passed.
	/// </summary>
	internal partial class ColorScaleCriterionCommand : RangeCommand
	{
		private IFormatCondition formatCondition;
		private ConditionValueTypes valueType;
		private object value;
		private ColorScaleCriterionFlags flags;
		private int criterionIndex;

		internal ColorScaleCriterionCommand(IRange range, IFormatCondition formatCondition, int criterionIndex)
			: base(range)
		{
			this.formatCondition = formatCondition;
			this.criterionIndex = criterionIndex;
			this.flags = ColorScaleCriterionFlags.None;
		}

		public override string DisplayText
		{
			get { return "Conditional Format"; }
		}

		internal override IRange ModifiedRange
		{
			get
			{
				return GetFormatCondition(ref this.formatCondition).AppliesTo;
			}
		}

		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.FormatConditions; }
		}

		protected override bool Execute()
		{
			this.GetFormatCondition(ref this.formatCondition);

			IColorScaleCriterion criterion = this.formatCondition.ColorScale.ColorScaleCriteria[this.criterionIndex];
			if (this.HasColorValue())
				((FormatColor)criterion.FormatColor).SetColor(formatColor);

			if (this.HasValueTypeValue())
				criterion.Type = this.valueType;

			if (this.HasValue())
				criterion.Value = this.value;

			return true;
		}

		#region Bits of values that are dirty
		internal void SetColorValue(ColorValue val)
		{
			this.formatColor = val;
			this.flags |= ColorScaleCriterionFlags.HasColor;
		}
		private bool HasColorValue()
		{
			return (this.flags & ColorScaleCriterionFlags.HasColor) != 0;
		}
		internal void SetValueTypeValue(ConditionValueTypes val)
		{
			this.valueType = val;
			this.flags |= ColorScaleCriterionFlags.HasValueType;
		}
		private bool HasValueTypeValue()
		{
			return (this.flags & ColorScaleCriterionFlags.HasValueType) != 0;
		}
		internal void SetValueValue(object val)
		{
			this.value = val;
			this.flags |= ColorScaleCriterionFlags.HasValue;
		}
		private bool HasValue()
		{
			return (this.flags & ColorScaleCriterionFlags.HasValue) != 0;
		}
		#endregion

		private enum ColorScaleCriterionFlags
		{
			None = 0,
			HasColor = 1,
			HasValueType = 1 << 1,
			HasValue = 1 << 2,
			All = 0xff,
		}
	}

	/// <summary>
	/// Formats the data bar min / max of the current selection using the format condition passed.
	/// </summary>
	internal class FormatFormatConditionMinMax : RangeCommand
	{
		private IFormatCondition formatCondition;
		private ConditionValueTypes valueType;
		private object value;
		private bool editingMax;
		private DataBarPointFlags flags;

		/// <summary>
		/// Contructs FormatFormatConditionMinMax object.
		/// </summary>
		/// <param name="range">active range</param>
		/// <param name="formatCondition">format condition</param>
		/// <param name="max">true to edit the max point, false for the min point</param>
		internal FormatFormatConditionMinMax(IRange range, IFormatCondition formatCondition, bool max)
			: base(range)
		{
			this.formatCondition = formatCondition;
			this.editingMax = max;
			this.flags = DataBarPointFlags.None;
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return "Conditional Format"; }
		}

		internal override IRange ModifiedRange
		{
			get
			{
				return GetFormatCondition(ref this.formatCondition).AppliesTo;
			}
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.FormatConditions; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			this.GetFormatCondition(ref this.formatCondition);

			IDatabar v = this.formatCondition.Databar;
			IConditionValue condition = this.editingMax
										? v.MaxPoint
										: v.MinPoint;
			// A point is changed only when both the type and the value have been set. Either one
			// alone is ignored.
			if (HasValueTypeValue() && HasValueValue())
				condition.Modify(valueType, value);

			return true;
		}


		#region Bits of values that are dirty
		internal void SetValueTypeValue(ConditionValueTypes type)
		{
			this.valueType = type;
			this.flags |= DataBarPointFlags.HasValueType;
		}
		private bool HasValueTypeValue()
		{
			return (this.flags & DataBarPointFlags.HasValueType) != 0;
		}
		internal void SetValueValue(object val)
		{
			this.value = val;
			this.flags |= DataBarPointFlags.HasValue;
		}
		private bool HasValueValue()
		{
			return (this.flags & DataBarPointFlags.HasValue) != 0;
		}
		#endregion

		private enum DataBarPointFlags
		{
			None = 0,
			HasValueType = 1,
			HasValue = 1 << 1,
			All = 0xff,
		}
	}

	internal class FormatFormatConditionInteriorColor : RangeCommand
	{
		private IFormatCondition formatCondition;
		private FormatInteriorPageLogic logic;

		internal FormatFormatConditionInteriorColor(IRange range, IFormatCondition formatCondition)
			: base(range)
		{
			this.formatCondition = formatCondition;
			this.logic = new FormatInteriorPageLogic();
		}

		public override string DisplayText
		{
			get { return Logic.GetOperatorString(); }
		}

		internal override IRange ModifiedRange
		{
			get
			{
				return GetFormatCondition(ref this.formatCondition).AppliesTo;
			}
		}

		internal FormatInteriorPageLogic Logic
		{
			get { return this.logic; }
		}

		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.FormatConditions; }
		}

		protected override bool Execute()
		{
			this.GetFormatCondition(ref this.formatCondition);
			this.Logic.ApplyTo(formatCondition.Interior);
			return true;
		}
	}

	internal class FormatFormatConditionNumberFormat : RangeCommand
	{
		private IFormatCondition formatCondition;

		private FormatNumberPageLogic logic;

		internal FormatFormatConditionNumberFormat(IRange range, IFormatCondition formatCondition)
			: base(range)
		{
			this.formatCondition = formatCondition;
			this.logic = new FormatNumberPageLogic();
		}

		public override string DisplayText
		{
			get { return Logic.GetDisplayName(); }
		}

		internal override IRange ModifiedRange
		{
			get
			{
				return GetFormatCondition(ref this.formatCondition).AppliesTo;
			}
		}

		internal FormatNumberPageLogic Logic
		{
			get { return this.logic; }
		}

		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.FormatConditions; }
		}

		protected override bool Execute()
		{
			this.GetFormatCondition(ref this.formatCondition);

			if (this.logic.HasFormatCode())
				this.formatCondition.NumberFormat = this.logic.GetFormatCode();

			return true;
		}
	}


	internal class FormatFormatConditionFont : RangeCommand
	{
		private FormatFontPageLogic fontSettings;

		internal FormatFormatConditionFont(IRange range)
			: base(range)
		{
			this.fontSettings = new FormatFontPageLogic();
		}

		public override string DisplayText
		{
			get { return Logic.Description(); }
		}

		internal FormatFontPageLogic Logic
		{
			get { return this.fontSettings; }
		}

		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.Formats; }
		}

		protected override bool Execute()
		{
			this.Logic.ApplyTo(Range.Font);
			return true;
		}
	}

	internal class FormatFormatConditionHyperlinks : RangeCommand
	{
		private FormatHyperlinkPageLogic hyperlinkSettings;
		private bool noHyperlink_;

		internal FormatFormatConditionHyperlinks(IRange range)
			: base(range)
		{
			this.hyperlinkSettings = new FormatHyperlinkPageLogic();
			// Whether the range had hyperlinks is fixed when the command is built, so the undo
			// text does not change after it runs.
			noHyperlink_ = range.Hyperlinks.Count == 0;
		}

		public override string DisplayText
		{
			get 
            {
                if (!noHyperlink_) return "Edit Hyperlink";
                else return "Add Hyperlink";
            }
		}

		internal FormatHyperlinkPageLogic Logic
		{
			get { return this.hyperlinkSettings; }
		}

		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.Formats | CommandRangeUndoFlags.Values | CommandRangeUndoFlags.Hyperlinks; }
		}

		protected override bool Execute()
		{
			this.Logic.ApplyTo(Range);
			return true;
		}
	}

	/// <summary>
	/// Formats the interior of the current selection.
	/// </summary>
	internal class FormatInterior : RangeCommand
	{
		private FormatInteriorPageLogic interiorSettings;

		/// <summary>
		/// Contructs FormatInterior object.
		/// </summary>
		/// <param name="range">active range</param>
		internal FormatInterior(IRange range)
			: base(range)
		{
			this.interiorSettings = new FormatInteriorPageLogic();
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return Logic.GetOperatorString(); }
		}

		/// <summary>
		/// Gets the logic class.
		/// </summary>
		internal FormatInteriorPageLogic Logic
		{
			get { return interiorSettings; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.Formats; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			this.Logic.ApplyTo(Range.Interior);
			return true;
		}
	}

	/// <summary>
	/// Formats the number of the current selection.
	/// </summary>
	internal class FormatNumberFormat : RangeCommand
	{
		private FormatNumberPageLogic numberFormatSettings;

		/// <summary>
		/// Contructs FormatNumberFormat object.
		/// </summary>
		/// <param name="range">active range</param>
		internal FormatNumberFormat(IRange range)
			: base(range)
		{
			this.numberFormatSettings = new FormatNumberPageLogic();
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return Logic.GetDisplayName(); }
		}

		/// <summary>
		/// Gets the logic class.
		/// </summary>
		internal FormatNumberPageLogic Logic
		{
			get { return numberFormatSettings; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.Formats; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			if (this.Logic.HasFormatCode())
				this.Range.NumberFormat = this.Logic.GetFormatCode();

			return true;
		}
	}

	/// <summary>
	/// Formats the protection of the current selection.
	/// </summary>
	internal class FormatProtection : RangeCommand
	{
		private bool locked;
		private bool hidden;
		private ProtectionFlags flags;

		/// <summary>
		/// Contructs FormatProtection object.
		/// </summary>
		/// <param name="range">active range</param>
		internal FormatProtection(IRange range)
			: base(range)
		{
			this.flags = ProtectionFlags.None;
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return "Format Protection"; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.Formats; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			if (this.HasLocked())
				Range.Locked = this.locked;

			if (this.HasFormulaHidden())
				Range.FormulaHidden = this.hidden;

			return true;
		}

		#region Bits of values that are dirty
		internal void SetLockedValue(bool locked)
		{
			this.locked = locked;
			this.flags |= ProtectionFlags.HasLocked;
		}

		internal void SetFormulaHiddenValue(bool hidden)
		{
			this.hidden = hidden;
			this.flags |= ProtectionFlags.HasFormulaHidden;
		}

		private bool HasLocked()
		{
			return (this.flags & ProtectionFlags.HasLocked) != 0;
		}

		private bool HasFormulaHidden()
		{
			return (this.flags & ProtectionFlags.HasFormulaHidden) != 0;
		}
		#endregion

		private enum ProtectionFlags
		{
			None = 0,
			HasLocked = 1,
			HasFormulaHidden = 1 << 1,
			All = 0xff,
		}
	}

	/// <summary>
	/// Formats the row width of the current selection.
	/// </summary>
	internal class FormatRowHeight : RangeCommand
	{
		private double height;
		private bool autofit;

		/// <summary>
		/// Contructs FormatRowHeight object.
		/// </summary>
		/// <param name="range">active range</param>
		/// <param name="height">height</param>
		/// <param name="autofit">true to autofit</param>
		internal FormatRowHeight(IRange range, double height, bool autofit)
			: base(range)
		{
			// A negative height is stored as 0.
			this.height = Math.Max(0.0, height);
			this.autofit = autofit;
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return "Row Height"; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.RowInfo; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			if (this.autofit)
				this.Range.Rows.AutoFit();
			else
				this.Range.RowHeight = this.height;

			return true;
		}
	}

	/// <summary>
	/// Formats the validation of the current selection.
	/// </summary>
	internal class FormatValidation : RangeCommand
	{
		private FormatValidationPageLogic validationSettings;

		/// <summary>
		/// Contructs FormatValidation object.
		/// </summary>
		/// <param name="range">active range</param>
		internal FormatValidation(IRange range)
			: base(range)
		{
			this.validationSettings = new FormatValidationPageLogic();
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return "Validation"; }
		}

		/// <summary>
		/// Gets the logic class.
		/// </summary>
		internal FormatValidationPageLogic Logic
		{
			get { return validationSettings; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.Validation; }
		}

		internal override Task<bool> DoWorkAsync(UiJob uiJob, bool redo)
		{
			// Validation settings are applied before the base work runs.
			this.Logic.ApplyTo(this.Range);
			return base.DoWorkAsync(uiJob, redo);
		}
	}

	/// <summary>
	/// Enters a value into the current range's ListBox.
	/// </summary>
	internal class ListBoxEntry : RangeCommand
	{
		private IControlFormat control;
		private int index;

		/// <summary>
		/// Contructs ListBoxEntry object.
		/// </summary>
		/// <param name="range">active range</param>
		/// <param name="control">list box control</param>
		/// <param name="index">selection index</param>
		internal ListBoxEntry(IRange range, IControlFormat control, int index)
			: base(range)
		{
			this.control = control;
			this.index = index;
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return "Entry"; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.Formats | CommandRangeUndoFlags.Values | CommandRangeUndoFlags.Hyperlinks; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			// Entry mode is turned off before the list index changes.
			Worksheet.SetEntryMode(false);
			this.control.ListIndex = this.index;
			return true;
		}
	}

	/// <summary>
	/// Enters into a scroll bar.
	/// </summary>
	internal class ScrollBarEntry : RangeCommand
	{
		private IControlFormat control;
		private double pos;

		/// <summary>
		/// Contructs ScrollBarEntry object.
		/// </summary>
		/// <param name="range">active range</param>
		/// <param name="control">scroll bar control</param>
		/// <param name="pos">scroll value</param>
		internal ScrollBarEntry(IRange range, IControlFormat control, double pos)
			: base(range)
		{
			this.control = control;
			this.pos = pos;
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return "Entry"; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.Formats | CommandRangeUndoFlags.Values | CommandRangeUndoFlags.Hyperlinks; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			this.control.Value = this.pos;
			return true;
		}
	}

	/// <summary>
	/// Does goal seek on the range.
	/// </summary>
	internal class GoalSeek : RangeCommand
	{
		private IGoalSeekTarget target;
		private IRange valueRange;
		private object originalValue;

		/// <summary>
		/// Callback interface
		/// </summary>
		internal interface IGoalSeekTarget
		{
            /// <summary>
            /// Before undo.
            /// </summary>
            void BeforeUndo();
		}

		/// <summary>
		/// Contructs GoalSeek object.
		/// </summary>
		/// <param name="target">callbacks</param>
		/// <param name="range">range containing result</param>
		/// <param name="valueRange">range to change in goal seek</param>
		internal GoalSeek(IGoalSeekTarget target, IRange range, IRange valueRange)
			: base(range)
		{
			this.target = target;
			this.valueRange = valueRange;
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return "Goal Seek"; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.Values; }
		}

        /// <summary>
        /// The callback runs before the base undo restores the values.
        /// </summary>
        internal override Task BeforeUndoAsync(UiJob uiJob)
		{
			target.BeforeUndo();
			return base.BeforeUndoAsync(uiJob);
		}

        /// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			// originalValue is null until SetChangingRange is called. In that case redo writes
			// nothing but is still recorded.
			if (originalValue != null)
				this.valueRange.Value = originalValue;
			return true;
		}

		internal override IRange ModifiedRange
		{
			get
			{
				return this.valueRange;
			}
		}

		/// <summary>
		/// Gets the range to change in goal seek.
		/// </summary>
		/// <returns>range to change in goal seek</returns>
		internal IRange GetResultRange()
		{
			return this.valueRange;
		}

		/// <summary>
		/// Gets the range that contains the result.
		/// </summary>
		/// <returns>range that contains the result</returns>
		internal IRange GetGoalCellRange()
		{
			return this.Range;
		}


		/// <summary>
		/// Sets the value of <c>valueRange</c> into the redo data.
		/// </summary>
		internal void SetChangingRange()
		{
			// Captures the value found by the goal seek, so redo can write it back.
			this.originalValue = valueRange.Value;
		}
	}

	/// <summary>
	/// Hides the current selection.
	/// </summary>
	internal class HideRowOrColumn : RangeCommand
	{
		private bool row;

		/// <summary>
		/// Contructs HideRowOrColumn object.
		/// </summary>
		/// <param name="range">active range</param>
		/// <param name="row">true to hide the selected rows, false to hide the selected columns</param>
		internal HideRowOrColumn(IRange range, bool row)
			: base(range)
		{
			this.row = row;
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return this.row ? "Row Height" : "Column Width"; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return this.row ? CommandRangeUndoFlags.RowInfo : CommandRangeUndoFlags.ColumnInfo; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			if (this.row)
				this.Range.EntireRow.Hidden = true;
			else
				this.Range.EntireColumn.Hidden = true;

			return true;
		}
	}
	/// <summary>
	/// Unhides the current selection.
	/// </summary>
	internal class UnhideRowOrColumn : RangeCommand
	{
		private bool row;

		/// <summary>
		/// Contructs UnhideRowOrColumn object.
		/// </summary>
		/// <param name="range">active range</param>
		/// <param name="row">true to unhide the selected rows, false to unhide the selected columns</param>
		internal UnhideRowOrColumn(IRange range, bool row)
			: base(range)
		{
			this.row = row;
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return this.row ? "Row Height" : "Column Width"; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return this.row ? CommandRangeUndoFlags.RowInfo : CommandRangeUndoFlags.ColumnInfo; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			if (this.row)
				this.Range.EntireRow.Hidden = false;
			else
				this.Range.EntireColumn.Hidden = false;

			return true;
		}
	}

	/// <summary>
	/// Groups the current selection.
	/// </summary>
	internal class GroupRowOrColumn : RangeCommand
	{
		private bool row;

		/// <summary>
		/// Contructs GroupRowOrColumn object.
		/// </summary>
		/// <param name="range">active range</param>
		/// <param name="row">true to group the selected rows, false to group the selected columns</param>
		internal GroupRowOrColumn(IRange range, bool row)
			: base(range)
		{
			this.row = row;
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return "Group"; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return this.row ? CommandRangeUndoFlags.RowInfo : CommandRangeUndoFlags.ColumnInfo; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			this.CheckSingleRange();

			if (this.row)
				this.Range.EntireRow.Group();
			else
				this.Range.EntireColumn.Group();

			return true;
		}
	}

	/// <summary>
	/// Ungroups the current selection.
	/// </summary>
	internal class UngroupRowOrColumn : RangeCommand
	{
		private bool row;

		/// <summary>
		/// Contructs UngroupRowOrColumn object.
		/// </summary>
		/// <param name="range">active range</param>
		/// <param name="row">true to ungroup the selected rows, false to ungroup the selected columns</param>
		internal UngroupRowOrColumn(IRange range, bool row)
			: base(range)
		{
			this.row = row;
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return "Ungroup"; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return this.row ? CommandRangeUndoFlags.RowInfo : CommandRangeUndoFlags.ColumnInfo; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			this.CheckSingleRange();

			if (this.row)
				this.Range.EntireRow.Ungroup();
			else
				this.Range.EntireColumn.Ungroup();

			return true;
		}
	}

	/// <summary>
	/// Hides the group detail of the current selection.
	/// </summary>
	internal class HideShowGroupDetail : RangeCommand
	{
		private IRange range;
		private bool row;
		private bool show;

		/// <summary>
		/// Contructs HideShowGroupDetail object.
		/// </summary>
		/// <param name="range">active range</param>
		/// <param name="orgRange">range to perform the operation</param>
		/// <param name="row">true to for selected rows, false for selected columns</param>
		/// <param name="show">true to show, false to hide</param>
		internal HideShowGroupDetail(IRange range, IRange orgRange, bool row, bool show)
			: base(range)
		{
			// The range passed here is the one reported for undo, while Execute works on the
			// active range.
			this.range = orgRange;
			this.row = row;
			this.show = show;
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return this.show ? "Show Detail" : "Hide Detail"; }
		}

		internal override IRange ModifiedRange
		{
			get
			{
				return range;
			}
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.RowInfo | CommandRangeUndoFlags.ColumnInfo; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			if (this.row)
				this.Range.EntireRow.ShowDetail = this.show;
			else
				this.Range.EntireColumn.ShowDetail = this.show;

			return true;
		}
	}

	/// <summary>
	/// Sorts the current selection.
	/// </summary>
	internal class Sort : RangeCommand
	{
		private SortOrientation orientation;
		private SortKey[] sortKeys;
		private bool hasHeaderRow;

		/// <summary>
		/// Contructs Sort object.
		/// </summary>
		/// <param name="range">active range</param>
		/// <param name="control">sort settings</param>
		internal Sort(IRange range, SortOperation control)
			: base(range)
		{
			this.orientation = control.GetOrientation();
			this.hasHeaderRow = control.HasHeader();
			// The keys are copied into an array, so later edits to the sort settings do not change
			// this command.
			sortKeys = control.GetSortKeys().ToArray();
		}

		/// <summary>
		/// Internal constructor for case where the orientation and header are known.
		/// </summary>
		/// <param name="range"></param>
		/// <param name="orientation"></param>
		/// <param name="hasHeaderRow"></param>
		/// <param name="sortKeys"></param>
		internal Sort(IRange range, SortOrientation orientation, bool hasHeaderRow, SortKey[] sortKeys)
			: base(range)
		{
			this.orientation = orientation;
			this.hasHeaderRow = hasHeaderRow;
			this.sortKeys = sortKeys;
		}

		/// <summary>
		/// Gets the DisplayText.
		/// </summary>
		public override string DisplayText
		{
			get { return "Sort"; }
		}

		/// <summary>
		/// Gets the undo result.
		/// </summary>
		protected override CommandRangeUndoFlags UndoFlags
		{
			get { return CommandRangeUndoFlags.Formats | CommandRangeUndoFlags.Values; }
		}

		/// <summary>
		/// Executes the command.
		/// </summary>
		/// <returns>true if the command should be added to the undo manager; false otherwise</returns>
		protected override bool Execute()
		{
			this.CheckSingleRange();
			this.Range.Sort(this.orientation, this.hasHeaderRow, this.sortKeys);
			return true;
		}
	}
}
