using System.Collections.Generic;

/// <summary>
/// A path of rectangles that a canvas fills at once (the blocks of a selection).
/// </summary>
internal sealed class 湞
{
    private readonly List<PixelRect> rectangles = new List<PixelRect>();

    internal IList<PixelRect> Rectangles() { return rectangles; }

    /// <summary>
    /// The path starts again empty.
    /// </summary>
    internal void __n2336dd55f2249b13e196476f() { rectangles.Clear(); }

    internal void __n67a84fddc709bbe64ee234d4(PixelRect rectangle) { rectangles.Add(rectangle); }

    /// <summary>
    /// The path is released.
    /// </summary>
    internal void __neb055dd7433c444cf0d63e3f() { rectangles.Clear(); }
}
