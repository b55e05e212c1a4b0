// Stand-in for the workbook engine, which can't be had: the engine's view of a sheet's stored cells, used when a
// typed entry is checked and rolled back.
using System.Linq;
using SpreadsheetGear;

// The cells a sheet stores.
public sealed class CellStore
{
    readonly RangeAdapter sheet;

    internal CellStore(RangeAdapter sheet) { this.sheet = sheet; }

    // What a stored cell holds (no caller reads more than whether it holds anything).
    public struct CellInfo { }

    // The store that holds the cell when the cell is on this sheet, else null; found tells whether the cell holds anything.
    public CellStore Find(RangeAdapter.AreaCursor cell, out bool found)
    {
        found = false;
        if (cell.GetAdapter() != sheet || !sheet.IsAlive) return null;
        found = !sheet.XlCell(cell.Row, cell.Column).IsEmpty();
        return this;
    }
}

public partial class RangeAdapter
{
    public CellStore GetCells() => new CellStore(this);

    public bool IsDisposed => !IsAlive;

    // False for a cell that holds nothing.
    public bool GetCellInfo(int row, int column, ref CellStore.CellInfo info) => !XlCell(row, column).IsEmpty();

    public sealed partial class AreaCursor
    {
        public RangeAdapter GetSheet() => sheet;
        public RangeAdapter GetWorksheet() => sheet;

        // True when one of the areas holds the whole block.
        public bool Contains(CellRange block) =>
            Areas.Any(a => a.Contains(block.GetRow1(), block.GetColumn1()) && a.Contains(block.GetRow2(), block.GetColumn2()));

        public sealed partial class RangeState
        {
            // The first area the state was saved for.
            public CellRange GetArea() => area;
        }
    }
}
