/*
 * Scroll layout for a sheet document with split and frozen panes. It works out which primary and
 * secondary bars show in each direction, places each bar and the split box from its pane's edges,
 * and sets each bar's range from the shown, used and minimum extents. Scroll requests gather the
 * affected panes into a reused list and pass it, with the pane list, to RefreshAsync. All bar and
 * box geometry goes through UpdateBar and UpdateBox, which clamp negative sizes to zero. The
 * nested PaneLayoutBase trims a pane's rectangles and leaves applying them to subclasses.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

internal abstract partial class SheetScrollLayout : ScrollBarManager {
    /// <summary>
    /// Scratch list refilled by GetScrollingPanes on every scroll request; the same list object is
    /// handed on to RefreshAsync each time.
    /// </summary>
    private readonly List<Pane> cells;

    internal SheetScrollLayout(ScrollLayoutHost host) : base(host) {
        cells = new List<Pane>(1);
    }

    internal Pane.PaneList GetPanes() {
        return GetDocument().GetPanes();
    }

    internal Document GetDocument() {
        // An explicit cast, so an active sheet of another type throws InvalidCastException.
        return (Document)ActiveSheet();
    }

    /// <summary>
    /// If index fails the check for its direction, it is replaced by a neighbouring index from the
    /// document, the call chosen by vertical and backward; a valid index comes back unchanged.
    /// </summary>
    internal override int AdjustScrollValue(
        bool primary, bool vertical, bool backward, int index) {
        Document view = GetDocument();
        RangeAdapter sheet = view.GetWorksheet();
        // For example, with vertical and backward true and row 5 not shown, the result is
        // PreviousShownRow(5); a shown row 5 is returned as is.
        if ((!vertical) ? (!sheet.IsColumnShown(index)) : (!sheet.IsRowShown(index))) {
            index = ((vertical) ? (backward ? view.PreviousShownRow(index): view.NextShownRow(index)) : 
                    (backward? view.PreviousShownColumn(index): view.NextShownColumn(index)));
        }
        return index;
    }

    internal override void LayoutScrollBars(double boxRatio, int verticalBarWidth, int horizontalBarHeight, bool showBox,
        bool showHorizontal, bool showVertical) {
        Pane.PaneList panes = GetPanes();
        bool  frozen  = GetDocument().IsFrozen();
        bool  secondaryHorizontal  = showHorizontal && GetDocument().HasColumnSplit();
        // Secondary bars need both the show flag and a split in that direction.
        bool  secondaryVertical  = showVertical && GetDocument().HasRowSplit();
        // In shared mode only one of primary bar and secondary bar shows per direction; without it both
        // may show.
        bool  primaryHorizontal = showHorizontal && (    !secondaryHorizontal || !frozen); 
        // Example: showVertical with a row split, not frozen, gives primary and secondary both
        // true and sharedVertical true; frozen instead gives primary false and shared false.
        bool  primaryVertical = showVertical && (!secondaryVertical || !frozen); 
        bool  sharedHorizontal = primaryHorizontal && secondaryHorizontal;
        bool  sharedVertical= primaryVertical && secondaryVertical;

        int viewLeft = Command().GetViewportLeft();
        int viewTop  = Command().GetViewportTop();
        int viewRight = Command().GetViewportRight();
        int viewHeight = Command().GetViewportHeight();

        if (primaryVertical)
        {
            // GetBarPane(primary, vertical) picks the pane whose edges place this bar.
            Pane pane = panes.GetBarPane(true, true);
            int top = pane.Top();
            int alignTop = pane.Bounds().Right();
            int height = pane.Height();
            UpdateBar(
                true, true, true,
                sharedVertical,
                viewRight,  viewRight,
                top, alignTop, verticalBarWidth, height);
        }
        else
        {
            UpdateBar(
                true, true, false,
                sharedVertical,
                0,  0,
                0,  0, 0, 0);
        }
        if (secondaryVertical)
        {
            Pane pane = panes.GetBarPane(false, true);
            // Next to a primary bar the secondary bar starts one past its end; alone it starts at the
            // document position.
            int top = primaryVertical ? pane.Top() + 1 : GetDocument().CellsTop();
            int alignTop = pane.Bounds().Right();
            // Height runs from the chosen top to the pane's bottom; a negative result is clamped
            // to 0 in UpdateBar.
            int height = pane.Bottom() - top;
            UpdateBar(
                false, true, true,
                sharedVertical,
                viewRight,  viewRight,
                top, alignTop, verticalBarWidth, height);
        }
        else
        {
            UpdateBar(
                false, true, false,
                sharedVertical,
                0,  0,
                0,  0, 0, 0);
        }

        // boxRight starts at viewRight, plus verticalBarWidth when the vertical bar shows, and
        // changes only where a horizontal bar starts at the box ratio.
        int boxRight = viewRight;
        if (showVertical)
        {
            boxRight += verticalBarWidth;
        }
        if (primaryHorizontal)
        {
            Pane pane = panes.GetBarPane(true, false);
            int left;
            if (showBox)
            {
                // The cast truncates: boxRatio 0.25 and pane width 801 give left 200, and the box
                // then ends at 200.
                left = (int)(boxRatio * pane.Width());
                boxRight = left;
            }
            else
            {
                left = pane.Left();
            }
            int alignLeft  = pane.Bounds().Height();
            int alignTop = pane.Width();
            // Width runs from left to the pane's right edge; a negative width becomes 0 in
            // UpdateBar.
            int width = pane.Right() - left;
            UpdateBar(
                true, false, true,
                sharedHorizontal,
                left,  alignLeft,
                viewHeight, alignTop, width, horizontalBarHeight);
        }
        else
        {
            UpdateBar(
                true, false, false,
                sharedHorizontal,
                0,  0,
                0,  0, 0, 0);
        }
        if (secondaryHorizontal)
        {
            Pane pane = panes.GetBarPane(false, false);
            int left;
            // When the primary bar shows, this branch is taken, so boxRight keeps the value the
            // primary bar set.
            if (primaryHorizontal) {
                // Follows right after the primary bar, so the two never overlap.
                left = (pane.Left()) + 1;
            } else if (showBox) {
                // Without a primary bar, the box ratio scales the document's cell width rather
                // than a pane width.
                left = (int)(boxRatio * GetDocument().CellsWidth());
                boxRight = left;
            } else {
                left = GetDocument().ViewportOriginX();
            }
            int alignLeft  = pane.Bounds().Height();
            int alignTop = GetDocument().CellsWidth();
            int width = pane.Right() - left;
            UpdateBar(
                false, false, true,
                sharedHorizontal,
                left,  alignLeft,
                viewHeight, alignTop, width, horizontalBarHeight);
        }
        else
        {
            UpdateBar(
                false, false, false,
                sharedHorizontal,
                0, 0,
                0, 0, 0, 0);
        }
        // If neither horizontal bar took the box branch, boxRight is still viewRight, plus the bar
        // width when the vertical bar shows.
        if (showBox)
        {
            // Split box width runs from viewLeft to boxRight, the last bar edge set above.
            int width = boxRight-viewLeft;
            UpdateBox(
                true, viewLeft,
                viewHeight, width, horizontalBarHeight);
        }
        else
        {
            UpdateBox(
                false,
                0, 0, 0, 0);
        }
    }

    internal override void UpdateScrollBar(bool primary, bool vertical)
    {
        // Ranges are computed only when the two-argument Configure returns true and the bar's pane
        // shows at least one whole row or column.
        if (ScrollBars().Configure(primary, vertical))
        {
            Pane pane = GetPanes().GetBarPane(primary, vertical);
            BorderStyle layout = pane.GetLayout();
            int shown = vertical ? layout.RowBand().WholeCount() : layout.ColumnBand().WholeCount();
            if (shown > 0)
            {
                SpreadsheetGear.IRange used = GetDocument().GetWorksheet().UsedRange;
                int first, lastShown, minimum, limit, usedLast, minimumLast;
                if (vertical)
                {
                    first = layout.FirstRow();
                    lastShown = layout.LastRow();
                    minimum = pane.MinScrollRow();
                    limit = pane.MaxScrollRow();
                    // Index of the last row in the used range, so the bar can reach used cells
                    // beyond the visible ones.
                    usedLast = used.Row + used.RowCount - 1;
                    minimumLast = 20;
                }
                else
                {
                    first = layout.FirstColumn();
                    lastShown = layout.LastColumn();
                    minimum = pane.MinScrollColumn();
                    limit = pane.MaxScrollColumn();
                    usedLast = used.Column + used.ColumnCount - 1;
                    minimumLast = 8;
                }
                // max is the largest of lastShown, usedLast and the floor (20 rows or 8 columns),
                // capped at the pane's limit; for example 30, 50 and 20 with limit 1000 give 50.
                int min = minimum;
                int max = lastShown;
                max = System.Math.Max(max, usedLast);
                max = System.Math.Max(max, minimumLast);
                max = System.Math.Min(max, limit);
                int smallChange = 1;
                int largeChange = max - min - 1;
                int value;
                // When max lies past the last shown item, the page size is measured; for example,
                // FirstRowToShow returning 25 with first 0 gives fit 25 and largeChange 50 - 25 -
                // 0 + 1 = 26, while a fit of 0 or less keeps max - min - 1.
                if (lastShown < max)
                {
                    DeviceContext measure = GetDocument().AcquireDeviceContext();
                    try
                    {
                        int last = max;
                        int fit = (vertical ? layout.FirstRowToShow(measure, last) : layout.FirstColumnToShow(measure, last)) - first;
                        if (fit > 0)
                        {
                            largeChange = max - fit - first + 1;
                        }
                    }
                    finally
                    {
                        // Released in finally, so the device context is given back even if
                        // measuring throws.
                        GetDocument().ReleaseDeviceContext();
                    }
                }
                else
                {
                    // When everything up to max is shown, the page is at most the shown count.
                    largeChange = System.Math.Min(largeChange, shown);
                }
                largeChange = System.Math.Max(largeChange, 1);
                // The value comes from UiUtility.Clamp applied to min, first and max, so the thumb
                // position stays within the range.
                value = UiUtility.Clamp(min, first, max);
                // An empty or inverted range collapses every setting to 1, so the bar never gets a
                // maximum below its minimum.
                if (max <= min)
                {
                    largeChange = 1;
                    smallChange = 1;
                    value = 1;
                    max = 1;
                    min = 1;
                }
                ScrollBars().Configure(primary, vertical, min, max, smallChange, largeChange, value);
            }
        }
    }

    private void UpdateBar(
        bool primary, bool vertical,  bool visible, bool shared,  int left, int alignLeft,
        int top, int alignTop, int width, int height) {
        // Zero is the floor for both sizes, so a bar whose start passes its pane's edge is sized 0
        // rather than negative.
        if (width < 0)
            width = 0;
        if (height < 0)
            height = 0;
        ScrollBars().Configure(primary, vertical, visible, shared, left, alignLeft,
            top, alignTop, width, height);
    }

    private void UpdateBox(
        bool visible,  int left, int top,  int width, int height) {
        if (width < 0)
            width = 0;
        if (height < 0)
            height = 0;
        ScrollBars().Configure(visible, left, top, width, height);
    }

    internal override Task<bool> ScrollAsync(
        UiJob job, bool vertical, RefreshMode mode,
        bool byPage, int amount, bool animate)
    {
        Pane.PaneList panes = GetPanes();
        // Fills cells with the panes that scroll in this direction before the refresh reads them.
        panes.GetScrollingPanes(cells, vertical);

        return AsyncBridge.Wrap(job, RefreshAsync(job, panes, cells, vertical, mode, byPage, amount, animate, true));
    }

    internal override Task<bool> ScrollByAsync(
        UiJob job, bool primary, bool vertical,
        RefreshMode mode, bool byPage, int amount, bool animate, bool select)
    {
        Pane.PaneList panes = GetPanes();
        // Narrows the panes to the primary or secondary side as well as the direction, and passes
        // select on, where ScrollAsync always uses true.
        panes.GetScrollingPanes(cells, primary, vertical);

        return AsyncBridge.Wrap(job, RefreshAsync(job, panes, cells, vertical, mode, byPage, amount, animate, select));
    }

    internal abstract partial class PaneLayoutBase : SheetScrollLayout {
        internal PaneLayoutBase(ScrollLayoutHost host) : base(host) {}

        /// <summary>
        /// Moves position to the cell state's left and top and sets size from the pane's width and
        /// height. Each axis is then trimmed by the larger of two overshoots: past the header plus
        /// state extent plus 1, and past the pane size plus gap plus 1. For example, overshoots of
        /// 5 and 3 shrink both widths by 5, and neither shrinks when both are 0 or less. The
        /// trimmed rectangles then go to ApplyPaneSizes.
        /// </summary>
        internal void LayoutPane(Pane pane, PixelRect size, PixelRect position) {
            CellState state = pane.GetLayout().GetState();
            position.MoveTo(
                state.Left(),
                state.Top());
            int width  = pane.GetWidth(false);
            int height  = pane.GetHeight(false);
            size.MoveTo(width, height);

            int spanX = pane.GetLayout().HeaderWidth() + state.Width() + 1;
            int gapX = pane.GetLayout().RightGap() + 1;
            int overX = position.Right() - (state.Left() + spanX);
            int sizeOverX= size.Right() - (width + gapX);
            // Both rectangles lose the same amount, so they keep the same width difference after
            // trimming.
            int over = System.Math.Max(overX, sizeOverX);
            if (over > 0)
            {
                position.SetWidth(position.Width()-over);
                size.SetWidth(size.Width()-over);
            }

            int spanY = pane.GetLayout().HeaderHeight() + state.Height() + 1;
            int gapY = pane.GetLayout().BottomGap() + 1;
            int overY = position.Bottom() - (state.Top() + spanY);
            int sizeOverY = size.Bottom() - (height + gapY);
            over = System.Math.Max(overY, sizeOverY);
            if (over > 0)
            {
                position.SetHeight(position.Height()-over);
                size.SetHeight(size.Height()-over);
            }
            // Subclasses decide how the trimmed size and position are applied.
            ApplyPaneSizes(size, position);
        }

        internal abstract void UpdatePanes(bool layout);
        internal abstract void ApplyPaneSizes(PixelRect size, PixelRect position);
    }
}
