/// <summary>
/// Collects the changes a chart view is told of until it is painted: whether its content and its
/// selection handles need repainting.
/// </summary>
internal sealed class ChangeTracker
{
    private bool repaint;
    private bool handles;

    internal void Apply(ChangeDetail detail, ChangeKind kind)
    {
        if (kind == ChangeKind.All || kind == ChangeKind.Layout || kind == ChangeKind.Zoom || detail == ChangeDetail.All || detail == ChangeDetail.Zoom)
            repaint = true;
        if (kind == ChangeKind.All || kind == ChangeKind.Selection)
            handles = true;
    }

    internal bool NeedsRepaint() { return repaint; }

    internal bool NeedsHandleRepaint() { return handles; }

    internal void Painted()
    {
        repaint = handles = false;
    }

    // ---- A change of the view's window being recorded, such as freezing panes: the freeze settings
    // before and after it.

    private FreezeSettings freeze;

    internal void Begin(WindowChangeKind kind, ChangeScope scope, ChangeOptions options)
    {
        freeze = new FreezeSettings();
    }

    internal FreezeSettings FreezeRecord() { return freeze; }

    internal sealed class FreezeSettings
    {
        private FreezeInfo before;
        private FreezeInfo after;
        private bool hasAfter;

        internal void SetBefore(FreezeInfo value) { before = value; }

        internal void SetAfter(FreezeInfo value) { after = value; hasAfter = true; }
    }
}

internal enum ChangeScope { Window }

internal enum ChangeOptions { None }

/// <summary>
/// What in a view a change touched.
/// </summary>
internal enum ChangeDetail { None, All, Zoom, Commands }
