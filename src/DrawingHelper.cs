using SpreadsheetGear;
using SpreadsheetGear.Shapes;

/// <summary>
/// Shapes' formats as the text editor shows them: the colours of a fill, a line and a font, and the
/// lines of a text frame.
/// </summary>
internal static class DrawingHelper
{
    /// <summary>
    /// The fill's colour, transparent when the shape has no fill; its transparency lowers the alpha.
    /// </summary>
    internal static Color ToColor(IFillFormat fill)
    {
        return fill.Visible ? WithAlpha(fill.ForeColor.Argb, fill.Transparency) : Colors.Empty;
    }

    internal static Color ToColor(ILineFormat line)
    {
        return line.Visible ? WithAlpha(line.ForeColor.Argb, line.Transparency) : Colors.Empty;
    }

    internal static Color FontColor(IFont font)
    {
        return WpfUtil.ToColor(font);
    }

    internal static void GetLayout(ITextFrame frame, out TextLayout layout, out TextLayout.Line[] lines)
    {
        layout = new TextLayout(frame.Characters.Text);
        lines = layout.Lines();
    }

    private static Color WithAlpha(int argb, double transparency)
    {
        int alpha = (int)System.Math.Round(255 * (1 - transparency));
        return Color.FromArgb((alpha << 24) | (argb & 0xFFFFFF));
    }
}
