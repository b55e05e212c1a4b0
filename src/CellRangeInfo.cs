/// <summary>
/// The blocks of cells a pane's window splits off: the columns split off at the left (the
/// horizontal block) and the rows split off at the top (the vertical block), from the pane's first
/// row and column. Extents are kept one short of their counts.
/// </summary>
internal sealed class CellRangeInfo
{
    private readonly Pane pane;
    private readonly int row;
    private readonly int column;
    private readonly int splitRows;
    private readonly int splitColumns;
    private readonly int rows;
    private readonly int columns;

    internal CellRangeInfo(Pane pane, int row, int column, int splitRows, int splitColumns, int rows, int columns)
    {
        this.pane = pane;
        this.row = row;
        this.column = column;
        this.splitRows = splitRows;
        this.splitColumns = splitColumns;
        this.rows = rows;
        this.columns = columns;
    }

    internal int Row() { return row; }

    internal int Column() { return column; }

    internal bool HasHorizontalBlock() { return splitColumns > 0; }

    internal int HorizontalRows() { return rows - 1; }

    internal int HorizontalColumns() { return splitColumns - 1; }

    internal bool HasVerticalBlock() { return splitRows > 0; }

    internal int VerticalRows() { return splitRows - 1; }

    internal int VerticalColumns() { return columns - 1; }

    // ---- The pane the blocks are split from, in the view's pixels, and the lines of a freeze.

    internal int Left() { return pane.Left(); }

    internal int Top() { return pane.Top(); }

    internal int Right() { return pane.Right(); }

    internal int Bottom() { return pane.Bottom(); }

    internal int Width() { return pane.Width(); }

    internal int Height() { return pane.Height(); }

    /// <summary>
    /// Whether the blocks are frozen in place.
    /// </summary>
    internal bool IsAnchored() { return pane.GetList().IsFrozen(); }

    /// <summary>
    /// Draws the lines that end the frozen rows and columns, on the pane that shows them.
    /// </summary>
    internal void DrawFreezeLines(Canvas canvas)
    {
        if (!IsAnchored())
            return;
        CanvasPen pen = canvas.GetColorPen(SpreadsheetGear.SystemColors.WindowText);
        if (HasVerticalBlock() && pane.GetBand(true) == pane.GetList().Rows()[0])
            canvas.DrawLine(pen, Left(), Bottom() - 1, Right(), Bottom() - 1);
        if (HasHorizontalBlock() && pane.GetBand(false) == pane.GetList().Columns()[0])
            canvas.DrawLine(pen, Right() - 1, Top(), Right() - 1, Bottom());
    }
}
