using System.Threading.Tasks;

/// <summary>
/// The elements of a chart sheet's chart: the chart view that holds
/// the selected one, where the chart is drawn, and the pointer states: a press on the chart's shapes
/// goes to the state the view's shape editor finds for it (in the chart's pixels), any other to the
/// state that hands clicks to the handler the view resolves for them.
/// </summary>
internal abstract partial class ChartSheetView
{
    private ChartClickState clickState;

    internal ChartView GetChartView() { return EnsureChartView(); }

    internal PixelRect GetChartBounds() { return GetFrameBounds(); }

    internal SpreadsheetGear.Charts.IChart GetChartModel() { return GetChart(); }

    internal override async Task<PointerState> GetHandlerAsync(UiJob job, PointerInput point)
    {
        PointerState shapes = point.IsActive ? null : await GetSheetState().CollectShapesAsync(job, EnsureChartView(), position, point, -GetFrameBounds().Left(), -GetFrameBounds().Top());
        if (shapes != null)
            return shapes;
        clickState ??= new ChartClickState(Window().GetInteraction(), this);
        return await clickState.AcceptsAsync(job, point) ? clickState : null;
    }
}
