using System.Collections.Generic;
using System.Linq;
using SpreadsheetGear;

/// <summary>
/// One colour that the AutoFilter menu offers to filter by: a cell's fill colour or its font colour, with the cell
/// where it was first seen. The Collection gathers the distinct colours of a column.
/// </summary>
internal sealed class ColorEntry
{
    private readonly Collection owner;
    private ColorValue value;
    private bool automatic;
    private int row;
    private int column;

    internal ColorEntry(Collection owner)
    {
        this.owner = owner;
    }

    /// <summary>
    /// A font colour; automatic stands for the font's default colour. The sheet, row and column tell where the
    /// colour was first seen (-1 when it comes from a filter rather than a cell); conditional tells that a
    /// conditional format gave it, which the engine's scan does not report.
    /// </summary>
    internal void Set(RangeAdapter sheet, Color color, bool automatic, int row, int column, bool conditional)
    {
        value = new ColorValue(color.ToArgb());
        this.automatic = automatic;
        this.row = row;
        this.column = column;
    }

    /// <summary>
    /// A cell fill, with the same place as the font colour's.
    /// </summary>
    internal void Set(RangeAdapter sheet, CellFill fill, int row, int column, bool conditional)
    {
        Set(sheet, fill.Color, false, row, column, conditional);
    }

    internal ColorValue Value()
    {
        return value;
    }

    internal bool Matches(ColorEntry other)
    {
        return automatic == other.automatic && Equals(value, other.value);
    }

    /// <summary>
    /// The distinct colours of a column's cells, listed by the first cell that showed each.
    /// </summary>
    internal sealed class Collection : FilterEntries<ColorEntry>
    {
        internal void AddCellColor(RangeAdapter sheet, IRange cell)
        {
            CellFill fill = sheet.GetCellFill(cell.Row, cell.Column);
            ColorEntry entry = fill == null ? null : new ColorEntry(this);
            entry?.Set(sheet, fill, cell.Row, cell.Column, false);
            Include(entry);
        }

        internal void AddFontColor(RangeAdapter sheet, IRange cell)
        {
            ColorEntry entry = sheet.IsAutomaticFont(cell.Row, cell.Column, out Color color) ? null : new ColorEntry(this);
            entry?.Set(sheet, color, false, cell.Row, cell.Column, false);
            Include(entry);
        }

        protected override bool Matches(ColorEntry entry, ColorEntry other)
        {
            return entry.Matches(other);
        }

        protected override IEnumerable<ColorEntry> Order(IEnumerable<ColorEntry> entries)
        {
            return entries.OrderBy(e => e.row).ThenBy(e => e.column);
        }
    }
}
