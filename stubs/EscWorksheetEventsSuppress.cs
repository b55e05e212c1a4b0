// Stand-in for the workbook engine, which can't be had: access to the range implementation and the sheet's bounds.
using SpreadsheetGear;

public static class EscWorksheetEventsSuppress
{
    public static RangeAdapter.AreaCursor Get(IRange range) => (RangeAdapter.AreaCursor)range;

    public static bool CanEditRange(int row1, int col1, int row2, int col2) =>
        row1 >= 0 && col1 >= 0 && row1 <= row2 && col1 <= col2 && row2 <= CellRange.MaxRow && col2 <= CellRange.MaxColumn;
}
