/// <summary>
/// The edges of a worksheet view's column headers, or of its row headers.
/// </summary>
internal sealed class HeaderResizeTracker : RowCol
{
    internal HeaderResizeTracker(GridInteraction host, Document view, bool isColumn) : base(host, view, isColumn)
    {
    }
}
