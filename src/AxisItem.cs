using System;
using System.Threading.Tasks;

/// <summary>
/// What a manipulation moves in a view: the offsets a chart sheet's view scrolls its chart by, and
/// the zoom of its window. Where the manipulation started is kept until an item takes it (Apply) or
/// it is undone (Reset). A view without such offsets has no axis to move.
/// </summary>
internal sealed class AxisItem
{
    private readonly SheetView view;
    private bool moving;
    private int startX;
    private int startY;

    internal AxisItem(SheetView view)
    {
        this.view = view;
    }

    internal SheetView View() { return view; }

    internal bool IsVisible() { return view.IsActive(); }

    internal bool IsEnabled() { return HasHorizontal() || HasVertical(); }

    internal bool HasHorizontal() { return view is ChartSheetView chart && chart.GetScrollState().GetHorizontalMax() > 0; }

    internal bool HasVertical() { return view is ChartSheetView chart && chart.GetScrollState().GetVerticalMax() > 0; }

    /// <summary>
    /// Moves the chart against the offsets (a finger moving right shows what lies to the left) and
    /// zooms it, as far as the handler's mode lets; whether anything moved.
    /// </summary>
    internal Task<bool> ScrollAsync(UiJob job, float dx, float dy, float zoom, AxisController handler)
    {
        if (!(view is ChartSheetView chart))
            return Task.FromResult(false);
        ChartSheetView.ScrollState scroll = chart.GetScrollState();
        if (!moving)
        {
            moving = true;
            startX = scroll.GetHorizontalOffset();
            startY = scroll.GetVerticalOffset();
        }
        HandlerMode mode = handler.get_Mode();
        bool moved = (mode & HandlerMode.Horizontal) != 0 && dx != 0f && chart.Scroll(false, RefreshMode.Absolute, false, scroll.GetHorizontalOffset() - (int)dx);
        moved |= (mode & HandlerMode.Vertical) != 0 && dy != 0f && chart.Scroll(true, RefreshMode.Absolute, false, chart.GetScrollState().GetVerticalOffset() - (int)dy);
        if ((mode & HandlerMode.Zoom) != 0 && zoom != 1f && chart.GetWorksheetWindowInfo() is RangeAdapter.WorksheetWindowInfo window)
        {
            window.ZoomLevel = (ushort)Math.Clamp((int)Math.Round(window.ZoomLevel * zoom), 10, 400);
            moved = true;
        }
        return Task.FromResult(moved);
    }

    /// <summary>
    /// The item takes the manipulation: the view keeps where it was taken, laid out again.
    /// </summary>
    internal Task ApplyAsync(UiJob job, AxisController handler)
    {
        moving = false;
        view.Invalidate(InvalidateFlags.Layout);
        return Task.CompletedTask;
    }

    /// <summary>
    /// The manipulation is undone: the chart goes back to where it started.
    /// </summary>
    internal void Reset()
    {
        if (!moving || !(view is ChartSheetView chart))
            return;
        moving = false;
        chart.Scroll(false, RefreshMode.Absolute, false, startX);
        chart.Scroll(true, RefreshMode.Absolute, false, startY);
    }
}
