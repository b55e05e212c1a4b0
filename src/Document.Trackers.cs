using System;
using System.Threading.Tasks;

/// <summary>
/// The pointer states a worksheet view offers: its touch handles, its fill
/// handle, the edges of its column and row headers and then its cells, each when it is enabled and
/// takes the point; and the pane under the pointer, which they work in.
/// </summary>
internal abstract partial class Document
{
    private PointerState[] trackers;

    internal override async Task<PointerState> GetHandlerAsync(UiJob job, PointerInput point)
    {
        GridInteraction host = AppContext().GetInteraction();
        trackers ??= new PointerState[] { new TouchHandleTracker(host, this), new GridFillTracker(host, this), new HeaderResizeTracker(host, this, true), new HeaderResizeTracker(host, this, false), new CellSelectionTracker(host, this) };
        foreach (PointerState tracker in trackers)
            if (tracker.IsEnabled && tracker.CanHandle(point) && await tracker.AcceptsAsync(job, point))
                return tracker;
        return null;
    }

    internal bool IsReadOnly() { return ((IReadOnlyState)HostContext()).IsReadOnly(); }

    /// <summary>
    /// The view's states take the pointer while it shows a worksheet.
    /// </summary>
    internal bool Supports(PointerInput point) { return HasSource() && GetWorksheetWindowInfo() != null; }

    /// <summary>
    /// The pane under the pointer, or the one nearest it when it lies beyond the panes.
    /// </summary>
    internal Pane GetPaneAtPointer()
    {
        GridInteraction host = AppContext().GetInteraction();
        Pane nearest = null;
        int best = int.MaxValue;
        foreach (Pane pane in GetPanes())
        {
            int distance = Math.Max(0, Math.Max(pane.Left() - host.PointerX(), host.PointerX() - pane.Right() + 1))
                + Math.Max(0, Math.Max(pane.Top() - host.PointerY(), host.PointerY() - pane.Bottom() + 1));
            if (distance < best)
            {
                best = distance;
                nearest = pane;
            }
        }
        return nearest;
    }

    /// <summary>
    /// Whether the cells may be changed: always on an unprotected sheet, else only when none of them
    /// is locked. A refusal throws the locked cells message when asked to.
    /// </summary>
    internal bool CanChangeCells(int row1, int column1, int row2, int column2, bool throwIfLocked)
    {
        SpreadsheetGear.IWorksheet sheet = (SpreadsheetGear.IWorksheet)ActiveSheet();
        SpreadsheetGear.IRange cells = sheet.Cells[row1, column1, row2, column2];
        if (!sheet.ProtectContents || (!cells.Locked && cells.LockedDefined))
            return true;
        if (throwIfLocked)
            throw new InvalidOperationException(UiUtility.LockedCellsMessage);
        return false;
    }
}
