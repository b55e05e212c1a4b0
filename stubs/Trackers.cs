// Stand-in for the workbook engine, which can't be had: what the pointer's trackers ask of a range besides (the number
// of its cells).
using System.Linq;

namespace SpreadsheetGear
{
    public partial interface IRange
    {
        long CellCount { get; }
    }
}

public partial class RangeAdapter
{
    public sealed partial class AreaCursor
    {
        public long CellCount => Areas.Sum(a => (long)a.RowCount * a.ColumnCount);
    }
}
