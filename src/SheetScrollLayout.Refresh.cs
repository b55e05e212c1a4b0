/*
 * Re-arranges pane layouts after a view change and then pushes the results out to the panes.
 * RefreshLayoutAsync resets every host pane's change state and arranges each layout. It ORs the
 * per-pane change flags together. When the layout, size or frozen state changed, it rebuilds the
 * panes with redraw off if this is a full update, then updates the scroll bars. ApplyRangesAsync,
 * in the nested pane-layout class, suspends refresh and re-applies selection ranges. It records
 * freeze-pane before/after values in each active pane's change tracker, then resumes refresh in a
 * finally block.
 */
#nullable enable
using System.Collections.Generic;
using System.Threading.Tasks;
using LayoutContext = DeviceContext;
using ViewportInfo = PixelRect;

internal abstract partial class SheetScrollLayout : ScrollBarManager
{
    internal abstract partial class PaneLayoutBase : SheetScrollLayout
    {
        private async Task ApplyRangesAsync(bool isAsync, bool selectionChanged, bool layoutChanged, List<Pane> views, IList<Pane> activeViews)
        {
            // Suspension is requested only when something changed, and the finally block below
            // always resumes it, even if ApplyRange throws.
            this.SuspendRefresh(selectionChanged | layoutChanged);
            try
            {
                if (selectionChanged | layoutChanged)
                {
                    for (int index = 0; index < views.Count; index++)
                    {
                        Pane view = views[index];
                        // Panes that are not active get their current selection re-applied as both
                        // the old and the new range.
                        if (!activeViews.Contains(view))
                        {
                            CellRange selection = view.GetSelection();
                            this.ApplyRange(view, selection, selection);
                        }
                        else
                        {
                            CellState state = view.GetLayout().GetState();
                            if (state.IsSelectionChanged() || state.IsSizeChanged())
                            {
                                // When both apply, the horizontal case wins, so the vertical block
                                // is used only when no horizontal state is set.
                                if (state.IsHorizontal() || state.IsHorizontalPending())
                                {
                                    CellRangeInfo info = view.GetRangeInfo();
                                    if (info.HasHorizontalBlock())
                                    {
                                        // The stored extents are widened by one. For example,
                                        // HorizontalRows() of 2 and HorizontalColumns() of 4 give
                                        // a range of 3 rows by 5 columns.
                                        CellRange range = CellRange.Create(info.Row(), info.Column(), info.HorizontalRows() + 1, info.HorizontalColumns() + 1);
                                        this.ApplyRange(view, range, range);
                                    }
                                }
                                else if (state.IsVertical() || state.IsVerticalPending())
                                {
                                    CellRangeInfo info = view.GetRangeInfo();
                                    if (info.HasVerticalBlock())
                                    {
                                        CellRange range = CellRange.Create(info.Row(), info.Column(), info.VerticalRows() + 1, info.VerticalColumns() + 1);
                                        this.ApplyRange(view, range, range);
                                    }
                                }
                            }
                        }
                    }
                }
                // This pass runs even when neither flag is set, since each active pane's own state
                // decides whether there is work.
                for (int index = 0; index < activeViews.Count; index++)
                {
                    Pane view = activeViews[index];
                    CellState state = view.GetLayout().GetState();
                    if (state.IsLayoutChanged() | state.IsSizeChanged())
                    {
                        FreezeInfo original = default(FreezeInfo);
                        // The result is ignored, so original stays default when no freeze info can
                        // be read.
                        state.TryGetFreezeInfo(ref original, false, false);
                        ChangeTracker tracker = view.GetChangeTracker();
                        // The before snapshot is recorded for every changed active pane, even if
                        // no after value is set later.
                        tracker.Begin(WindowChangeKind.FreezePanes, ChangeScope.Window, ChangeOptions.None);
                        tracker.FreezeRecord().SetBefore(original);
                        if (state.IsSelectionChanged() | state.IsSizeChanged())
                        {
                            CellRange oldRange = state.OldRange();
                            CellRange newRange = state.NewRange();
                            // An empty new range skips both the freeze update and ApplyRange.
                            if (!newRange.IsEmpty())
                            {
                                FreezeInfo updated = default(FreezeInfo);
                                // If this lookup fails, no after value is recorded, but ApplyRange
                                // below still runs.
                                if (state.TryGetFreezeInfo(ref updated, true, true))
                                {
                                    // A horizontal change keeps the original rows. On the column
                                    // side, a positive offset keeps the split column and a zero or
                                    // negative one keeps the left column. The vertical branch
                                    // mirrors this.
                                    if (state.IsHorizontal())
                                    {
                                        updated.SetTopRow(original.TopRow());
                                        updated.SetSplitRow(original.SplitRow());
                                        if (state.HorizontalOffset().Value() > 0)
                                            updated.SetSplitColumn(original.SplitColumn());
                                        else
                                            updated.SetLeftColumn(original.LeftColumn());
                                    }
                                    else if (state.IsVertical())
                                    {
                                        updated.SetLeftColumn(original.LeftColumn());
                                        updated.SetSplitColumn(original.SplitColumn());
                                        if (state.VerticalOffset().Value() > 0)
                                            updated.SetSplitRow(original.SplitRow());
                                        else
                                            updated.SetTopRow(original.TopRow());
                                    }
                                    // An after value is set only when the recomputed freeze info
                                    // actually differs.
                                    if (updated.IsModified())
                                        tracker.FreezeRecord().SetAfter(updated);
                                }
                                this.ApplyRange(view, oldRange, newRange);
                            }
                        }
                    }
                }
            }
            finally
            {
                // All views are passed here, not just the active ones.
                await this.ResumeRefreshAsync(isAsync, views);
            }
        }
    }

