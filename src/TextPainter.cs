/// <summary>
/// A text painter: a font, a text and the rectangle it is shown in. The canvas measures and draws
/// it.
/// </summary>
internal abstract class TextPainter
{
    private string fontName;
    private double fontSize;
    private TextFontStyle fontStyle;
    private SpreadsheetGear.Color color;
    private string text;
    private PixelRect bounds;

    internal string GetFontName() { return fontName; }

    internal double GetFontSize() { return fontSize; }

    internal TextFontStyle GetFontStyle() { return fontStyle; }

    internal SpreadsheetGear.Color GetColor() { return color; }

    internal string GetText() { return text; }

    internal PixelRect GetBounds() { return bounds; }

    /// <summary>
    /// Sets the font and the color of the text.
    /// </summary>
    internal void SetFont(string fontName, double fontSize, TextFontStyle fontStyle, SpreadsheetGear.Color color)
    {
        this.fontName = fontName;
        this.fontSize = fontSize;
        this.fontStyle = fontStyle;
        this.color = color;
    }

    internal void SetText(string text)
    {
        this.text = text;
    }

    /// <summary>
    /// Sets the rectangle the text is shown in.
    /// </summary>
    internal void SetBounds(int left, int top, int width, int height)
    {
        bounds = new PixelRect(left, top, width, height);
    }

    /// <summary>
    /// Lays the text out on the canvas in the format.
    /// </summary>
    internal abstract void Layout(Canvas canvas, TextStyle format);

    /// <summary>
    /// Fills the rectangle with the background and draws the text laid out last.
    /// </summary>
    internal abstract void Draw(Canvas canvas, TextStyle format, CanvasBrush background, PixelRect? clip);

    /// <summary>
    /// Shows the text on one line, centred in its rectangle.
    /// </summary>
    internal sealed class CenteredLine : TextPainter
    {
        private int x;
        private int y;

        internal override void Layout(Canvas canvas, TextStyle format)
        {
            PixelRect size = canvas.MeasureText(this);
            x = bounds.Left() + (bounds.Width() - size.Width()) / 2;
            y = bounds.Top() + (bounds.Height() - size.Height()) / 2;
        }

        internal override void Draw(Canvas canvas, TextStyle format, CanvasBrush background, PixelRect? clip)
        {
            canvas.FillRectangle(clip ?? bounds, background);
            canvas.DrawText(this, x, y);
        }
    }
}

/// <summary>
/// The format a text painter lays its text out in.
/// </summary>
internal sealed class TextStyle
{
}

/// <summary>
/// The style of a font: Regular.
/// </summary>
internal enum TextFontStyle { Regular }
