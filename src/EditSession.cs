using System.Threading.Tasks;
using SpreadsheetGear;
using EditSelection = CellFormat;
using KeyPressInput = TextInput;
using RichTextRuns = RichRun.RichText;
using UpdateCellDetails = EditRequest;

/// <summary>
/// An edit of a cell's, shape's or comment's text: the text it holds and that text's runs, which a shape
/// entry writes into the shape.
/// </summary>
internal class EditSession
{
	private readonly string text;
	private readonly RichRun.RichText runs;

	internal EditSession(string text, RichRun.RichText runs)
	{
		this.text = text;
		this.runs = runs;
	}

	/// <summary>
	/// The text edited: the session's, while it edits in a window.
	/// </summary>
	internal string Text()
	{
		return flusher != null ? flusher.Edited : text;
	}

	internal RichRun.RichText Runs()
	{
		return flusher != null ? flusher.EditedRuns() : runs;
	}

	// ---- The session of an edit in a window: its target (the flusher), the host's edit box that shows the
	// text, and the keys and typed text the controller hands it. The text is typed into the box here,
	// and every change is shown again as the target rewrites it.

	private readonly EditController controller;
	private Flusher flusher;
	private EditSelection window;
	private bool open;
	private bool changed;
	private bool typing;

	internal EditSession(EditController controller)
	{
		this.controller = controller;
	}

	internal EditSession(WorkbookCloser host) : this((EditController)host.Editor())
	{
	}

	internal EditController Controller() { return controller; }

	internal Flusher GetFlusher() { return flusher; }

	/// <summary>
	/// A session edits a cell unless it says otherwise.
	/// </summary>
	internal virtual EditMode Mode() { return EditMode.Cell; }

	/// <summary>
	/// The font of the text edited.
	/// </summary>
	internal virtual IFont Font() { return flusher.TargetCell.Font; }

	internal EditSelection Selection() { return window; }

	internal EditSelection Context() { return window; }

	internal ISheet Sheet() { return Context().ActiveSheet(); }

	internal IWorkbook Workbook() { return Context().Workbook(); }

	internal bool IsOpen() { return open; }

	internal bool HasChanges() { return changed; }

	internal bool IsModified() { return HasChanges(); }

	/// <summary>
	/// Whether the host's edit box shows the session.
	/// </summary>
	internal bool IsAttached() { return open && EditBox() != null; }

	internal bool IsTyping() { return typing; }

	internal System.Globalization.CultureInfo Culture() { return ((WorkbookSetImpl)Workbook().WorkbookSet).Culture; }

	internal IEditBox EditBox() { return window?.Editor; }

	internal string EditorText { get { return EditBox().Text; } }

	/// <summary>
	/// The box shows the target's text and selection again, laid out anew.
	/// </summary>
	internal void Refresh()
	{
		Layout();
		Show(flusher.CurrentDetails);
	}

	/// <summary>
	/// Works out where the editor is shown over the view, for the host to place its box there; a
	/// session shown over its own object (a shape) has nothing to work out.
	/// </summary>
	internal virtual void Layout() { }

	/// <summary>
	/// The box repaints its text: all of it, or with false only the selection.
	/// </summary>
	internal void Invalidate(bool value)
	{
		IEditBox box = EditBox();
		if (value)
			box.InvalidateRange(0, box.Text.Length);
		else
			box.InvalidateRange(box.SelectionStart, box.SelectionLength);
	}

	internal void Invalidate() { Invalidate(true); }

	internal void ShowCaret() { EditBox().CaretVisible = true; }

	internal void HideCaret() { EditBox().CaretVisible = false; }

	internal void UpdateCaret() { EditBox().Select(EditBox().SelectionStart, EditBox().SelectionLength); }

	internal virtual Task HandleKeyDownAsync(UiJob job, object sender, KeyInput input)
	{
		return _OnDispatchKey(job, sender, input);
	}

	/// <summary>
	/// Typed text goes into the box in place of its selection, unless a hook took it.
	/// </summary>
	internal virtual async Task HandleKeyPressAsync(UiJob job, object sender, KeyPressInput input)
	{
		await _OnDispatchTextInput(job, sender, input);
		if (!input.Handled() && open)
			Type(input.Text());
	}

	internal virtual void HandlePreviewKey(object sender, KeyInput input)
	{
		_OnDispatchPreviewKey(sender, input);
	}

	/// <summary>
	/// The box places the caret for a press on the edited cell; a press elsewhere ends the edit as
	/// the controller was told to end it.
	/// </summary>
	internal virtual Task HandlePointerAsync(UiJob job, object sender, PointerInput input)
	{
		if (Mode() == EditMode.Cell && NameValidator.GetCellBlock(flusher.TargetCell.MergeArea).Contains(input.Row, input.Column))
			return Task.CompletedTask;
		return controller.IsCommitState() ? controller.CommitAsync(job) : controller.CancelAsync(job);
	}

