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
}

/// <summary>
/// What in a view a change touched.
/// </summary>
internal enum ChangeDetail { None, All, Zoom, Commands }
