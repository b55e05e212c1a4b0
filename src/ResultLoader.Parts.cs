/// <summary>
/// Whether the touch handles may measure, and whether they must be drawn again.
/// </summary>
internal partial class ResultLoader
{
    /// <summary>
    /// A state measures the rows (or columns) of the region the last draw placed the handles on,
    /// from a row (or column) inside it.
    /// </summary>
    private bool CanLoad(int row, int column, bool columns, PointerState handler)
    {
        CellRange region = this.Region();
        if (handler == null || region == null)
            return false;
        return columns
            ? column >= region.GetColumn1() && column <= region.GetColumn2()
            : row >= region.GetRow1() && row <= region.GetRow2();
    }

    /// <summary>
    /// Whether the handles stand elsewhere than the selection now is, so the view must draw them
    /// again.
    /// </summary>
    internal System.Threading.Tasks.Task<bool> CheckAsync(UiJob job)
    {
        System.Collections.Generic.List<CellRange> areas = this.GetDocument().GetSelection().Areas();
        return System.Threading.Tasks.Task.FromResult(this.Region() == null || areas.Count != 1 || !areas[0].Equals(this.Region()));
    }
}

/// <summary>
/// The touch handle a point hits.
/// </summary>
internal enum TouchHandle { None, Left, Top }
