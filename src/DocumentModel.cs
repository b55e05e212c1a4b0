using System.Threading.Tasks;

/// <summary>
/// The elements of a chart sheet's chart as a click meets them: the point a click hit, the element
/// there (the title across the top eighth of the chart when it has one, the legend along the right
/// fifth when it has one, the plot area within a tenth of the edges, the chart area elsewhere), and
/// the selected element, which the chart's view holds.
/// </summary>
internal sealed class DocumentModel
{
    private readonly ChartSheetView view;
    private readonly SheetModel sheet;
    private PointerInput point;

    internal DocumentModel(ChartSheetView view)
    {
        this.view = view;
        sheet = new SheetModel(this);
    }

    internal ChartSheetView GetView() { return view; }

    internal SheetModel GetSheet() { return sheet; }

    /// <summary>
    /// A click's point, which the element info is then found at.
    /// </summary>
    internal PointerInput MapElement(PointerInput element)
    {
        point = element;
        return element;
    }

    internal ElementInfo GetElementInfo(UiJob job) { return point == null ? null : ElementAt(point.PixelX, point.PixelY); }

    internal ElementInfo ElementAt(int x, int y)
    {
        PixelRect frame = view.GetChartBounds();
        if (frame.IsUnset() || !frame.Contains(x, y))
            return null;
        SpreadsheetGear.Charts.IChart chart = view.GetChartModel();
        if (chart.HasTitle && y < frame.Top() + frame.Height() / 8)
            return new ElementInfo(ElementId.Title);
        if (chart.HasLegend && x >= frame.Right() - frame.Width() / 5)
            return new ElementInfo(ElementId.Legend);
        if (x >= frame.Left() + frame.Width() / 10 && x < frame.Right() - frame.Width() / 10 && y >= frame.Top() + frame.Height() / 10 && y < frame.Bottom() - frame.Height() / 10)
            return new ElementInfo(ElementId.PlotArea);
        return new ElementInfo(ElementId.ChartArea);
    }

    /// <summary>
    /// Whether the element at the point is the one given; when updating, its part of the chart (the
    /// whole chart beyond a local scope) is drawn again.
    /// </summary>
    internal Task<bool> ResolveAsync(UiJob job, ElementInfo info, int x, int y, ResolveScope scope, ResolveMode mode, ResolveOptions options)
    {
        bool found = ElementAt(x, y)?.GetId() == info.GetId();
        if (found && mode == ResolveMode.Update && (options & ResolveOptions.Redraw) != 0)
            view.InvalidateLayers(SheetEventArgs.None, OverlayFlags.None, scope == ResolveScope.Local ? info.GetParts() : ChartParts.All);
        return Task.FromResult(found);
    }

    internal ElementId GetSelection() { return view.GetChartView().GetSelection().GetElementId(); }

    /// <summary>
    /// Selects the element; whether the selection changed.
    /// </summary>
    internal Task<bool> SelectAsync(UiJob job, ElementInfo info)
    {
        bool changed = view.GetChartView().Select(new ChartImpl.ChartElement(info.GetId()));
        if (changed)
            view.Invalidate(InvalidateFlags.Selection);
        return Task.FromResult(changed);
    }

    /// <summary>
    /// Selects the element, or the chart area with none.
    /// </summary>
    internal Task SetSelectionAsync(UiJob job, ElementInfo info)
    {
        if (view.GetChartView().Select(info == null ? null : new ChartImpl.ChartElement(info.GetId())))
            view.Invalidate(InvalidateFlags.Selection);
        return Task.CompletedTask;
    }
}

internal enum ResolveScope { Local, All }

internal enum ResolveMode { None, Update }

[System.Flags]
internal enum ResolveOptions { None = 0, Redraw = 1, All = Redraw }
