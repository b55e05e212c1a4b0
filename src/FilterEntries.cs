using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The distinct colours or icons of a column's cells that the AutoFilter menu offers, listed once the scan is
/// complete; cells without one only set HasDefault, for the menu's "No Color", "Automatic" or "No Icon" entry.
/// </summary>
internal abstract class FilterEntries<T> where T : class
{
    private readonly List<T> found = new List<T>();
    private List<T> entries = new List<T>();
    private bool hasDefault;

    protected abstract bool Matches(T entry, T other);

    protected abstract IEnumerable<T> Order(IEnumerable<T> entries);

    /// <summary>
    /// Keeps an entry unless an equal one was found before; null stands for a cell without one.
    /// </summary>
    protected void Include(T entry)
    {
        if (entry == null)
            hasDefault = true;
        else if (!found.Any(e => Matches(e, entry)))
            found.Add(entry);
    }

    /// <summary>
    /// The entries found so far, the default one included.
    /// </summary>
    internal int DistinctCount()
    {
        return found.Count + (hasDefault ? 1 : 0);
    }

    internal void Complete()
    {
        entries = Order(found).ToList();
    }

    internal int Count()
    {
        return entries.Count;
    }

    internal T At(int index)
    {
        return entries[index];
    }

    internal bool HasDefault()
    {
        return hasDefault;
    }

    /// <summary>
    /// The filters are offered when some cell has a colour (or icon) of its own.
    /// </summary>
    internal bool ShouldShow()
    {
        return entries.Count > 0;
    }

    internal void Clear()
    {
        found.Clear();
        entries.Clear();
        hasDefault = false;
    }
}
