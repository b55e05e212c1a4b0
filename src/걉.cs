/// <summary>
/// A text painter: a font, a text and the rectangle it is shown in. The canvas measures and draws
/// it.
/// </summary>
internal abstract class 걉
{
    private string fontName;
    private double fontSize;
    private 愐 fontStyle;
    private SpreadsheetGear.Color color;
    private string text;
    private PixelRect bounds;

    internal string GetFontName() { return fontName; }

    internal double GetFontSize() { return fontSize; }

    internal 愐 GetFontStyle() { return fontStyle; }

    internal SpreadsheetGear.Color GetColor() { return color; }

    internal string GetText() { return text; }

    internal PixelRect GetBounds() { return bounds; }

    /// <summary>
    /// Sets the font and the color of the text.
    /// </summary>
    internal void 鯾(string fontName, double fontSize, 愐 fontStyle, SpreadsheetGear.Color color)
    {
        this.fontName = fontName;
        this.fontSize = fontSize;
        this.fontStyle = fontStyle;
        this.color = color;
    }

    internal void 鯾(string text)
    {
        this.text = text;
    }

    /// <summary>
    /// Sets the rectangle the text is shown in.
    /// </summary>
    internal void 鲁(int left, int top, int width, int height)
    {
        bounds = new PixelRect(left, top, width, height);
    }

    /// <summary>
    /// Lays the text out on the canvas in the format.
    /// </summary>
    internal abstract void 鲁(Canvas canvas, 깕 format);

    /// <summary>
    /// Fills the rectangle with the background and draws the text laid out last.
    /// </summary>
    internal abstract void 䍢(Canvas canvas, 깕 format, 巾 background, PixelRect? clip);

    /// <summary>
    /// Shows the text on one line, centred in its rectangle.
    /// </summary>
    internal sealed class 鸊 : 걉
    {
        private int x;
        private int y;

        internal override void 鲁(Canvas canvas, 깕 format)
        {
            PixelRect size = canvas.MeasureText(this);
            x = bounds.Left() + (bounds.Width() - size.Width()) / 2;
            y = bounds.Top() + (bounds.Height() - size.Height()) / 2;
        }

        internal override void 䍢(Canvas canvas, 깕 format, 巾 background, PixelRect? clip)
        {
            canvas.FillRectangle(clip ?? bounds, background);
            canvas.DrawText(this, x, y);
        }
    }
}

/// <summary>
/// The format a text painter lays its text out in.
/// </summary>
internal sealed class 깕
{
}

/// <summary>
/// The style of a font; 鯾 is the regular style.
/// </summary>
internal enum 愐 { 鯾 }
