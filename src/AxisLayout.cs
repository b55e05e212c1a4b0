/// <summary>
/// The items a manipulation of a view may end on.
/// </summary>
internal sealed class AxisLayout
{
    private readonly Pane.UIList<AxisItem> items = new Pane.UIList<AxisItem>();

    internal AxisLayout(AxisItem primary)
    {
        items.Add(primary);
    }

    internal Pane.UIList<AxisItem> GetItems() { return items; }
}
