using System.Threading.Tasks;

/// <summary>
/// A ShapeTarget bound to a window's view resolves the element a click hits. A click goes through
/// TranslateElement and OwnsElement; ResolveElement gives the handler that takes the element,
/// ResolveFallback runs when none does, and NotifyChanged tells whether the click was handled.
/// </summary>
internal abstract partial class ShapeTarget
{
    private readonly ViewHost view;

    internal ShapeTarget()
    {
    }

    internal ShapeTarget(ViewHost view)
    {
        this.view = view;
    }

    internal virtual bool CanResolve => false;

    internal virtual PointerInput TranslateElement(PointerInput element) { return element; }

    internal virtual bool OwnsElement(PointerInput element) { return true; }

    internal virtual HitBehavior GetHitBehavior(PointerInput element) { return HitBehavior.Default; }

    internal virtual Task<ShapeTarget> ResolveElement(UiJob job, PointerInput element) { return Task.FromResult<ShapeTarget>(null); }

    internal virtual Task<ShapeTarget> ResolveFallback(UiJob job, PointerInput element) { return Task.FromResult<ShapeTarget>(null); }

    internal virtual Task NotifyChanged(UiJob job, bool handled) { return Task.CompletedTask; }

    /// <summary>
    /// Whether a resolved element may open its explorer, and is selected.
    /// </summary>
    internal virtual bool OpensExplorer() { return true; }

    internal virtual bool SelectsElement() { return true; }

    /// <summary>
    /// The window of the view, which ends its edit before an element is taken, and whose settings
    /// allow the explorers.
    /// </summary>
    internal CellFormat GetController() { return view.Window(); }

    internal CellFormat GetOptions() { return view.Window(); }

    /// <summary>
    /// Opens the tool window (explorer) of the name, when the host makes tool windows.
    /// </summary>
    internal void OpenPanel(string name)
    {
        WorkbookCloser controller = view.Window().GetCloser();
        if (controller.HasToolFactory())
            controller.GetWindow(view.Window(), name);
    }
}

/// <summary>
/// How a handler takes a click on an element: resolves it, or lets it pass.
/// </summary>
internal enum HitBehavior { Default, Ignore }
