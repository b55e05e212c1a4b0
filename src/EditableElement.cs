using System.Threading.Tasks;
using SpreadsheetGear.Shapes;

internal abstract partial class EditableElement : ViewElement, IEditTarget, IValueSource
{
    /// <summary>
    /// Tries the job-bound lookup at the current position first; only when it yields null does it
    /// fall back to a detached lookup that takes no job or position.
    /// </summary>
    internal async Task<ResolvedValue> ResolveValueAsync(UiJob job)
    {
        ResolvedValue value = await AsyncBridge.Await(job, ViewportFirstColumn().ResolveAsync(job, position, ActiveWorkbook()));
        if (value != null)
        {
            return value;
        }
        return await AsyncBridge.Detach(ViewportFirstColumn().ResolveAsync(ActiveWorkbook()));
    }

    /// <summary>
    /// Order of preference: the active provider while the interaction is active, then a provider
    /// found at the position, then the default provider if it accepts the state, else null.
    /// </summary>
    internal async Task<ValueProvider> ResolveOrFallbackAsync(InteractionState state, UiJob job)
    {
        if (state.IsActive())
        {
            return activeProvider;
        }
        // Shape offsets are negated so the lookup works in unscrolled coordinates.
        ValueProvider provider = await AsyncBridge.Await(job, ViewportFirstColumn().FindProviderAsync(job, position, ActiveWorkbook(), state, -Shapes().GetOffsetX(), -Shapes().GetOffsetY()));
        if (provider != null)
        {
            return provider;
        }
        if (await AsyncBridge.Await(job, defaultProvider.CanHandleAsync(job, state)))
        {
            return defaultProvider;
        }
        return null;
    }

    /// <summary>
    /// Returns false without starting an edit when the element or its style settings forbid
    /// editing; otherwise editing has already begun when true is returned.
    /// </summary>
    internal async Task<bool> CanEditAsync(UiJob job)
    {
        if (!IsEditable() || !Style().GetSettings().AllowsEditing())
        {
            return false;
        }
        await AsyncBridge.Await(job, Style().BeginEditAsync(job, (IShapeRange)null, EditMode.Begin));
        return true;
    }

    internal async Task RefreshHostAsync(UiJob job, RefreshArea area)
    {
        // The host refresh is awaited before invalidating so layout and selection are redrawn from
        // refreshed state.
        await AsyncBridge.Await(job, HostContext().RefreshAsync(job));
        Invalidate(area, InvalidateFlags.Layout | InvalidateFlags.Selection);
    }
}
