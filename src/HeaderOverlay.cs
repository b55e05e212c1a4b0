/// <summary>
/// What the pointer draws over a worksheet view's panes: the guide marks of a header resize, across
/// the pane it happens in.
/// </summary>
internal sealed class HeaderOverlay
{
    private HeaderMark first = HeaderMark.None;
    private HeaderMark second = HeaderMark.None;
    private CellRangeInfo target;

    internal HeaderMark First() { return first; }

    internal HeaderMark Second() { return second; }

    /// <summary>
    /// Sets the marks; when they changed, the view's selection layer they are drawn with is to be
    /// painted again.
    /// </summary>
    internal bool Update(HeaderMark first, HeaderMark second, CellRangeInfo target, InvalidationState options)
    {
        this.target = target;
        if (!HeaderMark.Differs(this.first, first) && !HeaderMark.Differs(this.second, second))
            return false;
        this.first = first;
        this.second = second;
        options.Invalidate(RepaintFlags.Selection);
        return true;
    }

    internal void Draw(Canvas canvas)
    {
        foreach (HeaderMark mark in new[] { first, second })
        {
            if (!mark.IsShown())
                continue;
            CanvasPen pen = canvas.GetColorPen(SpreadsheetGear.SystemColors.WindowText);
            if (mark.IsVertical())
                canvas.DrawLine(pen, mark.Position(), target.Top(), mark.Position(), target.Bottom());
            else
                canvas.DrawLine(pen, target.Left(), mark.Position(), target.Right(), mark.Position());
        }
    }
}
