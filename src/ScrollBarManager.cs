using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// The scroll layout of a view: it lays the window's scroll bars out for the view, gives them their
/// ranges, and scrolls the view by keys and by the bars. This part holds the scrolling; the rest is
/// in SpreadsheetGear.Internal.cs and ScrollBarManager.Scroll.cs.
/// </summary>
internal abstract partial class ScrollBarManager
{
    private UiJob scrollJob;
    private bool scrollPrimary;
    private bool scrollVertical;

    /// <summary>
    /// Scrolls the view along one axis (vertical: its rows) by lines or pages, or to a position;
    /// true when it moved.
    /// </summary>
    internal abstract Task<bool> ScrollAsync(UiJob job, bool vertical, RefreshMode mode, bool byPage, int amount, bool animate);

    /// <summary>
    /// Scrolls what one bar shows: the first (primary) or second bar of an axis.
    /// </summary>
    internal abstract Task<bool> ScrollByAsync(UiJob job, bool primary, bool vertical, RefreshMode mode, bool byPage, int amount, bool animate, bool select);

    /// <summary>
    /// The host reports what one of the window's bars did; the view scrolls with it.
    /// </summary>
    internal Task OnBarScrollAsync(UiJob job, object sender, ScrollRequest scroll, bool primary, bool vertical)
    {
        scrollJob = job;
        scrollPrimary = primary;
        scrollVertical = vertical;
        // The bar's own scroll (ScrollByAsync) finds the panes it moves.
        return OnScrollAsync(true, null, null, scroll);
    }

    /// <summary>
    /// Scrolls for the bar being used.
    /// </summary>
    internal Task<bool> ScrollToAsync(bool isAsync, Pane.PaneList host, IList<Pane> layouts, RefreshMode mode, bool byPage, int amount, bool animate, bool select)
    {
        return ScrollByAsync(scrollJob, scrollPrimary, scrollVertical, mode, byPage, amount, animate, select);
    }

    /// <summary>
    /// A dragged thumb's position held within its bar's range, then moved to one the view can show.
    /// </summary>
    internal int ClampScrollPosition(Pane.PaneList host, IList<Pane> layouts, bool pastEnd, int position)
    {
        ScrollBarSet.Bar bar = ScrollBars().GetBar(scrollPrimary, scrollVertical);
        return AdjustScrollValue(scrollPrimary, scrollVertical, pastEnd, UiUtility.Clamp(bar.Minimum(), position, bar.Maximum()));
    }

    /// <summary>
    /// The scroll is over: the bars, held while the thumb was dragged, show where the view is.
    /// </summary>
    internal void CommitScroll(Pane.PaneList host, IList<Pane> layouts)
    {
        UpdateScrollBars();
    }
}
