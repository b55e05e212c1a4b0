using SpreadsheetGear;

/// <summary>
/// A window's panes as the freeze-panes change records them: its top row and left column, the rows
/// and columns split off, and the settings this copy is compared with.
/// </summary>
internal struct FreezeInfo
{
    private int topRow;
    private int leftColumn;
    private int splitRow;
    private int splitColumn;
    private int[] original;

    internal static FreezeInfo Of(IWorksheetWindowInfo info)
    {
        FreezeInfo result = new FreezeInfo { topRow = info.ScrollRow, leftColumn = info.ScrollColumn, splitRow = info.SplitRows, splitColumn = info.SplitColumns };
        result.original = result.Values();
        return result;
    }

    /// <summary>
    /// A copy compared with the other settings.
    /// </summary>
    internal FreezeInfo From(FreezeInfo other)
    {
        FreezeInfo result = this;
        result.original = other.Values();
        return result;
    }

    private int[] Values() { return new[] { topRow, leftColumn, splitRow, splitColumn }; }

    internal int TopRow() { return topRow; }

    internal int LeftColumn() { return leftColumn; }

    internal int SplitRow() { return splitRow; }

    internal int SplitColumn() { return splitColumn; }

    internal void SetTopRow(int value) { topRow = value; }

    internal void SetLeftColumn(int value) { leftColumn = value; }

    internal void SetSplitRow(int value) { splitRow = value; }

    internal void SetSplitColumn(int value) { splitColumn = value; }

    /// <summary>
    /// Whether the settings differ from those compared with.
    /// </summary>
    internal bool IsModified()
    {
        return original != null && !System.Linq.Enumerable.SequenceEqual(original, Values());
    }
}
