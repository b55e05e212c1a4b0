/*
 * A ScrollBarManager whose layout uses only the command's viewport edges. It hides both secondary
 * bars, shows or hides the primary vertical bar, primary horizontal bar and split box from the
 * show flags, and writes all of them to the host's ScrollBarSet. Range updates get a fixed range,
 * and both scroll methods return false without moving anything.
 */
using System.Threading.Tasks;

internal class EmptyScrollLayout : ScrollBarManager {
    internal EmptyScrollLayout(ScrollLayoutHost host) : base(host) {
    }
    internal override void LayoutScrollBars(double boxRatio, int verticalBarWidth, int horizontalBarHeight, bool showBox,
        bool showHorizontal, bool showVertical) {
        int viewLeft = Command().GetViewportLeft();
        int viewTop  = Command().GetViewportTop();
        int viewRight = Command().GetViewportRight();
        int viewHeight = Command().GetViewportHeight();
        int viewWidth = Command().GetViewportWidth();

        int viewBottom = Command().GetViewportBottom();

        // The ten-argument Configure takes primary, vertical, visible, shared, left, alignLeft,
        // top, alignTop, width, height; this call and the next hide both secondary bars with zero
        // geometry, so only primary bars show here.
        ScrollBars().Configure(
            false, true,
            false, false,
            0,0,0,0,
            0,0);
        ScrollBars().Configure(
            false, false,
            false, false,
            0,0,0,0,
            0,0);

        int boxRight;
        if (showVertical)
        {
            // The vertical bar sits at viewRight, starts at viewTop and is given viewBottom as its
            // height.
            ScrollBars().Configure(
                true, true,
                true, false,
                viewRight, viewRight,
                viewTop, viewTop,
                verticalBarWidth, viewBottom);
        }
        else
        {
            ScrollBars().Configure(
                true, true,
                false, false,
                0,0,
                0,0,
                0,0);
        }

        // boxRight ends as the right edge of the split box; it starts at viewRight, grows by verticalBarWidth when the
        // vertical bar is shown, and is replaced by the scaled width when the box is shown.
        boxRight = viewRight;
        if (showVertical)
        {
            boxRight += verticalBarWidth;
        }

        if (showHorizontal)
        {
            int left;

            if (showBox)
            {
                // boxRatio scales viewWidth; with boxRatio = 0.5 and viewWidth = 400 the bar starts at 200, and the split
                // box ends there too.
                left = (int)(boxRatio * viewWidth);
                boxRight = left;
            }
            else
            {
                left = viewLeft;
            }
            // The width is viewRight minus the start, so it is negative whenever the start passes viewRight.
            int width = viewRight - left;

            // Its top is viewHeight; it is a primary bar, is never shared, and takes the full
            // horizontalBarHeight.
            ScrollBars().Configure(
                true, false,
                true, false,
                left, left,
                viewHeight, viewHeight,
                width, horizontalBarHeight);
        }
        else
        {
            ScrollBars().Configure(
                true, false,
                false, false,
                0,0,
                0,0,0,0);
        }

        // The five-argument Configure takes visible, left, top, width, height; with boxRatio 0.5,
        // viewWidth 400 and viewLeft 0 the box width is 200 - 0 = 200, matching the bar start.
        if (showBox)
        {
            int width = boxRight - viewLeft;
            ScrollBars().Configure(
                true,
                viewLeft,
                viewHeight,
                width, horizontalBarHeight);
        }
        else
        {
            ScrollBars().Configure(
                false,
                0,
                0,
                0,
                0);
        }
    }

    internal override void UpdateScrollBar(bool primary, bool vertical)
    {
        // A fixed range is set only when the two-argument Configure returns true: minimum 0,
        // maximum 9, small change 1, large change 10, value 0.
        if (ScrollBars().Configure(primary, vertical))
        {
            ScrollBars().Configure(
                primary, vertical,
                0,
                9,
                1,
                10,
                0);
        }
    }

    internal override Task<bool> ScrollAsync(
        UiJob job, bool vertical, RefreshMode mode,
        bool byPage, int amount, bool animate)
    {
        // Nothing here can scroll, so the task's result is false and no job work is wrapped.
        return AsyncBridge.FromResult(false);
    }

    internal override Task<bool> ScrollByAsync(
        UiJob job, bool primary, bool vertical,
        RefreshMode mode, bool byPage, int amount, bool animate, bool select)
    {
        return AsyncBridge.FromResult(false);
    }
}
