using System;
using System.Threading.Tasks;
using SpreadsheetGear;

/// <summary>
/// The cell editor's mode, what it asks of its window and controller, pointing at
/// cells for a formula, and the keys it hands back as navigation once the key that came with them
/// is done.
/// </summary>
internal abstract partial class CellEditor
{
	private EditMode _editMode = EditMode.Ready;
	private readonly AutoComplete autoComplete = new AutoComplete();

	internal RangeCell Cell { get { return (RangeCell)GetFlusher(); } }

	internal EditMode CurrentMode { get { return _editMode; } }

	/// <summary>
	/// A cell is edited in any mode but Ready.
	/// </summary>
	internal bool IsEditActive { get { return _editMode != EditMode.Ready; } }

	/// <summary>
	/// In Edit mode the box's caret takes the arrow keys; in the other modes they navigate or point.
	/// </summary>
	internal bool IsEditing { get { return _editMode == EditMode.Edit; } }

	internal bool IsEnabled { get { return IsEditing; } }

	internal bool IsSuspended { get { return !IsEditing; } }

	/// <summary>
	/// The last arrow key pointed at a cell rather than moving the caret.
	/// </summary>
	internal bool LastOutcome { get { return _editMode == EditMode.Point; } }

	internal bool IsTracking { get { return Controller().IsTracking(); } }

	internal new bool HasChanges { get { return base.HasChanges(); } }

	internal new string Text { get { return Cell.Edited; } }

	internal string TargetText { get { return EditorText; } }

	internal IEditBox Editor { get { return EditBox(); } }

	internal WorkbookCloser EditorHost { get { return Controller().Host(); } }

	internal EditSession EditorOwner { get { return this; } }

	internal WorkbookCloser Messages { get { return EditorHost; } }

	internal WorkbookCloser Dialogs { get { return EditorHost; } }

	internal SpreadsheetGear.Commands.CommandManager Commands { get { return EditorHost.GetCommandManager(); } }

	internal WorkbookCloser WorkbookView { get { return EditorHost; } }

	/// <summary>
	/// The window of the edit: the queue that replays keys, the events of the edit, its view.
	/// </summary>
	internal new CellFormat Workbook { get { return Context(); } }

	internal CellFormat Worksheet { get { return Context(); } }

	internal CellFormat Navigator { get { return Context(); } }

	internal CellFormat EditEvents { get { return Context(); } }

	internal WorkbookSetImpl.CultureInfoAdapter Formats { get { return ((WorkbookSetImpl)Context().WorkbookSet).GetCulture(); } }

	internal AutoComplete AutoComplete { get { return autoComplete; } }

	internal bool IsAutoCompleteOpen { get { return autoComplete.IsOpen; } }

	/// <summary>
	/// The box shows the cell's text with the caret where the edit asked for it.
	/// </summary>
	internal void SetArrowToEditable(Flusher cell)
	{
		cell.SetText(cell.Edited);
	}

	/// <summary>
	/// The editor goes over the active cell's merge area, grown for its text.
	/// </summary>
	internal override void Layout()
	{
		Cell.Set(true, Rect.Empty);
	}

	internal override async Task EndEditAsync(UiJob job)
	{
		_ReferenceEditor.Reset();
		await base.EndEditAsync(job);
	}

	/// <summary>
	/// Commits the text, or with Cancel leaves the cell as it was; false while the edit goes on.
	/// </summary>
	internal override async Task<bool> EndAsync(UiJob job, EditEnd end)
	{
		if (end == EditEnd.Cancel)
		{
			await SetModeAsync(job, EditMode.Ready);
			return true;
		}
		_DoExitEditor();
		return await ExecuteEditAsync(job, EntryType.Normal, EditFlags.None) != EditResult.Rejected;
	}

	/// <summary>
	/// F4 gives the reference pointed at the next mix of dollar signs.
	/// </summary>
	private Task _DoCycleCellReferenceType(UiJob job)
	{
		if (_editMode == EditMode.Point)
			_ReferenceEditor.TryParseReference();
		return Task.CompletedTask;
	}

