using System;
using SpreadsheetGear;

/// <summary>
/// Checks that refuse a range a command cannot work on.
/// </summary>
internal static class RangeValidator
{
    internal static void CheckSingleAreaOnly(IRange range)
    {
        if (range.AreaCount > 1)
            throw new InvalidOperationException("That command cannot be used on multiple selections.");
    }

    /// <summary>
    /// A chart takes one series for each row or column along the range's shorter side, and holds
    /// at most 255 series.
    /// </summary>
    internal static void ValidateDataSource(IRange range)
    {
        if (range == null)
            throw new ArgumentNullException(nameof(range));
        if (Math.Min(range.RowCount, range.ColumnCount) > 255)
            throw new InvalidOperationException("A chart can have at most 255 data series.");
    }
}
