using System.Collections.Generic;

/// <summary>
/// A set of cells of a sheet, up to a last column and row (the union of a selection's areas, less
/// what is cut out of it), kept as blocks that do not overlap; its enumerator hands the blocks
/// out one by one.
/// </summary>
internal sealed class CellSet
{
    private readonly int lastColumn;
    private readonly int lastRow;
    private readonly List<CellRange> blocks = new List<CellRange>();

    internal CellSet(int lastColumn, int lastRow)
    {
        this.lastColumn = lastColumn;
        this.lastRow = lastRow;
    }

    /// <summary>
    /// Empties the set.
    /// </summary>
    internal void Clear() { blocks.Clear(); }

    /// <summary>
    /// Adds the cells of a block.
    /// </summary>
    internal void Add(CellRange block)
    {
        if (block.GetRow1() > lastRow || block.GetColumn1() > lastColumn)
            return;
        CellRange bounded = new CellRange(block.GetRow1(), block.GetColumn1(), System.Math.Min(block.GetRow2(), lastRow), System.Math.Min(block.GetColumn2(), lastColumn));
        Remove(bounded);
        blocks.Add(bounded);
    }

    /// <summary>
    /// Takes the cells of a block out of the set.
    /// </summary>
    internal void Remove(CellRange block)
    {
        for (int i = blocks.Count - 1; i >= 0; i--)
        {
            CellRange kept = blocks[i];
            if (!kept.Intersects(block))
                continue;
            blocks.RemoveAt(i);
            // What is left of the kept block: the rows above and below the cut, then the columns
            // beside it within the cut's rows.
            int top = System.Math.Max(kept.GetRow1(), block.GetRow1());
            int bottom = System.Math.Min(kept.GetRow2(), block.GetRow2());
            if (kept.GetRow1() < top)
                blocks.Add(new CellRange(kept.GetRow1(), kept.GetColumn1(), top - 1, kept.GetColumn2()));
            if (bottom < kept.GetRow2())
                blocks.Add(new CellRange(bottom + 1, kept.GetColumn1(), kept.GetRow2(), kept.GetColumn2()));
            if (kept.GetColumn1() < block.GetColumn1())
                blocks.Add(new CellRange(top, kept.GetColumn1(), bottom, block.GetColumn1() - 1));
            if (block.GetColumn2() < kept.GetColumn2())
                blocks.Add(new CellRange(top, block.GetColumn2() + 1, bottom, kept.GetColumn2()));
        }
    }

    internal sealed class Blocks
    {
        private readonly List<CellRange> blocks;
        private int next;

        internal Blocks(CellSet set)
        {
            blocks = new List<CellRange>(set.blocks);
        }

        /// <summary>
        /// Whether a block is left.
        /// </summary>
        internal bool HasNext() { return next < blocks.Count; }

        internal void Next(out CellRange block) { block = blocks[next++]; }
    }
}
