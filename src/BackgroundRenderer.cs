/// <summary>
/// Fills the part of a view behind its content.
/// </summary>
internal sealed class BackgroundRenderer : IRenderable
{
    /// <summary>
    /// The system color of a sheet's background, as the placeholder view paints it too.
    /// </summary>
    private const SystemColor SheetBackground = SystemColor.ButtonFace;

    private PixelRect bounds;

    internal void SetBounds(int left, int top, int width, int height)
    {
        bounds = new PixelRect(left, top, width, height);
    }

    /// <summary>
    /// Restores the state saved before the fill, so the canvas is as it was for the next phase.
    /// </summary>
    void IRenderable.Render(Canvas canvas, CanvasState state, RenderOptions options)
    {
        canvas.FillRectangle(bounds, canvas.GetSystemBrush(SheetBackground));
        canvas.RestoreState(state);
    }
}
