// Stand-in for the workbook engine, which can't be had: a rectangular block of cells,
// 0-based and inclusive, that can grow to include others.
public sealed partial class CellRange
{
    public const int MaxRow = 1048575, MaxColumn = 16383;
    int row1, col1, row2, col2;

    public CellRange(int row1, int col1, int row2, int col2) => Set(row1, col1, row2, col2);

    public void Set(int row1, int col1, int row2, int col2)
    {
        this.row1 = System.Math.Min(row1, row2); this.row2 = System.Math.Max(row1, row2);
        this.col1 = System.Math.Min(col1, col2); this.col2 = System.Math.Max(col1, col2);
    }

    public void Include(int row1, int col1, int row2, int col2) =>
        Set(System.Math.Min(this.row1, row1), System.Math.Min(this.col1, col1), System.Math.Max(this.row2, row2), System.Math.Max(this.col2, col2));

    public int GetRow1() => row1;
    public int GetColumn1() => col1;
    public int GetRow2() => row2;
    public int GetColumn2() => col2;
    public int RowCount => row2 - row1 + 1;
    public int ColumnCount => col2 - col1 + 1;
    public bool IsEntireRows => col1 == 0 && col2 == MaxColumn;
    public bool IsEntireColumns => row1 == 0 && row2 == MaxRow;

    public bool Intersects(CellRange other) =>
        other != null && row1 <= other.row2 && other.row1 <= row2 && col1 <= other.col2 && other.col1 <= col2;

    public bool Contains(int row, int col) => row >= row1 && row <= row2 && col >= col1 && col <= col2;

    public CellRange Offset(int rows, int cols) => new CellRange(row1 + rows, col1 + cols, row2 + rows, col2 + cols);

    // A block of rowCount by columnCount cells; with no rows or no columns it is empty (and keeps its corner).
    bool empty;
    public static CellRange Create(int row, int col, int rowCount, int columnCount) =>
        new CellRange(row, col, row + System.Math.Max(rowCount, 1) - 1, col + System.Math.Max(columnCount, 1) - 1) { empty = rowCount <= 0 || columnCount <= 0 };
    public bool IsEmpty() => empty;

    public override bool Equals(object obj) => obj is CellRange c && c.row1 == row1 && c.col1 == col1 && c.row2 == row2 && c.col2 == col2;
    public override int GetHashCode() => (row1 * 31 + col1) * 31 + row2 * 7 + col2;
}
