/// <summary>
/// The items a manipulation of a view may end on.
/// </summary>
internal sealed class AxisLayout
{
    private readonly 魑.UIList<AxisItem> items = new 魑.UIList<AxisItem>();

    internal AxisLayout(AxisItem primary)
    {
        items.Add(primary);
    }

    internal 魑.UIList<AxisItem> GetItems() { return items; }
}
