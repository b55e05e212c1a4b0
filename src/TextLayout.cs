/// <summary>
/// The lines a text is laid out in: a line for each line break.
/// </summary>
internal sealed class TextLayout
{
    private readonly Line[] lines;

    internal TextLayout(string text)
    {
        lines = Split(text);
    }

    internal Line[] Lines() { return lines; }

    internal static Line[] Split(string text)
    {
        string[] parts = (text ?? "").Split('\n');
        Line[] result = new Line[parts.Length];
        int start = 0;
        for (int i = 0; i < parts.Length; i++)
        {
            result[i] = new Line(start, parts[i]);
            start += parts[i].Length + 1;
        }
        return result;
    }

    /// <summary>
    /// One line: where it starts in the text, and its text.
    /// </summary>
    internal sealed class Line
    {
        internal Line(int start, string text)
        {
            Start = start;
            Text = text;
        }

        internal int Start { get; }
        internal string Text { get; }
    }
}
