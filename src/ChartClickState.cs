using System.Threading.Tasks;

/// <summary>
/// The pointer state of a chart sheet's view: a press goes to the handler the view resolves for the
/// point, which resolves the element it hits (or falls back when no handler takes it) and is told
/// whether the click was handled.
/// </summary>
internal sealed class ChartClickState : PointerState
{
    private readonly ChartSheetView view;

    internal ChartClickState(GridInteraction host, ChartSheetView view) : base(host)
    {
        this.view = view;
    }

    internal override async Task<bool> AcceptsAsync(UiJob job, PointerInput point)
    {
        return await view.ResolveOrFallbackAsync(job, point) != null;
    }

    internal override async Task<PointerState> PressAsync(UiJob job, PointerInput point)
    {
        ShapeTarget target = await view.ResolveOrFallbackAsync(job, point);
        if (target != null && target.CanResolve)
        {
            PointerInput element = target.TranslateElement(point);
            if (target.OwnsElement(element) && target.GetHitBehavior(element) != HitBehavior.Ignore)
            {
                ShapeTarget next = await target.ResolveElement(job, element);
                if (next == null)
                    await target.ResolveFallback(job, element);
                await target.NotifyChanged(job, next != null || element.Handled);
            }
        }
        return await base.PressAsync(job, point);
    }
}
