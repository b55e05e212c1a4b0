/// <summary>
/// A rectangle in device pixels: left, top, width and height. The unset rectangle marks a layout
/// that must be worked out again.
/// </summary>
internal readonly struct PixelRect
{
    private readonly int left;
    private readonly int top;
    private readonly int width;
    private readonly int height;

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
}
