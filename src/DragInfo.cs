/// <summary>
/// What a drag of shapes does: moves them (Move), or resizes them by the edges of one of their
/// handles.
/// </summary>
internal sealed class DragInfo
{
    /// <summary>
    /// A move: every edge goes with the pointer.
    /// </summary>
    internal static readonly DragInfo Move = new DragInfo(true, true, true, true);

    internal static readonly DragInfo TopLeft = new DragInfo(true, true, false, false);

    internal static readonly DragInfo TopRight = new DragInfo(false, true, true, false);

    internal static readonly DragInfo BottomLeft = new DragInfo(true, false, false, true);

    internal static readonly DragInfo BottomRight = new DragInfo(false, false, true, true);

    private readonly bool left;
    private readonly bool top;
    private readonly bool right;
    private readonly bool bottom;

    private DragInfo(bool left, bool top, bool right, bool bottom)
    {
        this.left = left;
        this.top = top;
        this.right = right;
        this.bottom = bottom;
    }

    internal bool IsMoveOnly() { return this == Move; }

    /// <summary>
    /// The moves of the left, top, right and bottom edges for a move of the pointer by dx and dy.
    /// </summary>
    internal void GetDeltas(int dx, int dy, out int leftDelta, out int topDelta, out int rightDelta, out int bottomDelta)
    {
        leftDelta = left ? dx : 0;
        topDelta = top ? dy : 0;
        rightDelta = right ? dx : 0;
        bottomDelta = bottom ? dy : 0;
    }
}
