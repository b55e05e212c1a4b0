using System.Collections.Generic;
using System.Threading.Tasks;
using SpreadsheetGear;

/// <summary>
/// A view of a workbook that holds ranges to select from.
/// </summary>
internal abstract partial class Document : SheetView
{
    protected Document(SheetCommandBase host) : base(host)
    {
    }

    internal abstract bool HasRanges();

    internal abstract IList<IRange> Ranges();

    internal abstract Task SelectAsync(UiJob job, IRange range, SelectionChange change);

    internal abstract Task ClearAsync(UiJob job, SelectionChange change);

    // ---- The panes of a worksheet view, which its scroll layout lays its bars out for and scrolls.

    private Pane.PaneList panes;

    /// <summary>
    /// The worksheet shown.
    /// </summary>
    internal RangeAdapter GetWorksheet() { return (RangeAdapter)ActiveSheet(); }

    /// <summary>
    /// The panes, laid out for the view's rectangle and its window as they are now.
    /// </summary>
    internal Pane.PaneList GetPanes()
    {
        panes ??= new Pane.PaneList(this);
        DeviceContext context = AcquireDeviceContext();
        try
        {
            IWorksheetWindowInfo info = GetWorksheetWindowInfo();
            panes.Arrange(context, Viewport(), (info as RangeAdapter.WorksheetWindowInfo)?.ZoomLevel ?? 100, false);
        }
        finally
        {
            ReleaseDeviceContext();
        }
        return panes;
    }

    /// <summary>
    /// Whether the panes are frozen, and whether the window is split across columns or rows.
    /// </summary>
    internal bool IsFrozen() { return panes.IsFrozen(); }

    internal bool HasColumnSplit() { return panes.Columns().Length > 1; }

    internal bool HasRowSplit() { return panes.Rows().Length > 1; }

    /// <summary>
    /// The top and the width of the view's cells.
    /// </summary>
    internal int CellsTop() { return Viewport().Top(); }

    internal int CellsWidth() { return Viewport().Width(); }

    /// <summary>
    /// The shown row (or column) nearest a hidden one: before it or after it, the
    /// other way when there is none that way.
    /// </summary>
    internal int PreviousShownRow(int row) { return Shown(true, row, -1); }

    internal int NextShownRow(int row) { return Shown(true, row, 1); }

    internal int PreviousShownColumn(int column) { return Shown(false, column, -1); }

    internal int NextShownColumn(int column) { return Shown(false, column, 1); }

    private int Shown(bool rows, int index, int step)
    {
        RangeAdapter sheet = GetWorksheet();
        int limit = rows ? CellRange.MaxRow : CellRange.MaxColumn;
        for (int pass = 0; pass < 2; pass++, step = -step)
            for (int i = index; i >= 0 && i <= limit; i += step)
                if (rows ? sheet.IsRowShown(i) : sheet.IsColumnShown(i))
                    return i;
        return index;
    }

    // ---- What the panes paint of the view's selection.

    private readonly CellSelection selection = new CellSelection();
    private readonly CellSelection marked = new CellSelection();

    /// <summary>
    /// The selection of the view's window as it is now.
    /// </summary>
    internal CellSelection GetSelection()
    {
        IWorksheetWindowInfo info = GetWorksheetWindowInfo();
        selection.Set(info?.RangeSelection, info?.ActiveCell);
        return selection;
    }

    /// <summary>
    /// The range that a cut marks on the view's sheet until it is pasted.
    /// </summary>
    internal CellSelection GetCutSelection()
    {
        IRange cut = CommandClipboard.CutRange;
        marked.Set(cut != null && cut.Worksheet == ActiveSheet() ? cut : null, null);
        return marked;
    }

    /// <summary>
    /// Whether the view shows its selection (it is the window's view), and whether its cells are
    /// selected rather than shapes.
    /// </summary>
    internal bool ShowsSelection() { return IsActive(); }

    internal bool HasCellSelection() { return AppContext().ShapeRange() == null; }

    internal RegionLayout GetRegionLayout() { return new RegionLayout(this); }
}

/// <summary>
/// How much of the selection a change raises as changed.
/// </summary>
internal enum SelectionChange { None, Full }
