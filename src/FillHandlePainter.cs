/// <summary>
/// The painter of the handle of a pane's selection: the small square at the bottom right of a
/// single area, which the fill handle is dragged by. It is worked out again on each paint; touch
/// mode shows touch handles in its place.
/// </summary>
internal sealed class FillHandlePainter
{
    private readonly SelectionRenderer renderer;
    private PixelRect handle;

    internal FillHandlePainter(SelectionRenderer renderer)
    {
        this.renderer = renderer;
    }

    internal PixelRect Bounds() { return handle; }

    /// <summary>
    /// No handle until the next paint.
    /// </summary>
    internal void Reset() { handle = PixelRect.Empty; }

    internal void Paint(Canvas canvas)
    {
        var areas = renderer.GetDocument().GetSelection().Areas();
        if (areas.Count != 1 || renderer.GetAppContext().IsTouchMode())
            return;
        PixelRect area = renderer.GetCellRect(areas[0], false);
        if (area.IsEmpty())
            return;
        handle = PixelRect.FromLTRB(area.Right() - 3, area.Bottom() - 3, area.Right() + 3, area.Bottom() + 3);
        canvas.FillRectangle(handle, canvas.GetAccentBrush((AccentColor)5));
    }
}
