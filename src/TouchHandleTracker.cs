using System.Threading.Tasks;

/// <summary>
/// The touch handles of a worksheet view's selection, which a finger drags to stretch it.
/// </summary>
internal sealed class TouchHandleTracker : AsyncCommandItem
{
    internal TouchHandleTracker(GridInteraction host, Document view) : base(host, view)
    {
    }

    internal override Task<bool> 瑭(UiJob job, 唶 point)
    {
        return Task.FromResult(Host().Mode() == InteractionMode.Touch && Loader.HitTestHandles(point.EndRow, point.EndColumn) != TouchHandle.None);
    }
}
