using System;
using System.Collections.Generic;
using SpreadsheetGear;

/// <summary>
/// Measures the text of an edit as the window's host draws it: each line on the host's canvas in
/// the font of the first run, wrapped at spaces to the width it wraps at.
/// </summary>
internal sealed class DValue
{
    private readonly CellFormat window;

    internal DValue(CellFormat window)
    {
        this.window = window;
    }

    internal void Measure(IMeasurable text)
    {
        RichRun font = text.Content.RichRunCount > 0 ? text.Content.GetRichRun(0) : null;
        using (Canvas canvas = window.GetSheetCommand().CreateAction())
        {
            TextPainter painter = new TextPainter.CenteredLine();
            painter.SetFont(font?.Name ?? "Calibri", font != null && font.Size > 0 ? font.Size : 11, TextFontStyle.Regular, SystemColors.WindowText);
            int widest = 0, lineHeight = 0, lines = 0;
            foreach (string paragraph in text.Content.Text.Split('\n'))
            {
                foreach (string line in Wrap(canvas, painter, paragraph, text.Wrapped ? text.WrapWidth : float.MaxValue))
                {
                    PixelRect size = Size(canvas, painter, line);
                    widest = Math.Max(widest, size.Width());
                    lineHeight = Math.Max(lineHeight, size.Height());
                    lines++;
                }
            }
            text.SetSize(text.Wrapped ? text.WrapWidth : widest, lines * lineHeight, widest);
        }
    }

    private static PixelRect Size(Canvas canvas, TextPainter painter, string line)
    {
        painter.SetText(line);
        return canvas.MeasureText(painter);
    }

    /// <summary>
    /// The lines of a paragraph: as many words as fit the width on each, at least one.
    /// </summary>
    private static IEnumerable<string> Wrap(Canvas canvas, TextPainter painter, string paragraph, float width)
    {
        string line = null;
        foreach (string word in paragraph.Split(' '))
        {
            string longer = line == null ? word : line + " " + word;
            if (line != null && Size(canvas, painter, longer).Width() > width)
            {
                yield return line;
                line = word;
            }
            else
                line = longer;
        }
        yield return line;
    }
}
