using SpreadsheetGear.Charts;

/// <summary>
/// The host's drawing surface (also named 满): the host implements it and paints what the views ask
/// for. It is disposed when a surface made for measuring is no longer needed.
/// </summary>
internal abstract class Canvas : System.IDisposable
{
    internal abstract DeviceContext GetDeviceContext();

    /// <summary>
    /// What erases the surface before a paint.
    /// </summary>
    internal abstract void SetBackground(IRenderable background);

    internal abstract CanvasState SaveState(StateParts parts);

    internal abstract void RestoreState(CanvasState state);

    internal abstract void Translate(double x, double y);

    /// <summary>
    /// The brush of a system color.
    /// </summary>
    internal abstract 巾 __n566740bf94e7154d70afd76c(昮 color);

    /// <summary>
    /// Readies the surface for painting text.
    /// </summary>
    internal abstract void 艓();

    internal abstract void FillRectangle(PixelRect bounds, 巾 brush);

    /// <summary>
    /// The size of the text in the painter's font.
    /// </summary>
    internal abstract PixelRect MeasureText(걉 painter);

    internal abstract void DrawText(걉 painter, int x, int y);

    internal abstract void DrawChart(IChart chart, PixelRect bounds);

    public virtual void Dispose()
    {
    }
}

/// <summary>
/// A state of the canvas saved to be restored.
/// </summary>
internal abstract class CanvasState
{
}

internal enum StateParts { All }

/// <summary>
/// A brush of the host's.
/// </summary>
internal abstract class 巾
{
}

/// <summary>
/// The index of a system color.
/// </summary>
internal enum 昮
{
}
