/// <summary>
/// Maps the indexes of a view's rows or columns to the model's while a sheet change is committed:
/// from the change's start on, the model's indexes are shifted by the rows or columns it inserted
/// (or removed). Outside a commit both are the same.
/// </summary>
internal sealed class IndexMap
{
    private int start = int.MaxValue;
    private int shift;

    internal IndexMap(SheetCommandBase owner)
    {
    }

    internal void Build(SheetChange change, ChangeSet.Entry entry)
    {
        start = change.GetStart();
        shift = change.GetCount();
    }

    internal void Clear()
    {
        start = int.MaxValue;
        shift = 0;
    }

    internal int ToView(int index)
    {
        return index >= start + shift ? index - shift : index;
    }

    internal int ToModel(int index)
    {
        return index >= start ? index + shift : index;
    }
}

/// <summary>
/// Rows or columns inserted (a positive count) or removed (a negative one) at a start.
/// </summary>
internal sealed class SheetChange
{
    private readonly int start;
    private readonly int count;

    internal SheetChange(int start, int count)
    {
        this.start = start;
        this.count = count;
    }

    internal int GetStart() { return start; }

    internal int GetCount() { return count; }
}

/// <summary>
/// The changes of one commit.
/// </summary>
internal static class ChangeSet
{
    /// <summary>
    /// One change of a commit, as the view applies it.
    /// </summary>
    internal sealed class Entry
    {
    }
}
