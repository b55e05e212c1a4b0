/// <summary>
/// Names of chart elements as the selection name shows them.
/// </summary>
internal static class TextFormatter
{
    internal static string Format(ElementId element)
    {
        switch (element)
        {
            case ElementId.PlotArea:
                return "Plot Area";
            case ElementId.Legend:
                return "Legend";
            case ElementId.Title:
                return "Chart Title";
            default:
                return "Chart Area";
        }
    }
}
