using System.Threading.Tasks;

/// <summary>
/// The fill handle of one pane: the small square at the bottom right corner of the selection, the
/// source a drag of it fills from (the selection) and the target it reaches so far.
/// </summary>
internal sealed class FillRangeTracker
{
    private readonly Pane pane;
    private RangeArea target;
    private bool hasTarget;

    internal FillRangeTracker(Pane pane)
    {
        this.pane = pane;
    }

    /// <summary>
    /// The selection's first area.
    /// </summary>
    internal RangeArea Source() { return new RangeArea(pane.GetSelection()); }

    /// <summary>
    /// The target a drag reached, the source while none.
    /// </summary>
    internal RangeArea Target() { return hasTarget ? target : Source(); }

    /// <summary>
    /// Whether the target changed.
    /// </summary>
    internal bool SetTarget(RangeArea value)
    {
        if (hasTarget && target.SameAs(value))
            return false;
        target = value;
        hasTarget = true;
        return true;
    }

    internal void Reset() { hasTarget = false; }

    internal PixelRect SourceBounds() { return pane.GetLayout().GetCellRect(Source()); }

    internal bool IsTargetVisible() { return !pane.GetLayout().GetCellRect(Target()).IsEmpty(); }

    /// <summary>
    /// Whether the point is on the handle: three pixels (45 twips) round the corner of a selection
    /// of one area that the pane shows.
    /// </summary>
    internal Task<bool> HitTestAsync(int x, int y)
    {
        CellSelection selection = pane.GetList().GetView().GetSelection();
        if (selection.Areas().Count != 1)
            return Task.FromResult(false);
        PixelRect bounds = SourceBounds();
        int size = pane.GetTextMetrics().ScaleX(45);
        PixelRect handle = PixelRect.FromLTRB(bounds.Right() - size, bounds.Bottom() - size, bounds.Right() + size + 1, bounds.Bottom() + size + 1);
        return Task.FromResult(!bounds.IsEmpty() && handle.Contains(x, y));
    }
}

/// <summary>
/// A block of cells as a value, which its sides are moved on (also a CellRange, which a copy of it
/// becomes).
/// </summary>
internal struct RangeArea
{
    private int top;
    private int left;
    private int bottom;
    private int right;

    internal RangeArea(CellRange block)
    {
        top = block.GetRow1();
        left = block.GetColumn1();
        bottom = block.GetRow2();
        right = block.GetColumn2();
    }

    internal int TopRow() { return top; }

    internal int LeftColumn() { return left; }

    internal int BottomRow() { return bottom; }

    internal int RightColumn() { return right; }

    internal void SetTopRow(int value) { top = value; }

    internal void SetLeftColumn(int value) { left = value; }

    internal void SetBottomRow(int value) { bottom = value; }

    internal void SetRightColumn(int value) { right = value; }

    internal bool SameAs(RangeArea other) { return top == other.top && left == other.left && bottom == other.bottom && right == other.right; }

    internal bool Contains(int row, int column) { return row >= top && row <= bottom && column >= left && column <= right; }

    public static implicit operator CellRange(RangeArea area) { return new CellRange(area.top, area.left, area.bottom, area.right); }
}
