using System;
using System.Threading.Tasks;
using SpreadsheetGear;
using ReferenceEditor = CellEditorFormulaBarInternal;

/// <summary>
/// The window as the text editors use it: the host's edit box, the events of a cell edit, the
/// editor's place over the cells, the active cell moved after an entry, and the cells a formula
/// points at (the window's grid tracks references for the reference editor).
/// </summary>
internal partial class CellFormat : CellEditorFormulaBarInternal.IReferenceTracker
{
    private IEditBox editBox;
    private ReferenceEditor pointEditor;
    private IWorksheet pointedFrom;
    private int anchorRow, anchorColumn, cornerRow, cornerColumn;
    private DValue measurer;

    /// <summary>
    /// Connects the host's edit box, which shows the text of the window's edits; the editor hears
    /// of changes to the workbook set while it edits.
    /// </summary>
    internal void Attach(IEditBox box)
    {
        editBox = box;
        ((WorkbookSetImpl)WorkbookSet).Changed += OnEditChanged;
    }

    internal IEditBox Editor { get { return editBox; } }

    private Task<bool> InBox(Action<IEditBox> action)
    {
        action(editBox);
        return Task.FromResult(true);
    }

    /// <summary>
    /// Starts an edit of the selected shape's text or of the active cell, as F2 or a double click does.
    /// </summary>
    internal Task<bool> BeginEditAsync(UiJob job, EditTrigger trigger)
    {
        return ((EditController)controller.Editor()).BeginEditAsync(job, trigger, CaretPlacement.End, EditEnd.Commit, null);
    }

    /// <summary>
    /// Raised as a cell edit starts, is checked and is written: a handler may change the text, or
    /// refuse it by returning false.
    /// </summary>
    internal event CellEditHandler CellEdit;

    private Task<Tuple<bool, string>> RaiseAsync(EditNotification stage, IRange cell, string text)
    {
        bool accepted = true;
        foreach (CellEditHandler handler in CellEdit?.GetInvocationList() ?? new Delegate[0])
            accepted &= handler(stage, cell, ref text);
        return Task.FromResult(Tuple.Create(accepted, text));
    }

    internal Task NotifyAsync(UiJob job, EditNotification stage, IRange cell) { return RaiseAsync(stage, cell, null); }

    internal Task<Tuple<bool, string>> WillEditAsync(UiJob job, IRange cell, string text) { return RaiseAsync(EditNotification.Beginning, cell, text); }

    internal Task<Tuple<bool, string>> ValidateAsync(UiJob job, IRange range, IRange cell, string text) { return RaiseAsync(EditNotification.Validating, cell, text); }

    internal Task<Tuple<bool, string>> CommitAsync(UiJob job, IRange range, IRange cell, string text) { return RaiseAsync(EditNotification.Committing, cell, text); }

