/// <summary>
/// The blocks of cells a pane's window splits off: the columns split off at the left (the
/// horizontal block) and the rows split off at the top (the vertical block), from the pane's first
/// row and column. Extents are kept one short of their counts.
/// </summary>
internal sealed class CellRangeInfo
{
    private readonly int row;
    private readonly int column;
    private readonly int splitRows;
    private readonly int splitColumns;
    private readonly int rows;
    private readonly int columns;

    internal CellRangeInfo(int row, int column, int splitRows, int splitColumns, int rows, int columns)
    {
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
}
