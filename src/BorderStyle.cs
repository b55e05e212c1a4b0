using SpreadsheetGear;

/// <summary>
/// The cell layout of one pane (the pane's GetLayout): its rows and columns, the headers before
/// them, and the state its last arrangement left.
/// </summary>
internal sealed partial class BorderStyle
{
    /// <summary>
    /// Borders of cells.
    /// </summary>
    internal enum Side { Left, Top, Right, Bottom }

    private readonly Pane pane;
    private readonly CellState state = new CellState();
    private int headerWidth;
    private int headerHeight;

    internal BorderStyle(Pane pane)
    {
        this.pane = pane;
    }

    internal CellState GetState() { return state; }

    /// <summary>
    /// The pane's band of rows and band of columns.
    /// </summary>
    internal Pane.Band RowBand() { return pane.GetBand(true); }

    internal Pane.Band ColumnBand() { return pane.GetBand(false); }

    /// <summary>
    /// The first row shown and the last shown at all; the same for columns.
    /// </summary>
    internal int FirstRow() { return RowBand().First(); }

    internal int LastRow() { return RowBand().Last(); }

    internal int FirstColumn() { return ColumnBand().First(); }

    internal int LastColumn() { return ColumnBand().Last(); }

    /// <summary>
    /// The first row (or column) to scroll to so that the given one ends the pane.
    /// </summary>
    internal int FirstRowToShow(DeviceContext measure, int lastRow) { return RowBand().FirstToShow(measure, lastRow); }

    internal int FirstColumnToShow(DeviceContext measure, int lastColumn) { return ColumnBand().FirstToShow(measure, lastColumn); }

    /// <summary>
    /// The width of the row headers and the height of the column headers (none when headers are
    /// hidden), and the gaps between this pane and the next to its right and below it.
    /// </summary>
    internal int HeaderWidth() { return headerWidth; }

    internal int HeaderHeight() { return headerHeight; }

    internal int RightGap() { return Gap(false); }

    internal int BottomGap() { return Gap(true); }

    private int Gap(bool vertical)
    {
        Pane.Band band = pane.GetBand(vertical);
        Pane.Band[] bands = vertical ? pane.GetList().Rows() : pane.GetList().Columns();
        int next = System.Array.IndexOf(bands, band) + 1;
        return next < bands.Length ? bands[next].Start() - band.Start() - band.Size() : 0;
    }

    /// <summary>
    /// Lays the panes out for the view's rectangle and zoom, and records in the state what changed
    /// for this pane: its place, its size, the freeze and the splits. Headers take a standard
    /// column's width and a standard row's height.
    /// </summary>
    internal void Arrange(DeviceContext context, PixelRect viewport, double zoom, bool showHeaders, bool rightToLeft)
    {
        Pane.PaneList list = pane.GetList();
        IWorksheetWindowInfo info = list.GetView().GetWorksheetWindowInfo();
        list.Arrange(context, viewport, zoom, rightToLeft);
        headerWidth = showHeaders ? context.PointsToPixelsX((8.43 * 7 + 5) * 0.75 * zoom / 100) : 0;
        headerHeight = showHeaders ? context.PointsToPixelsY(15 * zoom / 100) : 0;
        state.Update(pane.Bounds(), RowBand(), ColumnBand(), list.IsFrozen(), info, pane.GetSelection());
    }

    // ---- Where the pane's cells are, in the view's pixels: what a selection is painted and hit in.

    /// <summary>
    /// The pane's cells.
    /// </summary>
    internal PixelRect ClientBounds() { return pane.Bounds(); }

    internal bool Contains(int x, int y) { return pane.Bounds().Contains(x, y); }

    internal int ClientRight() { return pane.Right(); }

    internal int ClientBottom() { return pane.Bottom(); }

    /// <summary>
    /// The rows and the columns a freeze keeps in view.
    /// </summary>
    internal int FrozenRows() { return WindowInfo().FreezePanes ? WindowInfo().SplitRows : 0; }

    internal int FrozenColumns() { return WindowInfo().FreezePanes ? WindowInfo().SplitColumns : 0; }

    private IWorksheetWindowInfo WindowInfo() { return pane.GetList().GetView().GetWorksheetWindowInfo(); }

    /// <summary>
    /// The rectangle of a block of cells, as far as the pane shows it: a part beyond the pane ends
    /// one pixel past its edge; a block the pane does not show at all is empty.
    /// </summary>
    internal PixelRect GetCellRect(CellRange block)
    {
        Document view = pane.GetList().GetView();
        DeviceContext context = view.AcquireDeviceContext();
        try
        {
            if (!Span(context, RowBand(), block.GetRow1(), block.GetRow2(), out int top, out int bottom)
                || !Span(context, ColumnBand(), block.GetColumn1(), block.GetColumn2(), out int left, out int right))
                return PixelRect.Empty;
            return PixelRect.FromLTRB(left, top, right, bottom);
        }
        finally
        {
            view.ReleaseDeviceContext();
        }
    }

    private static bool Span(DeviceContext context, Pane.Band band, int first, int last, out int start, out int end)
    {
        start = first >= band.First() ? band.Start() + band.Measure(context, band.First(), first - 1) : band.Start() - 1;
        end = last <= band.Last() ? band.Start() + band.Measure(context, band.First(), last) : band.Start() + band.Size() + 1;
        return last >= band.First() && first <= band.Last();
    }

    /// <summary>
    /// The cell at a point, before the pane's first row or column or past its last too, and where
    /// it lies.
    /// </summary>
    internal CellPosition HitTestCell(int x, int y, out PixelRect bounds)
    {
        Document view = pane.GetList().GetView();
        DeviceContext context = view.AcquireDeviceContext();
        try
        {
            Locate(context, true, y, out int row, out int top, out int height);
            Locate(context, false, x, out int column, out int left, out int width);
            bounds = new PixelRect(left, top, width, height);
            return new CellPosition(row, column);
        }
        finally
        {
            view.ReleaseDeviceContext();
        }
    }

    private void Locate(DeviceContext context, bool vertical, int position, out int index, out int start, out int size)
    {
        Pane.Band band = pane.GetBand(vertical);
        Pane.PaneList list = pane.GetList();
        int limit = vertical ? CellRange.MaxRow : CellRange.MaxColumn;
        index = band.First();
        start = band.Start();
        size = list.PixelSize(context, vertical, index);
        while (position >= start + size && index < limit)
        {
            start += size;
            size = list.PixelSize(context, vertical, ++index);
        }
        while (position < start && index > 0)
        {
            size = list.PixelSize(context, vertical, --index);
            start -= size;
        }
    }
}

/// <summary>
/// The row and column of a cell.
/// </summary>
internal struct CellPosition
{
    private readonly int row;
    private readonly int column;

    internal CellPosition(int row, int column)
    {
        this.row = row;
        this.column = column;
    }

    internal int Row() { return row; }

    internal int Column() { return column; }
}
