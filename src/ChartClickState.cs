using System.Threading.Tasks;

/// <summary>
/// The pointer state of a chart sheet's view: a press goes to the handler the view resolves for the
/// point, which resolves the element it hits (or falls back when no handler takes it) and is told
/// whether the click was handled.
/// </summary>
internal sealed class ChartClickState : 醘
{
    private readonly ChartSheetView view;

    internal ChartClickState(GridInteraction host, ChartSheetView view) : base(host)
    {
        this.view = view;
    }

    internal override async Task<bool> 瑭(UiJob job, 唶 point)
    {
        return await view.ResolveOrFallbackAsync(job, point) != null;
    }

    internal override async Task<醘> 瓰(UiJob job, 唶 point)
    {
        ShapeTarget target = await view.ResolveOrFallbackAsync(job, point);
        if (target != null && target.CanResolve)
        {
            唶 element = target.TranslateElement(point);
            if (target.OwnsElement(element) && target.GetHitBehavior(element) != HitBehavior.Ignore)
            {
                ShapeTarget next = await target.ResolveElement(job, element);
                if (next == null)
                    await target.ResolveFallback(job, element);
                await target.NotifyChanged(job, next != null || element.Handled);
            }
        }
        return await base.瓰(job, point);
    }
}
