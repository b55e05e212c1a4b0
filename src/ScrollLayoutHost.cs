/*
 * Ties a CellFormat to the scroll layout of its active view and owns the ScrollBarSet model behind
 * the window's bars. Every call resolves the layout afresh through context, sheet command, active
 * target and HitTester, so no layout reference is stored and a change of active view shows up on
 * the next call. Layout and scroll requests go to that ScrollBarManager, and its async results
 * pass through AsyncBridge.Wrap together with the job.
 */
using System.Threading.Tasks;

internal class ScrollLayoutHost {
    private CellFormat context;

    internal ScrollLayoutHost(CellFormat window) {
        context = window;
    }

    internal bool IsEditable() {
        return ActiveLayout().IsEnabled();
    }

    /// <summary>
    /// The result comes from the active layout's IsDisposed.
    /// </summary>
    internal bool IsActive() {
        return ActiveLayout().IsDisposed();
    }

    /// <summary>
    /// The result comes from the active layout's parameterless Enabled, and SetSuspended writes
    /// through the one-argument Enabled.
    /// </summary>
    internal bool IsSuspended() {
        return ActiveLayout().Enabled();
    }

    internal void SetSuspended(bool suspended) {
        ActiveLayout().Enabled(suspended);
    }

    internal ScrollBarManager ActiveLayout() {
        return ActiveView().HitTester();
    }

    internal SheetView ActiveView() {
        return Command().GetActiveTarget();
    }

    internal SheetCommandBase Command() {
        return Context().GetSheetCommand();
    }

    internal CellFormat Context() {
        return context;
    }

    internal void Invalidate() {
        ActiveLayout().RefreshIfNeeded();
    }

    /// <summary>
    /// Bar events go to the active layout's OnBarScrollAsync with the sender and request unchanged.
    /// </summary>
    internal Task RunAsync(UiJob job, object sender, ScrollRequest scroll, bool primary, bool vertical) {
        return AsyncBridge.Wrap(
            job, ActiveLayout().OnBarScrollAsync(job, sender, scroll, primary, vertical));
    }

    /// <summary>
    /// Does nothing, so the context and ScrollBarSet stay referenced after the call.
    /// </summary>
    internal void Release() {
    }

    internal void Layout(double boxRatio, int verticalBarWidth, int horizontalBarHeight, bool showBox, bool showHorizontal, bool showVertical) {
        ActiveLayout().LayoutScrollBars(boxRatio,verticalBarWidth,horizontalBarHeight,showBox,showHorizontal,showVertical);
        // Bars just placed take their ranges with the next paint.
        Command().GetOptions().Update(RepaintFlags.ScrollBars);
    }

    internal Task<bool> ApplyAsync(
        UiJob job, bool vertical, RefreshMode mode, bool byPage, int amount) {
        // Animate is always passed as true, so scrolls started here cannot turn animation off.
        return AsyncBridge.Wrap(job, ActiveLayout().ScrollAsync(
            job, vertical, mode, byPage, amount, true));
    }

    // ---- The model of the window's scroll bars, which the host's bar controls show.

    private ScrollBarSet scrollBars;

    internal ScrollBarSet ScrollBars() {
        // Created on first use with this host as its owner, then reused, so all layout and range
        // calls write into one model.
        return scrollBars ??= new ScrollBarSet(this);
    }
}
