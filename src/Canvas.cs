using SpreadsheetGear.Charts;

/// <summary>
/// The host's drawing surface: the host implements it and paints what the views ask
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
    internal abstract CanvasBrush GetSystemBrush(SystemColor color);

    /// <summary>
    /// Readies the surface for painting text.
    /// </summary>
    internal abstract void Prepare();

    internal abstract void FillRectangle(PixelRect bounds, CanvasBrush brush);

    /// <summary>
    /// The size of the text in the painter's font.
    /// </summary>
    internal abstract PixelRect MeasureText(TextPainter painter);

    internal abstract void DrawText(TextPainter painter, int x, int y);

    internal abstract void DrawChart(IChart chart, PixelRect bounds);

    public virtual void Dispose()
    {
    }

    // ---- What the grid's elements paint: clips, frames, lines, images and paths.

    /// <summary>
    /// The state the canvas paints in now, and the scale of its drawing in percent.
    /// </summary>
    internal abstract CanvasState State();

    internal abstract int Scale();

    internal abstract void SetScale(int percent);

    internal abstract bool IsVisible(PixelRect bounds);

    /// <summary>
    /// Drawing is clipped to a rectangle until the clip is popped again.
    /// </summary>
    internal abstract void PushClip(PixelRect bounds);

    internal abstract void PopClip();

    internal abstract CanvasPen GetPen(PenKind kind);

    /// <summary>
    /// The pen of a colour, and the brush of an accent colour.
    /// </summary>
    internal abstract CanvasPen GetColorPen(SpreadsheetGear.Color color);

    internal abstract CanvasBrush GetAccentBrush(AccentColor color);

    internal abstract DrawingImage GetImage(ImageKind kind);

    internal abstract void DrawRectangle(CanvasPen pen, PixelRect bounds);

    internal void DrawRectangle(CanvasPen pen, int left, int top, int width, int height)
    {
        DrawRectangle(pen, new PixelRect(left, top, width, height));
    }

    internal abstract void DrawLine(CanvasPen pen, int x1, int y1, int x2, int y2);

    internal abstract void DrawImage(DrawingImage image, CanvasPen pen, PixelRect bounds);

    /// <summary>
    /// Frames a range in a brush, or in two brushes that alternate along the frame.
    /// </summary>
    internal abstract void DrawFrame(PixelRect bounds, CanvasBrush brush);

    internal abstract void DrawFrame(PixelRect bounds, CanvasBrush brush, CanvasBrush alternate);

    /// <summary>
    /// A new path, and the fill of one.
    /// </summary>
    internal CanvasPath CreatePath()
    {
        return new CanvasPath();
    }

    internal abstract void FillPath(CanvasBrush brush, CanvasPath path);
}

/// <summary>
/// A state of the canvas saved to be restored.
/// </summary>
internal abstract class CanvasState
{
    private int zoom = 100;

    /// <summary>
    /// The zoom in percent the state paints at.
    /// </summary>
    internal int Zoom() { return zoom; }

    internal void SetZoom(int value) { zoom = value; }
}

internal enum StateParts { All }

/// <summary>
/// A brush of the host's.
/// </summary>
internal abstract class CanvasBrush
{
}

/// <summary>
/// The index of a system color.
/// </summary>
internal enum SystemColor
{
    Window = 5,
    ButtonFace = 15,
}

/// <summary>
/// The index of an accent color.
/// </summary>
internal enum AccentColor
{
}

/// <summary>
/// A pen, and an image, of the host's.
/// </summary>
internal abstract class CanvasPen
{
}

internal abstract class DrawingImage
{
}

internal enum PenKind { Grid, TouchHandle, TouchHandleBorder }

internal enum ImageKind { TouchHandle }
