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
}
