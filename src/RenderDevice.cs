/// <summary>
/// The device a view's selection is drawn and measured on: the scale of its pixels, the width of
/// its borders (one pixel at 96 DPI), and the paints of the view, held back while it measures.
/// </summary>
internal sealed class RenderDevice
{
    private readonly SheetView view;
    private readonly DeviceScale scale;

    internal RenderDevice(SheetView view)
    {
        this.view = view;
        scale = new DeviceScale(view.Host());
        scale.Set(view.Host().CreateAction(), DrawPhase.None);
    }

    internal DeviceScale GetTextMetrics() { return scale; }

    internal int BorderWidth() { return scale.ScaleX(15); }

    internal int BorderHeight() { return scale.ScaleY(15); }

    internal void Suspend() { view.BeginRefresh(); }

    internal void Resume() { view.EndRefresh(); }
}
