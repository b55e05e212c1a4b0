/// <summary>
/// Borders of cells.
/// </summary>
internal static class BorderStyle
{
    internal enum Side { Left, Top, Right, Bottom }
}
