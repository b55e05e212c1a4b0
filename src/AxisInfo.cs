/// <summary>
/// Where a manipulation has taken a view: how far it moved it, in pixels, and by what factor it
/// zoomed it.
/// </summary>
internal sealed class AxisInfo
{
    internal AxisInfo(float x, float y, float zoom)
    {
        Offset = new AxisOffset(x, y);
        Zoom = zoom;
    }

    internal AxisOffset Offset { get; }

    internal float Zoom { get; }

    /// <summary>
    /// The change from another: the offsets less its offsets, the zoom over its zoom.
    /// </summary>
    internal AxisInfo Minus(AxisInfo other)
    {
        return new AxisInfo(Offset.GetX() - other.Offset.GetX(), Offset.GetY() - other.Offset.GetY(), Zoom / other.Zoom);
    }
}

internal struct AxisOffset
{
    private readonly float x;
    private readonly float y;

    internal AxisOffset(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    internal float GetX() { return x; }

    internal float GetY() { return y; }
}

/// <summary>
/// The stage of the host's manipulation event a request comes from: its handlers act once it is
/// completed.
/// </summary>
internal enum RequestStage { Started, Delta, Completed }
