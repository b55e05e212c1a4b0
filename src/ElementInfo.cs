/// <summary>
/// An element of a chart, and the part of the chart that draws it.
/// </summary>
internal sealed class ElementInfo
{
    private readonly ElementId id;

    internal ElementInfo(ElementId id)
    {
        this.id = id;
    }

    internal ElementId GetId() { return id; }

    internal ChartParts GetParts()
    {
        switch (id)
        {
            case ElementId.Title:
                return ChartParts.Title;
            case ElementId.Legend:
                return ChartParts.Legend;
            case ElementId.PlotArea:
                return ChartParts.PlotArea;
            default:
                return ChartParts.ChartArea;
        }
    }
}
