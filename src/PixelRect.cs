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
    internal void 鯾(int newLeft, int newTop)
    {
        left = newLeft;
        top = newTop;
    }

    internal void 鶇(int newWidth) { width = newWidth; }

    internal void 鴄(int newHeight) { height = newHeight; }
}