    private async Task<bool> RefreshLayoutAsync(
        bool isAsync,
        Pane.PaneList host,
        IList<Pane> layouts,
        bool fullUpdate,
        LayoutContext context,
        ViewportInfo viewport,
        double zoom,
        bool showHeaders,
        bool rightToLeft)
    {
        // The flags accumulate across panes, so a change in any pane sets them for the whole
        // refresh.
        bool layoutChanged = false;
        bool selectionChanged = false;
        bool sizeChanged = false;
        bool frozenChanged = false;
        int count = layouts.Count;

        if (fullUpdate)
            await AsyncBridge.RunAsync(isAsync, this.SyncSelectionAsync(isAsync));
        // State is reset for every host pane, not just the ones being arranged, so stale flags
        // cannot leak in.
        for (int index = 0; index < host.Count; ++index)
            host[index].GetLayout().GetState().Reset();
        for (int index = 0; index < count; ++index)
            layouts[index].GetLayout().Arrange(context, viewport, zoom, showHeaders, rightToLeft);

        for (int index = 0; index < count; ++index)
        {
            CellState state = layouts[index].GetLayout().GetState();
            layoutChanged |= state.IsLayoutChanged();
            selectionChanged |= state.IsSelectionChanged();
            sizeChanged |= state.IsSizeChanged();
            frozenChanged |= state.IsFrozenChanged();
            // On a partial update every pane's changes are cleared. On a full update, only panes
            // reached before the first layout, size or frozen change are cleared, because the
            // flags are cumulative.
            if (!fullUpdate || !(layoutChanged | sizeChanged | frozenChanged))
                state.ClearChanges();
        }

        if (layoutChanged | sizeChanged | frozenChanged)
        {
            if (fullUpdate)
            {
                // Redraw is switched off while panes are invalidated and re-laid out, then
                // switched back on.
                host.SetRedraw(false);

                for (int index = 0; index < count; ++index)
                    layouts[index].Invalidate(true);

                await AsyncBridge.RunAsync(isAsync, this.ApplyLayoutAsync(isAsync, host, layouts, selectionChanged, sizeChanged, frozenChanged));
                host.SetRedraw(true);
            }
            // The scroll bars are updated for full and partial updates alike.
            this.UpdateScrollBars();
        }
        // Selection and frozen changes alone do not count, so a frozen-only change returns false.
        return layoutChanged | sizeChanged;
    }
}
