using System;
using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// The scrolling of a worksheet view's panes, and what its pane layout (SheetScrollLayout.Refresh.cs)
/// asks of the view.
/// </summary>
internal abstract partial class SheetScrollLayout
{
    private bool refreshSuspended;

    /// <summary>
    /// Moves the band of rows (vertical) or columns of the given panes by lines or by pages of what
    /// the band shows whole, or to a position; a hidden row or column gives way to the next shown
    /// one in the direction of the move. The view is drawn again and the bars follow, unless a thumb
    /// drag holds them. False when nothing moved. Nothing animates, and the selection stays.
    /// </summary>
    internal Task<bool> RefreshAsync(UiJob job, Pane.PaneList panes, List<Pane> cells, bool vertical, RefreshMode mode, bool byPage, int amount, bool animate, bool select)
    {
        if (cells.Count == 0)
            return AsyncBridge.FromResult(false);
        Pane.Band band = cells[0].GetBand(vertical);
        int first = band.First();
        int target = amount;
        if (mode != RefreshMode.Absolute)
        {
            int step = byPage ? amount * Math.Max(band.WholeCount(), 1) : amount;
            target = mode == RefreshMode.Forward ? first + step : first - step;
        }
        target = UiUtility.Clamp(band.Min(), target, vertical ? CellRange.MaxRow : CellRange.MaxColumn);
        target = AdjustScrollValue(false, vertical, target < first, target);
        if (target == first)
            return AsyncBridge.FromResult(false);
        panes.Scroll(vertical, band, target);
        Command().InvalidateScroll(false);
        UpdateScrollBars();
        return AsyncBridge.FromResult(true);
    }

    /// <summary>
    /// Holds the view's paints while the panes' ranges are applied, when asked to.
    /// </summary>
    internal void SuspendRefresh(bool suspend)
    {
        refreshSuspended = suspend;
        if (suspend)
            ActiveSheet().BeginRefresh();
    }

    /// <summary>
    /// The panes are drawn again, once, when paints were held.
    /// </summary>
    internal Task ResumeRefreshAsync(bool isAsync, List<Pane> views)
    {
        if (refreshSuspended)
        {
            refreshSuspended = false;
            foreach (Pane pane in views)
                pane.Invalidate(false);
            ActiveSheet().EndRefresh();
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// The cells a pane showed and those it shows now are drawn again.
    /// </summary>
    internal void ApplyRange(Pane view, CellRange oldRange, CellRange newRange)
    {
        foreach (CellRange range in new[] { oldRange, newRange })
            if (range != null && !range.IsEmpty())
                ActiveSheet().InvalidateCells(range.GetRow1(), range.GetColumn1(), range.GetRow2(), range.GetColumn2(), false, false);
    }

    /// <summary>
    /// The selection is drawn again where the panes now show it.
    /// </summary>
    internal Task SyncSelectionAsync(bool isAsync)
    {
        Command().GetOptions().Set(InvalidateFlags.Selection);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Applies a new arrangement of the panes: what changed is drawn again and recorded.
    /// </summary>
    internal abstract Task ApplyLayoutAsync(bool isAsync, Pane.PaneList host, IList<Pane> layouts, bool selectionChanged, bool sizeChanged, bool frozenChanged);

    internal abstract partial class PaneLayoutBase
    {
        internal override Task ApplyLayoutAsync(bool isAsync, Pane.PaneList host, IList<Pane> layouts, bool selectionChanged, bool sizeChanged, bool frozenChanged)
        {
            return ApplyRangesAsync(isAsync, selectionChanged, sizeChanged | frozenChanged, host, layouts);
        }
    }
}
