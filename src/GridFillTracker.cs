/// <summary>
/// The fill handle of a worksheet view's selection.
/// </summary>
internal sealed class GridFillTracker : FillHandleTracker
{
    internal GridFillTracker(GridInteraction host, Document view) : base(host, view)
    {
    }
}
