/// <summary>
/// The handler of clicks on a chart sheet's chart: it selects the element clicked and opens the
/// chart explorer on a double click. The host's chart view makes it its default target.
/// </summary>
internal sealed class ChartElementHandler : SelectableInteractionHandler
{
    internal ChartElementHandler(ChartSheetView view) : base(view.Window().GetActiveSheetInfo(), new DocumentModel(view))
    {
    }
}
