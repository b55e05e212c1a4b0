/*
 * Records where a shape was when a drag began: its bounds in points, read from the shape when the
 * record is built, the pixel bounds the caller passes in, and its horizontal and vertical flips.
 * GetExtents folds a list of these records into the least and greatest value of each pixel edge.
 */
using System.Collections.Generic;

/// <summary>
/// Where a shape was when a drag of it began: its place in points, the same place in pixels of its
/// layer, and its flips.
/// </summary>
internal sealed class ShapeBounds
{
    private readonly ShapeImpl shape;
    private readonly int leftPixel;
    private readonly int topPixel;
    private readonly int rightPixel;
    private readonly int bottomPixel;
    private readonly double left;
    private readonly double top;
    private readonly double right;
    private readonly double bottom;
    private readonly bool flippedHorizontal;
    private readonly bool flippedVertical;

    internal ShapeBounds(ShapeImpl shape, int leftPixel, int topPixel, int rightPixel, int bottomPixel)
    {
        this.shape = shape;
        this.leftPixel = leftPixel;
        this.topPixel = topPixel;
        this.rightPixel = rightPixel;
        this.bottomPixel = bottomPixel;
        // The point bounds are read once, here, so later moves of the shape leave this record
        // unchanged; right and bottom are derived, so left 10 and width 40 give right 50.
        left = shape.GetLeft();
        top = shape.GetTop();
        right = left + shape.GetWidth();
        bottom = top + shape.GetHeight();
        flippedHorizontal = shape.HorizontalFlip;
        flippedVertical = shape.VerticalFlip;
    }

    internal ShapeImpl GetShape() { return shape; }

    internal double GetLeft() { return left; }

    internal double GetTop() { return top; }

    internal double GetRight() { return right; }

    internal double GetBottom() { return bottom; }

    internal int GetLeftPixel() { return leftPixel; }

    internal int GetTopPixel() { return topPixel; }

    internal int GetRightPixel() { return rightPixel; }

    internal int GetBottomPixel() { return bottomPixel; }

    internal bool IsFlippedHorizontal() { return flippedHorizontal; }

    internal bool IsFlippedVertical() { return flippedVertical; }

    /// <summary>
    /// The least and greatest left, top, right and bottom pixel of the shapes taken together.
    /// </summary>
    internal static void GetExtents(List<ShapeBounds> bounds, out int minLeft, out int maxLeft, out int minTop, out int maxTop, out int minRight, out int maxRight, out int minBottom, out int maxBottom)
    {
        // Each minimum starts at int.MaxValue and each maximum at int.MinValue, so the first shape
        // sets them all; with an empty list they keep these values, and minLeft is then greater
        // than maxLeft.
        minLeft = minTop = minRight = minBottom = int.MaxValue;
        maxLeft = maxTop = maxRight = maxBottom = int.MinValue;
        foreach (ShapeBounds item in bounds)
        {
            // Each edge is tracked on its own: pixel lefts 5 and 12 with rights 30 and 20 give
            // minLeft 5, maxLeft 12, minRight 20 and maxRight 30.
            minLeft = System.Math.Min(minLeft, item.leftPixel);
            maxLeft = System.Math.Max(maxLeft, item.leftPixel);
            minTop = System.Math.Min(minTop, item.topPixel);
            maxTop = System.Math.Max(maxTop, item.topPixel);
            minRight = System.Math.Min(minRight, item.rightPixel);
            maxRight = System.Math.Max(maxRight, item.rightPixel);
            minBottom = System.Math.Min(minBottom, item.bottomPixel);
            maxBottom = System.Math.Max(maxBottom, item.bottomPixel);
        }
    }
}
