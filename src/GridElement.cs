using System.Collections.Generic;

/// <summary>
/// An element drawn over a window's grid: the editing panel of a window, the
/// selection of a pane. It paints between a BeginPaint and an EndPaint that save and restore the
/// canvas's state.
/// </summary>
internal abstract class GridElement
{
    /// <summary>
    /// What an element offers the grid.
    /// </summary>
    internal enum GridFeatures { None, Selection }

    private readonly CellFormat owner;
    private readonly Stack<CanvasState> saved = new Stack<CanvasState>();
    private PixelRect bounds;

    protected GridElement()
    {
    }

    protected GridElement(CellFormat owner)
    {
        this.owner = owner;
    }

    /// <summary>
    /// The window the element belongs to; none for the selection of a pane.
    /// </summary>
    internal CellFormat Owner() { return owner; }

    internal abstract void Paint(Canvas canvas);

    internal virtual PixelRect GetSelectionRect() { return bounds; }

    internal virtual void SetSelectionRect(PixelRect value) { bounds = value; }

    internal virtual GridFeatures GetFeatures() { return GridFeatures.None; }

    internal virtual void OnSelectionChanged(SelectionChange change)
    {
        RaiseSelectionChanged(GetSelectionRect(), change);
    }

    protected virtual InvalidationState GetEditOptions()
    {
        return owner?.GetSheetCommand().GetOptions();
    }

    protected virtual void RaiseSelectionChanged(PixelRect rect, SelectionChange change)
    {
        owner?.GetSheetCommand().RaiseChanged(change);
    }

    internal void BeginPaint(Canvas canvas, bool save)
    {
        if (save)
            saved.Push(canvas.SaveState(StateParts.All));
    }

    internal void EndPaint(Canvas canvas, bool save)
    {
        if (save)
            canvas.RestoreState(saved.Pop());
    }

    /// <summary>
    /// The element is painted again with the window.
    /// </summary>
    internal void Invalidate()
    {
        owner?.Redraw();
    }
}
