// Stand-in for the workbook engine, which can't be had: what a worksheet's panes measure (the used range, row heights
// and column widths, hidden rows and columns), read from the ClosedXML sheet.
using SpreadsheetGear;

public partial class RangeAdapter
{
    // The block of cells in use (A1 alone on an empty sheet).
    public IRange UsedRange => Cursor(GetUsedCellRange());

    // Whether a row (IsRowShown) or a column (IsColumnShown) is shown, that is not hidden.
    public bool IsRowShown(int row) => !Xl.Row(row + 1).IsHidden;

    public bool IsColumnShown(int column) => !Xl.Column(column + 1).IsHidden;

    // A row's height in points, and a column's width in characters of the standard font.
    public double GetRowHeight(int row) => Xl.Row(row + 1).Height;

    public double GetColumnWidth(int column) => Xl.Column(column + 1).Width;
}
