using System;
using System.Threading.Tasks;
using RangeState = RangeAdapter.AreaCursor.RangeState;

namespace SpreadsheetGear.Commands
{
	/// <summary>
	/// Base class of every command that the command manager executes, undoes and redoes.
	/// Executing runs BeforeExecuteAsync, then DoWorkAsync (by default Execute); undoing runs
	/// BeforeUndoAsync, then Undo.
	/// </summary>
	public abstract class Command : IDisposable
	{
		IWorkbook _workbook;

		/// <summary>
		/// The range state a range command saved for its undo.
		/// </summary>
		internal RangeState _rangeState;

		/// <summary>
		/// Constructor for commands that call Init once they know their workbook.
		/// </summary>
		protected Command()
		{
		}

		/// <summary>
		/// Constructor that binds the command to a workbook.
		/// </summary>
		protected Command(IWorkbook workbook)
		{
			Init(workbook);
		}

		/// <summary>
		/// Binds the command to the workbook it works on.
		/// </summary>
		protected internal void Init(IWorkbook workbook)
		{
			_workbook = workbook;
		}

		/// <summary>
		/// Gets the workbook the command works on.
		/// </summary>
		public IWorkbook Workbook
		{
			get { return _workbook; }
		}

		/// <summary>
		/// The "Document Undo" text string that is displayed in the Edit | Undo menu.
		/// </summary>
		public abstract string DisplayText { get; }

		/// <summary>
		/// Gets the type of undo support of this command.
		/// </summary>
		public virtual CommandUndoSupport UndoSupport
		{
			get { return CommandUndoSupport.Full; }
		}

		/// <summary>
		/// Cleans up this object.
		/// </summary>
		public virtual void Dispose()
		{
		}

		internal IWorkbookSet WorkbookSet
		{
			get { return _workbook.WorkbookSet; }
		}

		internal WorkbookCloser UIManager
		{
			get { return WorkbookCloser.Get(WorkbookSet, true); }
		}

		/// <summary>
		/// Whether a failure of the command is shown to the user and taken as the command not done,
		/// rather than thrown to its caller.
		/// </summary>
		internal bool DisplayException { get; set; }

		internal CommandManager CommandManager
		{
			get { return UIManager.GetCommandManager(); }
		}

		internal IPlatformServices CommandManagerDelegate
		{
			get { return CommandManager.CommandManagerDelegate; }
		}

		internal virtual bool HasValidUndoState
		{
			get { return UndoSupport == CommandUndoSupport.Full; }
		}

		/// <summary>
		/// Does the command's work; returns true when it was done. A command that does its work in
		/// DoWorkAsync and then calls the base leaves this as it is: nothing more is left to do.
		/// </summary>
		protected virtual bool Execute()
		{
			return true;
		}

		/// <summary>
		/// Reverses the command's work; returns true when the command may be redone.
		/// </summary>
		protected virtual bool Undo()
		{
			return false;
		}

		internal virtual Task BeforeExecuteAsync(UiJob uiJob, bool redo)
		{
			return Task.CompletedTask;
		}

		internal virtual Task BeforeUndoAsync(UiJob uiJob)
		{
			return Task.CompletedTask;
		}

		internal virtual Task<bool> DoWorkAsync(UiJob uiJob, bool redo)
		{
			return Task.FromResult(Execute());
		}

		internal bool RunUndo()
		{
			return Undo();
		}

		/// <summary>
		/// The prompts of the controller, through the host's dialog service.
		/// </summary>
		internal WorkbookCloser Prompts()
		{
			return UIManager;
		}

		/// <summary>
		/// Asks the user to confirm, in the job that owner names.
		/// </summary>
		internal Task<MessageResult> ShowConfirmationWithEventAsync(object owner, string text, WorkbookControllerBase.MessageButtons kind)
		{
			return UIManager.ShowMessageAsync(owner as UiJob, text, kind);
		}
	}
}
