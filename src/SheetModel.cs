using System.Threading.Tasks;

/// <summary>
/// The chart as the elements lie on it: a point belongs to it within the chart's frame, and an
/// element is taken by the handler that confirms it, once the model has resolved it.
/// </summary>
internal sealed class SheetModel
{
    private readonly DocumentModel model;

    internal SheetModel(DocumentModel model)
    {
        this.model = model;
    }

    /// <summary>
    /// The sheet's points are the view's.
    /// </summary>
    internal PointerInput Resolve(PointerInput element) { return element; }

    internal bool Contains(PointerInput element) { return model.ElementAt(element.PixelX, element.PixelY) != null; }

    internal Task<System.Tuple<bool, ShapeTarget>> TryResolveAsync(UiJob job, ElementInfo info, PointerInput element, ShapeTarget handler, bool confirmed)
    {
        return Task.FromResult(System.Tuple.Create(confirmed && handler != null, handler));
    }
}
