/// <summary>
/// The shapes layer of a window: how far it is scrolled, in pixels.
/// </summary>
internal sealed class ShapeCollection
{
    private int offsetX;
    private int offsetY;

    internal int GetOffsetX() { return offsetX; }

    internal int GetOffsetY() { return offsetY; }

    internal void SetOffset(int x, int y)
    {
        offsetX = x;
        offsetY = y;
    }
}
