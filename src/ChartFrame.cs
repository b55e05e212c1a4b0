/// <summary>
/// Where a chart sheet's chart is drawn in its view. The unset bounds mark a frame to lay out again.
/// </summary>
internal sealed class ChartFrame : IRenderable.IBounded
{
    private PixelRect bounds = PixelRect.Unset;
    private CanvasState saved;

    internal PixelRect GetBounds() { return bounds; }

    internal void SetBounds(PixelRect value) { bounds = value; }

    void IRenderable.IBounded.BeginDraw(Canvas canvas, bool clip)
    {
        saved = canvas.SaveState(StateParts.All);
    }

    void IRenderable.IBounded.EndDraw(Canvas canvas, bool clip)
    {
        canvas.RestoreState(saved);
    }
}
