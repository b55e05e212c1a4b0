/// <summary>
/// The pane's cells as the cell editor lays itself out over them.
/// </summary>
internal sealed partial class BorderStyle
{
    internal enum LoadMode { Layout }

    /// <summary>
    /// Whether the pane shows any of the block, once it is laid out.
    /// </summary>
    internal bool Prepare(int row1, int column1, int row2, int column2, LoadMode mode)
    {
        return !GetCellRect(new CellRange(row1, column1, row2, column2)).IsEmpty();
    }

    /// <summary>
    /// The cell under a point; a point before the pane's cells gives its first row or column.
    /// </summary>
    internal CellHit HitTest(int x, int y)
    {
        CellPosition cell = HitTestCell(x, y, out PixelRect bounds);
        return new CellHit(System.Math.Max(cell.Row(), FirstRow()), System.Math.Max(cell.Column(), FirstColumn()));
    }
}
