using SpreadsheetGear.Shapes;

/// <summary>
/// The selection of a layer of shapes when it was asked for: whether shapes are selected, and the
/// style the layer shows its selection with.
/// </summary>
internal sealed class TargetInfo
{
    private readonly bool hasSelection;
    private readonly SelectionStyle style;

    internal TargetInfo(bool hasSelection, SelectionStyle style)
    {
        this.hasSelection = hasSelection;
        this.style = style;
    }

    internal bool HasSelection() { return hasSelection; }

    internal SelectionStyle GetSelectionStyle() { return style; }
}
