/// <summary>
/// A rectangle in device pixels: left, top, width and height. The unset rectangle marks a layout
/// that must be worked out again. A pane's layout moves and trims its rectangles in place.
/// </summary>
internal struct PixelRect
{
    private int left;
    private int top;
    private int width;
    private int height;

    internal static readonly PixelRect Unset = new PixelRect(0, 0, -1, -1);

    internal PixelRect(int left, int top, int width, int height)
    {
        this.left = left;
        this.top = top;
        this.width = width;
        this.height = height;
    }

    internal static PixelRect FromLTRB(int left, int top, int right, int bottom)
    {
        return new PixelRect(left, top, right - left, bottom - top);
    }

    internal int Left() { return left; }

    internal int Top() { return top; }

    internal int Width() { return width; }

    internal int Height() { return height; }

    internal int Right() { return left + width; }

    internal int Bottom() { return top + height; }

    internal bool IsUnset() { return width < 0; }

    /// <summary>
    /// Moves the rectangle to a left and top, keeping its size.
    /// </summary>
    internal void MoveTo(int newLeft, int newTop)
    {
        left = newLeft;
        top = newTop;
    }

    internal void SetWidth(int newWidth) { width = newWidth; }

    internal void SetHeight(int newHeight) { height = newHeight; }

    // ---- What the frames and handles of a selection do with their rectangles.

    internal static readonly PixelRect Empty = new PixelRect(0, 0, 0, 0);

    internal static bool Differs(PixelRect a, PixelRect b)
    {
        return a.left != b.left || a.top != b.top || a.width != b.width || a.height != b.height;
    }

    internal bool IsEmpty() { return width <= 0 || height <= 0; }

    internal bool Contains(int x, int y) { return x >= left && x < Right() && y >= top && y < Bottom(); }

    internal void Offset(int dx, int dy)
    {
        left += dx;
        top += dy;
    }

    /// <summary>
    /// Grows the rectangle on every side, or shrinks it with negative amounts.
    /// </summary>
    internal void Inflate(int dx, int dy)
    {
        left -= dx;
        top -= dy;
        width += 2 * dx;
        height += 2 * dy;
    }

    /// <summary>
    /// Moves the left or the top edge, keeping the right or the bottom.
    /// </summary>
    internal void SetLeft(int newLeft)
    {
        width += left - newLeft;
        left = newLeft;
    }

    internal void SetTop(int newTop)
    {
        height += top - newTop;
        top = newTop;
    }

    /// <summary>
    /// Keeps only the part that lies inside another rectangle.
    /// </summary>
    internal void Intersect(PixelRect other)
    {
        int right = System.Math.Min(Right(), other.Right());
        int bottom = System.Math.Min(Bottom(), other.Bottom());
        left = System.Math.Max(left, other.left);
        top = System.Math.Max(top, other.top);
        width = System.Math.Max(right - left, 0);
        height = System.Math.Max(bottom - top, 0);
    }
}
