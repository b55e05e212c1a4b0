using System.Collections.Generic;
using System.Linq;
using SpreadsheetGear;

/// <summary>
/// One conditional-format icon that the AutoFilter menu offers to filter by. The Collection gathers the distinct
/// icons of a column.
/// </summary>
internal sealed class IconEntry
{
    private readonly Collection owner;
    private IconCriteria criteria;

    internal IconEntry(Collection owner)
    {
        this.owner = owner;
    }

    internal void Set(IconCriteria value)
    {
        criteria = value;
    }

    internal SpreadsheetGear.Icon Icon()
    {
        return criteria.Icon;
    }

    internal bool Matches(IconEntry other)
    {
        return Icon() == other.Icon();
    }

    /// <summary>
    /// The distinct icons of a column's cells, listed in the order the icon sets hold them.
    /// </summary>
    internal sealed class Collection : FilterEntries<IconEntry>
    {
        internal void Add(RangeAdapter sheet, IRange cell)
        {
            SpreadsheetGear.Icon icon = sheet.GetCellIcon(cell.Row, cell.Column);
            IconEntry entry = icon == SpreadsheetGear.Icon.NoIcon ? null : new IconEntry(this);
            entry?.Set(sheet.Workbook.IconSets.Find(icon));
            Include(entry);
        }

        protected override bool Matches(IconEntry entry, IconEntry other)
        {
            return entry.Matches(other);
        }

        protected override IEnumerable<IconEntry> Order(IEnumerable<IconEntry> entries)
        {
            return entries.OrderBy(e => e.criteria.IconSet).ThenBy(e => e.criteria.Index);
        }
    }
}