	/// <summary>
	/// A key handed on while its own key event was handled: Escape cancels, an arrow (or Ctrl or
	/// Shift with Space) points at cells while a reference may go at the caret, and any other key
	/// commits the edit and then moves the active cell as the key does.
	/// </summary>
	internal async Task ReplayKeyAsync(UiJob job, KeyInput key)
	{
		if (!IsEditActive || !Controller().IsTarget(this))
			return;
		CellFormat window = Context();
		switch (key.Key())
		{
			case KeyCode.Escape:
				await Controller().CancelAsync(job);
				return;
			case KeyCode.Left:
			case KeyCode.Up:
			case KeyCode.Right:
			case KeyCode.Down:
			case KeyCode.Space:
				if (IsTracking && (LastOutcome || _IsAfterFormulaActivationChar))
				{
					(await PointAsync(job)).Point(key);
					return;
				}
				if (key.Key() == KeyCode.Space)
					return;
				break;
		}
		if (await Controller().CommitAsync(job))
			await window.MoveActiveCellAsync(job, key);
	}

	/// <summary>
	/// A press on a cell while a reference may go at the caret points at the cell as an arrow key
	/// does, or, with Shift or as the press moves, stretches the cells pointed at to it; other
	/// presses are the session's.
	/// </summary>
	internal override async Task HandlePointerAsync(UiJob job, object sender, PointerInput input)
	{
		if (IsTracking && _HasInitialFocus)
			(await PointAsync(job)).Point(input.Row, input.Column, input.ShiftDown);
		else
			await base.HandlePointerAsync(job, sender, input);
	}

	/// <summary>
	/// The window's grid, once the editor points at cells for the reference at the caret.
	/// </summary>
	private async Task<CellFormat> PointAsync(UiJob job)
	{
		if (_editMode != EditMode.Point)
		{
			_ReferenceEditor.Reset();
			_ReferenceEditor._StartEdit(_CellTracker, TargetText, _Caret, 0, false, true);
			_ReferenceEditor._Redirect(_GridTracker);
			await SetModeAsync(job, EditMode.Point);
		}
		return (CellFormat)_GridTracker;
	}

	// ---- The editor as the host's in-cell editor.

	string ICellEditor.Name { get { return Cell.GetCellRange()?.Address; } }

	IEditBox ICellEditor.EditBox { get { return EditBox(); } }

	object ICellEditor.Owner { get { return Context(); } }

	/// <summary>
	/// The text edited; set, it replaces the text in the box.
	/// </summary>
	string ICellEditor.Text
	{
		get { return Text; }
		set { SetDetails(null, Cell.CurrentDetails.WithText(value, false)); }
	}

	bool ICellEditor.IsEditing { get { return IsEditActive; } }

	WorkbookCloser ICellEditor.Closer { get { return EditorHost; } }

	bool ICellEditor.IsModified { get { return HasChanges; } }

	void ICellEditor.EndEdit(bool cancel)
	{
		AsyncBridge.Block(Controller().EndEditAsync(new UiJob(false, Context(), EditorHost), cancel ? EditEnd.Cancel : EditEnd.Commit));
	}

	/// <summary>
	/// Edits the window's active cell again from its text, as F2 does.
	/// </summary>
	void ICellEditor.BeginEdit()
	{
		AsyncBridge.Block(Context().BeginEditAsync(new UiJob(false, Context(), EditorHost), EditTrigger.Key));
	}

	void ICellEditor.OnEditChanged(object sender, EditEventArgs e) { HandleRequest(sender, (EditRequest)e); }

	void ICellEditor.ApplyFormat(RichRun format) { EditBox().ApplyFormat(format); }

	private sealed partial class AsyncHandlers
	{
		public CellFormat Queue;

		public Task ReplayKeyAsync(UiJob job)
		{
			return Editor.ReplayKeyAsync(job, Key);
		}
	}

	/// <summary>
	/// How the text of a cell entry ended, or that no cell was being edited any more; a shape
	/// editor's EditResult is another thing.
	/// </summary>
	internal enum EditResult { Committed, Rejected, Cancelled, NotEditing }
}

[Flags]
internal enum EditFlags { None = 0, KeepEditing = 1 }

/// <summary>
/// What a window hears of a cell edit: it starts (and may be refused or given other text), its text
/// is checked, then written, and it was written.
/// </summary>
internal enum EditNotification { Starting, Beginning, Validating, Committing, Committed }

/// <summary>
/// The kind of cell UI a session is.
/// </summary>
internal enum CellType { None, Editor }
