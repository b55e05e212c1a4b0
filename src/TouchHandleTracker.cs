using System.Threading.Tasks;

/// <summary>
/// The touch handles of a worksheet view's selection, which a finger drags to stretch it.
/// </summary>
internal sealed class TouchHandleTracker : AsyncCommandItem
{
    internal TouchHandleTracker(GridInteraction host, Document view) : base(host, view)
    {
    }

    internal override Task<bool> AcceptsAsync(UiJob job, PointerInput point)
    {
        return Task.FromResult(Host().Mode() == InteractionMode.Touch && Loader.HitTestHandles(point.PixelX, point.PixelY) != TouchHandle.None);
    }
}