    /// <summary>
    /// The view and the validator catch up with the edit.
    /// </summary>
    internal Task UpdateAsync(UiJob job, bool done = true)
    {
        controller.UpdateState();
        Redraw();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Whether names are completed as they are typed.
    /// </summary>
    internal bool IsEnabled { get { return controller.GetOptions().CompletesNames; } }

    internal Task _OnFormulaChanged(UiJob job) { return UpdateAsync(job); }

    /// <summary>
    /// The window becomes the controller's active window again once its editor is left.
    /// </summary>
    internal void _Activate() { AsyncBridge.Observe(controller.ActivateWindowAsync(null, this)); }

    internal Task _Enqueue(UiJob.Priority priority, Func<UiJob, Task> work)
    {
        Post(work);
        return Task.CompletedTask;
    }

    internal void Post(UiJob.Kind kind, Action<UiJob> action)
    {
        Post(job => { action(job); return Task.CompletedTask; });
    }

    /// <summary>
    /// An outside change of the edited cell, or of how the window shows formulas, reaches the editor.
    /// </summary>
    private void OnEditChanged(object sender, ChangeEventArgs e)
    {
        if (!(controller.Editor().Target() is EditSession session) || session.Context() != this || controller.GetCommandManager().ExecutingCommand != null)
            return;
        UiJob job = new UiJob(false, this, controller);
        IRange cell = ActiveCell();
        if (e.GetKind() == ChangeKind.Range && cell != null && e.GetRange()?.Worksheet == cell.Worksheet && NameValidator.GetCellBlock(e.GetRange()).Contains(cell.Row, cell.Column))
            AsyncBridge.Observe(session._OnActiveCellValueChanged(job, sender, e));
        else if (e.GetKind() == ChangeKind.Window && e.GetWindowChangeKind() == WindowChangeKind.Display)
            AsyncBridge.Observe(session._OnCellFormulaUIChanged(job));
    }

    // ---- Moving the active cell by a key, or after an entry as the key that ended it moves it.

    /// <summary>
    /// Enter and Tab move down and right (Shift: back); an arrow moves one cell, with Ctrl to the
    /// edge of the data region, and Home to the row's first column (Ctrl: to A1). With Shift an
    /// arrow or Home moves the selection's far corner, the active cell staying its anchor. The cell
    /// moved to is scrolled into view.
    /// </summary>
    internal async Task MoveActiveCellAsync(UiJob job, KeyInput key)
    {
        IRange cell = ActiveCell();
        int rows = 0, columns = 0;
        bool stepped = false;
        switch (key.Key())
        {
            case KeyCode.Enter: rows = key.ShiftDown() ? -1 : 1; break;
            case KeyCode.Tab: columns = key.ShiftDown() ? -1 : 1; break;
            case KeyCode.PageUp:
            case KeyCode.PageDown:
                await GetScrollLayout().ApplyAsync(job, !key.AltDown(), key.Key() == KeyCode.PageDown ? RefreshMode.Next : RefreshMode.Previous, true, 1);
                return;
            default:
                Step(key.Key(), ref rows, ref columns);
                stepped = true;
                break;
        }
        if (cell == null || rows == 0 && columns == 0 && key.Key() != KeyCode.Home)
            return;
        bool extend = stepped && key.ShiftDown();
        CellRange block = NameValidator.GetCellBlock(Selection());
        int row = !extend ? cell.Row : cell.Row == block.GetRow1() ? block.GetRow2() : block.GetRow1();
        int column = !extend ? cell.Column : cell.Column == block.GetColumn1() ? block.GetColumn2() : block.GetColumn1();
        if (key.Key() == KeyCode.Home)
            (row, column) = (key.ControlDown() ? 0 : row, 0);
        else if (stepped && key.ControlDown())
            ToDataEdge(ref row, ref column, rows, columns);
        else
            (row, column) = (Clamp(row + rows, CellRange.MaxRow), Clamp(column + columns, CellRange.MaxColumn));
        if (extend)
            WindowInfo().SetSelection(Worksheet().Cells[cell.Row, cell.Column, row, column], cell, 0);
        else
            Worksheet().Cells[row, column].Select();
        await ShowCellAsync(job, row, column);
        await UpdateAsync(job);
    }

    /// <summary>
    /// From a filled cell followed by another, the last filled cell that way; else the next filled
    /// cell that way, or the sheet's edge. Cells outside the used range are empty.
    /// </summary>
    private void ToDataEdge(ref int row, ref int column, int rows, int columns)
    {
        CellRange used = ((RangeAdapter)Worksheet()).GetUsedCellRange();
        bool run = HasData(used, row, column) && HasData(used, row + rows, column + columns);
        if (!run && InSheet(row + rows, column + columns))
            (row, column) = (row + rows, column + columns);
        while (InSheet(row + rows, column + columns) && (run ? HasData(used, row + rows, column + columns) : !HasData(used, row, column)))
            (row, column) = (row + rows, column + columns);
    }

    private bool HasData(CellRange used, int row, int column) { return used.Contains(row, column) && ((SpreadsheetGear.Advanced.Cells.IValues)Worksheet())[row, column] != null; }

    private static bool InSheet(int row, int column) { return row >= 0 && column >= 0 && row <= CellRange.MaxRow && column <= CellRange.MaxColumn; }

    /// <summary>
    /// The panes that scroll move, along each axis, as little as shows the cell whole.
    /// </summary>
    private async Task ShowCellAsync(UiJob job, int row, int column)
    {
        foreach (bool vertical in new[] { true, false })
        {
            Pane.Band band = ((Document)GetSheetView()).GetPanes().GetBarPane(false, vertical).GetBand(vertical);
            int index = vertical ? row : column, shown = band.WholeCount();
            if (shown > 0 && index >= band.Min() && (index < band.First() || index >= band.First() + shown))
                await GetScrollLayout().ActiveLayout().ScrollAsync(job, vertical, RefreshMode.Absolute, false, index < band.First() ? index : index - shown + 1, false);
        }
    }

    private static void Step(KeyCode key, ref int rows, ref int columns)
    {
        rows = key == KeyCode.Up ? -1 : key == KeyCode.Down ? 1 : 0;
        columns = key == KeyCode.Left ? -1 : key == KeyCode.Right ? 1 : 0;
    }

    private static int Clamp(int index, int max) { return Math.Max(0, Math.Min(index, max)); }

    // ---- The grid as a reference tracker: the cells an arrow key points at go into the formula.

    internal CellEditorFormulaBarInternal.IReferenceTracker _ReferenceTracker { get { return this; } }

    void CellEditorFormulaBarInternal.IReferenceTracker.Attach(ReferenceEditor editor)
    {
        if (pointEditor == editor)
            return;
        pointEditor = editor;
        pointedFrom = ((EditController)controller.Editor()).Sheet() as IWorksheet;
        IRange cell = ActiveCell();
        anchorRow = cornerRow = cell.Row;
        anchorColumn = cornerColumn = cell.Column;
    }

    void CellEditorFormulaBarInternal.IReferenceTracker.Detach() { pointEditor = null; }

    IWorksheet CellEditorFormulaBarInternal.IReferenceTracker.Worksheet { get { return Worksheet(); } }

    /// <summary>
    /// An arrow moves the cell pointed at, or with Shift its far corner; Ctrl or Shift with Space
    /// takes its whole column or row. The reference goes into the formula, with the sheet's name
    /// when it is another sheet.
    /// </summary>
    internal void Point(KeyInput key)
    {
        if (pointEditor == null)
            return;
        int rows = 0, columns = 0;
        Step(key.Key(), ref rows, ref columns);
        cornerRow = Clamp(cornerRow + rows, CellRange.MaxRow);
        cornerColumn = Clamp(cornerColumn + columns, CellRange.MaxColumn);
        if (!key.ShiftDown() || key.Key() == KeyCode.Space)
        {
            anchorRow = cornerRow;
            anchorColumn = cornerColumn;
        }
        CellRange area = new CellRange(anchorRow, anchorColumn, cornerRow, cornerColumn);
        if (key.Key() == KeyCode.Space)
            area = key.ControlDown() ? new CellRange(0, cornerColumn, CellRange.MaxRow, cornerColumn) : new CellRange(cornerRow, 0, cornerRow, CellRange.MaxColumn);
        pointEditor.HasPendingState = Worksheet() != pointedFrom;
        pointEditor.IsReferenceActive = Workbook() != pointedFrom?.Workbook;
        pointEditor._InsertReference(new SheetRange(area));
    }

    /// <summary>
    /// A press points at a cell as an arrow key that moves no further does, or with extend
    /// stretches the cells pointed at to it.
    /// </summary>
    internal void Point(int row, int column, bool extend)
    {
        cornerRow = row;
        cornerColumn = column;
        Point(new KeyInput(KeyCode.None, false, false, extend));
    }

    // ---- Where the editor goes over the cells: the panes' cells, hit and measured.

    internal Rect GetBounds(BorderStyle borders, CellRange block) { return Rect.From(borders.GetCellRect(block)); }

    internal CellHit HitTest(BorderStyle borders, int x, int y) { return borders.HitTest(x, y); }

    /// <summary>
    /// How far the editor may reach: the pane's cells, or for wrapped text only across its own columns.
    /// </summary>
    internal void GetVisibleBounds(CellData cell, bool wrap, int left, int right, out int visibleLeft, out int visibleTop, out int visibleRight, out int visibleBottom)
    {
        PixelRect pane = cell.GetBorderStyle().ClientBounds();
        visibleLeft = wrap ? left : pane.Left();
        visibleRight = wrap ? right : pane.Right();
        visibleTop = pane.Top();
        visibleBottom = pane.Bottom();
    }

    internal DValue GetMeasurer() { return measurer ??= new DValue(this); }
}

/// <summary>
/// A handler of a cell edit's stage; it may change the text, and refuses it by returning false.
/// </summary>
internal delegate bool CellEditHandler(EditNotification stage, IRange cell, ref string text);