	/// <summary>
	/// The host's box changed its text: the target sees the new text and may rewrite it.
	/// </summary>
	internal void HandleRequest(object sender, EditRequest request)
	{
		request.SetTarget(this);
		flusher.EndEditBegin(request);
	}

	/// <summary>
	/// The text replaces the box's selection, with the caret after it.
	/// </summary>
	internal void Type(string value)
	{
		IEditBox box = EditBox();
		int start = box.SelectionStart;
		box.Text = box.Text.Remove(start, box.SelectionLength).Insert(start, value);
		box.Select(start + value.Length, 0);
		typing = true;
		try
		{
			HandleRequest(box, Request());
		}
		finally
		{
			typing = false;
		}
	}

	/// <summary>
	/// The box's text and caret as a request to the target.
	/// </summary>
	private UpdateCellDetails Request()
	{
		UpdateCellDetails details = flusher.CurrentDetails.WithText(EditBox().Text, false);
		details.MoveCaret(EditBox().SelectionStart);
		details.SetSelectionLength(EditBox().SelectionLength);
		return details;
	}

	/// <summary>
	/// The target takes the details; with no sender they did not come from the box, which shows them.
	/// </summary>
	internal void SetDetails(object sender, UpdateCellDetails details)
	{
		changed |= flusher.CurrentDetails != null && !details.HasSameText(flusher.CurrentDetails);
		flusher.CurrentDetails = details;
		Layout();
		Show(details);
	}

	private void Show(UpdateCellDetails details)
	{
		IEditBox box = EditBox();
		if (box == null || details == null)
			return;
		string value = ((ITextLayout)details).Text;
		if (box.Text != value)
			box.Text = value;
		int caret = details.HasCaretPosition() ? System.Math.Min(details.CaretPosition(), value.Length) : value.Length;
		if (box.SelectionStart != caret || box.SelectionLength != details.SelectionLength())
			box.Select(caret, System.Math.Min(details.SelectionLength(), value.Length - caret));
	}

	// ---- What the box does for the target, as a text box: its caret, a line break, its text taken.

	internal EditSession TextBox { get { return this; } }

	internal int _Caret { get { return EditBox().SelectionStart; } }

	internal void _SetCaretAndSelection(int start, int length) { EditBox().Select(start, length); }

	internal void _InsertLineBreak() { Type("\n"); }

	/// <summary>
	/// What the box holds becomes the target's text.
	/// </summary>
	internal void _Commit()
	{
		if (EditBox() != null && EditBox().Text != flusher.Edited)
			HandleRequest(EditBox(), Request());
	}

	/// <summary>
	/// The session shows its target in the host's box: the text, and the caret where it was asked.
	/// </summary>
	internal Task ShowEditorAsync(UiJob job)
	{
		open = true;
		changed = false;
		IEditBox box = EditBox();
		Layout();
		if (box != null)
		{
			Show(flusher.CurrentDetails);
			box.CaretVisible = true;
			box.Focus();
		}
		return Task.CompletedTask;
	}

	/// <summary>
	/// The edit is over: the target lets its objects go.
	/// </summary>
	internal virtual Task EndEditAsync(UiJob job)
	{
		open = false;
		flusher.TouchRectangle();
		return Task.CompletedTask;
	}

	/// <summary>
	/// The box is emptied once nothing is edited in it.
	/// </summary>
	internal void ClearEditor()
	{
		IEditBox box = EditBox();
		if (box == null)
			return;
		box.CaretVisible = false;
		box.Text = "";
	}

	/// <summary>
	/// Ends the edit, writing its text to the target or dropping it; false when it goes on.
	/// </summary>
	internal virtual Task<bool> EndAsync(UiJob job, EditEnd end)
	{
		return Task.FromResult(true);
	}

	internal void Close()
	{
		if (open)
		{
			open = false;
			flusher.TouchRectangle();
		}
		ClearEditor();
	}

	// ---- Hooks of the sessions: the kind of cell UI, keys and typed text before the box takes them.

	internal virtual CellType _CellType { get { return CellType.None; } }

	internal virtual bool _HasInitialFocus { get { return false; } }

	internal virtual Task _OnCellFormulaUIChanged(UiJob job) { return Task.CompletedTask; }

	internal virtual Task _OnDispatchKey(UiJob job, object sender, KeyInput onNext) { return Task.CompletedTask; }

	internal virtual Task _OnDispatchTextInput(UiJob job, object sender, KeyPressInput onNext) { return Task.CompletedTask; }

	internal virtual void _OnDispatchPreviewKey(object sender, KeyInput onNext) { }

	internal virtual Task _OnActiveCellValueChanged(UiJob job, object sender, ChangeEventArgs e) { return Task.CompletedTask; }

