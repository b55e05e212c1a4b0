using System.Threading.Tasks;
using 喹 = ScrollRequest;
using 衢 = CellFormat;
using 鱗 = ScrollBarManager;
using 鿬 = SheetView;

/// <summary>
/// Sends every call to the layout of the active view, found again on each call, so a change of view
/// takes effect with no re-registration.
/// </summary>
internal class ScrollLayoutHost {
    private 衢 context;

    internal ScrollLayoutHost(衢 A_0) {
        context = A_0;
    }

    internal bool IsEditable() {
        return ActiveLayout().IsEnabled();
    }

    internal bool IsActive() {
        return ActiveLayout().IsDisposed();
    }

    internal bool IsSuspended() {
        return ActiveLayout().Enabled();
    }

    internal void SetSuspended(bool A_0) {
        ActiveLayout().Enabled(A_0);
    }

    internal 鱗 ActiveLayout() {
        return ActiveView().HitTester();
    }

    internal 鿬 ActiveView() {
        return Command().GetActiveTarget();
    }

    internal SheetCommandBase Command() {
        return Context().GetSheetCommand();
    }

    internal 衢 Context() {
        return context;
    }

    internal void Invalidate() {
        ActiveLayout().RefreshIfNeeded();
    }

    internal Task RunAsync(UiJob A_0, object A_1, 喹 A_2, bool A_3, bool A_4) {
        return AsyncBridge.Wrap(
            A_0, ActiveLayout().鯾(A_0, A_1, A_2, A_3, A_4));
    }

    /// <summary>
    /// Holds no resources of its own, so release does nothing.
    /// </summary>
    internal void Release() {
    }

    internal void Layout(double A_0, int A_1, int A_2, bool A_3, bool A_4, bool A_5) {
        ActiveLayout().LayoutScrollBars(A_0,A_1,A_2,A_3,A_4,A_5);
        // Bars just placed take their ranges with the next paint.
        Command().GetOptions().Update(RepaintFlags.ScrollBars);
    }

    internal Task<bool> ApplyAsync(
        UiJob A_0, bool A_1, RefreshMode A_2, bool A_3, int A_4) {
        // Refresh from the host always passes true as the last flag.
        return AsyncBridge.Wrap(A_0, ActiveLayout().ScrollAsync(
            A_0, A_1, A_2, A_3, A_4, true));
    }

    // ---- The model of the window's scroll bars, which the host's bar controls show.

    private ScrollBarSet scrollBars;

    internal ScrollBarSet ScrollBars() {
        return scrollBars ??= new ScrollBarSet(this);
    }
}
