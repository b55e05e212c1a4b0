using System.Collections.Generic;
using SpreadsheetGear;

/// <summary>
/// The cells a view selects, as its panes paint them: the areas, the active cell, and whether the
/// active selection was shown at the last paint.
/// </summary>
internal sealed class CellSelection
{
    private readonly List<CellRange> areas = new List<CellRange>();
    private CellRange activeCell;
    private bool activeShown;

    /// <summary>
    /// Takes the areas of a range (none for null) and the active cell.
    /// </summary>
    internal void Set(IRange range, IRange active)
    {
        areas.Clear();
        for (int i = 0; range != null && i < range.Areas.Count; i++)
            areas.Add(NameValidator.GetCellBlock(range.Areas[i]));
        activeCell = active == null ? null : NameValidator.GetCellBlock(active);
    }

    internal List<CellRange> Areas() { return areas; }

    internal CellRange ActiveCell() { return activeCell; }

    internal void SetActiveShown(bool value) { activeShown = value; }
}
