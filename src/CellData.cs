/// <summary>
/// A cell as a view shows it: the layout of the pane that shows it and the characters it is indented.
/// </summary>
internal sealed class CellData
{
    private readonly BorderStyle layout;
    private readonly int indent;

    internal CellData(BorderStyle layout, int indent)
    {
        this.layout = layout;
        this.indent = indent;
    }

    internal BorderStyle GetBorderStyle() { return layout; }

    internal int GetIndent() { return indent; }
}

/// <summary>
/// What of a cell a view is asked for.
/// </summary>
internal enum CellDataKind { Text }

/// <summary>
/// The cell under a point of a pane.
/// </summary>
internal readonly struct CellHit
{
    internal CellHit(int row, int column)
    {
        Row = row;
        Column = column;
    }

    internal int Row { get; }
    internal int Column { get; }
}