	/// <summary>
	/// The target of an edit: what is edited, in which window, its text as the box last reported it
	/// (the current details), and how the edit started.
	/// </summary>
	internal abstract class Flusher
	{
		private EditSession session;
		private EditSelection window;
		private EditTrigger trigger;
		private CaretPlacement placement;
		private EditMode initialMode = EditMode.Enter;
		private bool formulaMode;
		private UpdateCellDetails details;

		protected Flusher(EditSession session, EditSelection selection)
		{
			this.session = session;
			window = selection;
			session.flusher = this;
			session.window = selection;
		}

		internal EditSession Session() { return session; }

		/// <summary>
		/// The window the edit is in: its edit box, cells and panes.
		/// </summary>
		internal EditSelection ValuesObject { get { return window; } }

		internal EditSelection Panel { get { return window; } }

		internal EditSelection EditView { get { return window; } }

		internal IRange TargetCell { get { return window.ActiveCell(); } }

		internal CellEditorFormulaBarInternal.IReferenceTracker ReferenceTracker { get { return window; } }

		internal EditTrigger Trigger() { return trigger; }

		internal void SetTrigger(EditTrigger value) { trigger = value; }

		internal CaretPlacement Placement() { return placement; }

		internal void SetPlacement(CaretPlacement value) { placement = value; }

		internal void Set(CaretPlacement value) { placement = value; }

		internal EditMode InitialMode { get { return initialMode; } }

		internal void Set(EditMode value) { initialMode = value; }

		internal string Edited { get { return details == null ? "" : ((ITextLayout)details).Text; } }

		/// <summary>
		/// The text to edit; the caret is placed in it as the edit was asked to start.
		/// </summary>
		internal void SetText(string value)
		{
			UpdateCellDetails start = new UpdateCellDetails();
			start.Initialize();
			start.TextHandle().Value().SetText(value ?? "");
			start.MoveCaret(placement == CaretPlacement.Start ? 0 : (value ?? "").Length);
			details = start;
		}

		internal void SetString(string value) { SetText(value); }

		internal UpdateCellDetails CurrentDetails
		{
			get { return details; }
			set { details = value; }
		}

		/// <summary>
		/// Whether the text is a formula, which the first character decides.
		/// </summary>
		internal bool IsSelected { get { return formulaMode; } }

		internal void SetFormulaMode(bool value) { formulaMode = value; }

		/// <summary>
		/// The text changed: the target may rewrite the details before they are taken.
		/// </summary>
		internal virtual void EndEditBegin(UpdateCellDetails details)
		{
			session.SetDetails(null, details);
		}

		/// <summary>
		/// The runs the edit writes: the target's own while the text is as it was, else the text in
		/// the font of its first run.
		/// </summary>
		internal RichTextRuns EditedRuns()
		{
			RichTextRuns original = Runs();
			if (original.Text == Edited)
				return original;
			if (original.RichRunCount == 0)
				return new RichTextRuns(new[] { RichRun.Of(Edited, session.Font()) });
			RichTextRuns edited = new RichTextRuns(new RichRun[0]);
			edited.Assign(original);
			edited.SetText(Edited);
			return edited;
		}

		/// <summary>
		/// The target's text as runs, each with its font.
		/// </summary>
		internal virtual RichTextRuns Runs()
		{
			return ((ITextLayout)details).Content;
		}

		internal virtual Color CellBackground { get { return SystemColors.Window; } }

		internal virtual Color FormulaEditorBackground { get { return Colors.Empty; } }

		internal virtual Color FormulaEditorForeground { get { return SystemColors.WindowText; } }

		internal virtual FontStyle FormulaEditorFontStyle { get { return FontStyle.Normal; } }

		internal virtual Color BackColor() { return CellBackground; }

		internal virtual Color LineColor() { return FormulaEditorBackground; }

		internal virtual Color ForeColor() { return FormulaEditorForeground; }

		internal virtual bool IsEditable { get { return CanEdit(); } }

		internal virtual bool CanEdit() { return true; }

		/// <summary>
		/// The lines the text is laid out in: one for each line break.
		/// </summary>
		internal virtual void GetLayoutLines(out TextLayout.Line[] lines)
		{
			lines = TextLayout.Split(Edited);
		}

		/// <summary>
		/// The objects the edit shows over: for a target in cells, the edited cell.
		/// </summary>
		internal virtual void GetTouchedInfo(out TObjectRef[] refs)
		{
			IRange cell = TargetCell;
			WpfUtil.ToTObjectRefs(cell.Worksheet as RangeAdapter, cell.Row, cell.Column, out refs);
		}

		internal virtual void TouchRectangle() { Detach(); }

		internal virtual void Detach()
		{
			window = null;
		}
	}
}
