/// <summary>
/// Whether the touch handles may measure (the rest of ResultLoader.cs and ResultLoader.2.cs).
/// </summary>
internal partial class ResultLoader
{
    /// <summary>
    /// A state measures the rows (or columns) of the region the last draw placed the handles on,
    /// from a row (or column) inside it.
    /// </summary>
    private bool CanLoad(int row, int column, bool columns, 醘 handler)
    {
        CellRange region = this.Region();
        if (handler == null || region == null)
            return false;
        return columns
            ? column >= region.GetColumn1() && column <= region.GetColumn2()
            : row >= region.GetRow1() && row <= region.GetRow2();
    }
}

/// <summary>
/// The touch handle a point hits.
/// </summary>
internal enum TouchHandle { None, Left, Top }
