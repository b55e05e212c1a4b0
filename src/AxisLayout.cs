using System.Collections.Generic;

/// <summary>
/// The items a manipulation of a view may end on.
/// </summary>
internal sealed class AxisLayout
{
    private readonly List<AxisItem> items = new List<AxisItem>();

    internal AxisLayout(AxisItem primary)
    {
        items.Add(primary);
    }

    internal List<AxisItem> GetItems() { return items; }
}
