using System.Threading.Tasks;

/// <summary>
/// The tree of views the host lays out and paints.
/// </summary>
internal static class ViewTree
{
    /// <summary>
    /// A view in the tree: the hooks the host calls to lay it out, paint it, invalidate it, commit
    /// it and ask it for its status, and the surface the host bound to it.
    /// </summary>
    internal abstract class Node
    {
        private Canvas canvas;

        internal abstract void Layout(RenderArgs args);

        internal abstract Task DrawAsync(UiJob job, RenderArgs args, bool fullRedraw);

        internal abstract void Invalidate(RepaintFlags flags);

        internal abstract Task CommitAsync(UiJob job);

        /// <summary>
        /// The key handler of the view.
        /// </summary>
        internal abstract Task<Client> GetKeyHandlerAsync(UiJob job);

        internal virtual void InvalidateAll()
        {
            Invalidate(RepaintFlags.All);
        }

        internal virtual void NotifyChanged(SheetEventArgs args, ChangeKind kind, ChangeDetail detail)
        {
        }

        internal virtual string GetStatusText()
        {
            return "";
        }

        internal virtual string GetSelectionName()
        {
            return "";
        }

        internal virtual Task<HitResult> ResolveValueAsync(UiJob job)
        {
            return Task.FromResult<HitResult>(null);
        }

        internal virtual Task<ShapeTarget> ResolveOrFallbackAsync(UiJob job, PointerInput target)
        {
            return Task.FromResult<ShapeTarget>(null);
        }

        internal virtual void CancelEdit()
        {
        }

        internal virtual void ReleaseCapture()
        {
        }

        internal virtual void UpdateCommands()
        {
        }

        /// <summary>
        /// The surface the host binds to the view for an edit action, and takes back from views that
        /// are not active.
        /// </summary>
        internal Canvas GetCanvas()
        {
            return canvas;
        }

        internal void Prepare(Canvas surface, bool active)
        {
            canvas = active ? surface : null;
        }

        internal void Apply(Canvas surface)
        {
            canvas = surface;
        }

        internal void Transfer(Canvas surface, ActionMode mode)
        {
            canvas = mode == ActionMode.Restore ? surface : null;
        }

        /// <summary>
        /// A view that edits through the surface bound to it.
        /// </summary>
        internal interface Editable
        {
            void Apply(Canvas surface, bool active);
        }
    }
}

internal enum ActionMode { Detach, Restore }
