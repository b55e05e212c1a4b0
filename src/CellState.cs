using SpreadsheetGear;

/// <summary>
/// What a pane's arrangements left: where its cells lie, which rows and columns it shows, and what
/// changed since the state was last reset (its place, size, first rows or columns, the freeze, the
/// splits, the selection), with the window's freeze settings before and after.
/// </summary>
internal sealed class CellState
{
    private bool arranged;
    private PixelRect bounds;
    private CellRange oldRange;
    private CellRange newRange;
    private CellRange selection;
    private FreezeInfo before;
    private FreezeInfo after;
    private bool frozen;
    private int rowOffset;
    private int columnOffset;
    private bool layoutChanged;
    private bool sizeChanged;
    private bool frozenChanged;
    private bool selectionChanged;
    private bool rowsChanged;
    private bool columnsChanged;

    /// <summary>
    /// Left, top, width and height of the pane's cells.
    /// </summary>
    internal int Left() { return bounds.Left(); }

    internal int Top() { return bounds.Top(); }

    internal int Width() { return bounds.Width(); }

    internal int Height() { return bounds.Height(); }

    internal bool IsLayoutChanged() { return layoutChanged; }

    internal bool IsSizeChanged() { return sizeChanged; }

    internal bool IsFrozenChanged() { return frozenChanged; }

    internal bool IsSelectionChanged() { return selectionChanged; }

    /// <summary>
    /// The pane's columns (horizontal) or rows changed; pending when the split itself moved.
    /// </summary>
    internal bool IsHorizontal() { return columnsChanged; }

    internal bool IsVertical() { return rowsChanged; }

    internal bool IsHorizontalPending() { return before.SplitColumn() != after.SplitColumn(); }

    internal bool IsVerticalPending() { return before.SplitRow() != after.SplitRow(); }

    /// <summary>
    /// How many columns (horizontal) or rows the pane moved on.
    /// </summary>
    internal Offset HorizontalOffset() { return new Offset(columnOffset); }

    internal Offset VerticalOffset() { return new Offset(rowOffset); }

    /// <summary>
    /// The cells the pane showed before and shows now.
    /// </summary>
    internal CellRange OldRange() { return oldRange; }

    internal CellRange NewRange() { return newRange; }

    /// <summary>
    /// The window's freeze settings before (or, with current, after) the changes; with changedOnly
    /// there are none to give unless they changed.
    /// </summary>
    internal bool TryGetFreezeInfo(ref FreezeInfo info, bool current, bool changedOnly)
    {
        info = current ? after.From(before) : before;
        return !changedOnly || info.IsModified();
    }

    /// <summary>
    /// Records one arrangement of the pane against the one before.
    /// </summary>
    internal void Update(PixelRect rect, Pane.Band rows, Pane.Band columns, bool isFrozen, IWorksheetWindowInfo info, CellRange selected)
    {
        CellRange shown = CellRange.Create(rows.First(), columns.First(), rows.Last() - rows.First() + (rect.Height() > 0 ? 1 : 0), columns.Last() - columns.First() + (rect.Width() > 0 ? 1 : 0));
        after = FreezeInfo.Of(info);
        if (arranged)
        {
            rowOffset = rows.First() - newRange.GetRow1();
            columnOffset = columns.First() - newRange.GetColumn1();
            layoutChanged |= rect.Left() != bounds.Left() || rect.Top() != bounds.Top() || rowOffset != 0 || columnOffset != 0;
            sizeChanged |= rect.Width() != bounds.Width() || rect.Height() != bounds.Height();
            frozenChanged |= isFrozen != frozen;
            selectionChanged |= !Equals(selected, selection);
            rowsChanged |= rowOffset != 0 || rect.Height() != bounds.Height();
            columnsChanged |= columnOffset != 0 || rect.Width() != bounds.Width();
        }
        else
        {
            before = after;
            oldRange = shown;
            arranged = layoutChanged = sizeChanged = true;
        }
        bounds = rect;
        frozen = isFrozen;
        selection = selected;
        newRange = shown;
    }

    /// <summary>
    /// Starts a new pass: what is shown now is what the next changes are measured from.
    /// </summary>
    internal void Reset()
    {
        ClearChanges();
        before = after;
        oldRange = newRange;
    }

    internal void ClearChanges()
    {
        layoutChanged = sizeChanged = frozenChanged = selectionChanged = rowsChanged = columnsChanged = false;
        rowOffset = columnOffset = 0;
    }

    /// <summary>
    /// A number of rows or columns moved on.
    /// </summary>
    internal readonly struct Offset
    {
        private readonly int value;

        internal Offset(int value) { this.value = value; }

        internal int Value() { return value; }
    }
}
