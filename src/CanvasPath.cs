using System.Collections.Generic;

/// <summary>
/// A path of rectangles that a canvas fills at once (the blocks of a selection).
/// </summary>
internal sealed class CanvasPath
{
    private readonly List<PixelRect> rectangles = new List<PixelRect>();

    internal IList<PixelRect> Rectangles() { return rectangles; }

    /// <summary>
    /// The path starts again empty.
    /// </summary>
    internal void Reset() { rectangles.Clear(); }

    internal void AddRectangle(PixelRect rectangle) { rectangles.Add(rectangle); }

    /// <summary>
    /// The path is released.
    /// </summary>
    internal void Release() { rectangles.Clear(); }
}
