using System.Threading.Tasks;

/// <summary>
/// The pointer host's work. Each press, move, release and tick of
/// the host's timer runs in a job of the window and reaches the current pointer state. A press goes
/// to the state that takes the point (the current one when it keeps every press, else the editing
/// panel's handler, else the active view's (its shapes'), else the default state when it takes it); the state the press returns tracks
/// the pointer until the release, and the state the release returns (the default one when none)
/// follows. The host starts its timer in OnBegin and stops it in OnCommitBegin; its ticks count from
/// the press.
/// </summary>
internal abstract partial class GridInteraction
{
    private readonly CellFormat owner;
    private PointerState defaultState;
    private InteractionMode mode;

    /// <summary>
    /// The idle state, which takes no press.
    /// </summary>
    internal PointerState DefaultState()
    {
        return defaultState ??= new PassiveState(this, false);
    }

    /// <summary>
    /// The window's editing panel, whose splitter the pointer drags.
    /// </summary>
    internal GridSelection EditingPanel()
    {
        return Owner().GetEditingPanel();
    }

    /// <summary>
    /// Whether the pointer is a mouse or a finger; the selection shows its touch handles in touch
    /// mode.
    /// </summary>
    internal InteractionMode Mode() { return mode; }

    internal void SetMode(InteractionMode value)
    {
        mode = value;
        Owner().Redraw();
    }

    /// <summary>
    /// Follows the pointer: its point is the one the cursor and the auto-scroll go by.
    /// </summary>
    internal void TrackPointer(PointerInput point)
    {
        pointerX = point.PixelX;
        pointerY = point.PixelY;
        pointerButtons = (int)point.Button;
        state ??= DefaultState();
    }

    private async Task<PointerState> FindStateAsync(UiJob job, PointerInput point)
    {
        if (CurrentState().IsExclusive())
            return CurrentState();
        PointerState handler = await EditingPanel().GetHandlerAsync(job, point) ?? await ActiveView().GetHandlerAsync(job, point);
        if (handler != null)
            return handler;
        return await DefaultState().AcceptsAsync(job, point) ? DefaultState() : null;
    }

    /// <summary>
    /// Leaves the current state for the next one, the default state when there is none.
    /// </summary>
    private async Task EnterAsync(UiJob job, PointerState next)
    {
        next ??= DefaultState();
        if (next != state)
            await state.LeaveAsync(job, false);
        state = next;
    }

    /// <summary>
    /// A press: the state that takes it tracks the pointer, which the window holds captured.
    /// </summary>
    private async Task OnPressAsync(UiJob job, PointerInput point)
    {
        TrackPointer(point);
        PointerState target = await FindStateAsync(job, point);
        if (target == null)
            return;
        status = point.Button;
        held = true;
        Owner().GetController().GetInputState().SetCaptured(true);
        BeginUpdate();
        await EnterAsync(job, await target.PressAsync(job, point));
        SetState(CurrentState().GetCursor(point));
    }

    /// <summary>
    /// A move: while a press is held it goes to the state that tracks it; otherwise the cursor is
    /// the one of the state that would take a press there.
    /// </summary>
    private async Task OnMoveAsync(UiJob job, PointerInput point)
    {
        TrackPointer(point);
        if (IsActive())
            ResetStatusIfReleased(point);
        if (IsActive())
        {
            await CurrentState().MoveAsync(job, point);
            SetState(CurrentState().GetCursor(point));
            return;
        }
        PointerState target = await FindStateAsync(job, point);
        SetState((target ?? CurrentState()).GetCursor(point));
    }

    /// <summary>
    /// A release ends the press: the timer stops, the capture is released and the state the release
    /// returns follows.
    /// </summary>
    private async Task OnReleaseAsync(UiJob job, PointerInput point)
    {
        TrackPointer(point);
        if (!IsActive())
            return;
        held = false;
        PointerState next = await CurrentState().ReleaseAsync(job, point);
        ClearStatus();
        CommitBegin();
        CommitUpdate();
        Owner().GetController().GetInputState().SetCaptured(false);
        await EnterAsync(job, next);
        QueueCursorUpdate();
    }

    /// <summary>
    /// A tick of the host's timer while the press is held.
    /// </summary>
    private Task OnTickAsync(UiJob job, PointerInput point)
    {
        if (!IsActive() || !held)
            return Task.CompletedTask;
        TrackPointer(point);
        return CurrentState().TickAsync(job, point, ++pendingCount);
    }

    /// <summary>
    /// The cursor of the current state at the last point.
    /// </summary>
    private Task UpdateCursorAsync(UiJob job)
    {
        SetState(CurrentState().GetCursor(new PointerInput((PointerButton)pointerButtons, 0, pointerX, pointerY, 0, false, false, false)));
        return Task.CompletedTask;
    }

    /// <summary>
    /// The update of the pointer's display that QueueRefresh started is committed.
    /// </summary>
    private Task CommitRefreshAsync(UiJob job)
    {
        CommitUpdate();
        return Task.CompletedTask;
    }

    // ---- What the states of a worksheet view ask of the host: the point, the window's panes, the
    // scrolling while they drag beyond the cells, and the guide marks of a resize.

    private HeaderOverlay overlay;

    internal int PointerX() { return pointerX; }

    internal int PointerY() { return pointerY; }

    internal SpreadsheetGear.IWorksheetWindowInfo WindowInfo() { return Owner().WindowInfo(); }

    internal Pane.PaneList Panes() { return ((Document)ActiveView()).GetPanes(); }

    /// <summary>
    /// Frozen panes are one view of the cells, so what one shows of a drag they all show.
    /// </summary>
    internal bool LinksAllPanes() { return Panes().IsFrozen(); }

    internal HeaderOverlay Overlay() { return overlay ??= new HeaderOverlay(); }

    /// <summary>
    /// The press is over for the state that tracked it: the status is cleared and the pointer
    /// released.
    /// </summary>
    internal void EndTracking()
    {
        ClearStatus();
        Owner().GetController().GetInputState().SetCaptured(false);
    }

    /// <summary>
    /// A tick while a point lies beyond the view's cells scrolls the panes that scroll one row (or
    /// column) toward it, along the axes asked for.
    /// </summary>
    internal Task AutoScrollAsync(UiJob job, PointerInput point, bool vertical, bool horizontal)
    {
        Document view = (Document)ActiveView();
        PixelRect cells = view.Viewport();
        bool scrolled = vertical && Scroll(view.GetPanes(), true, point.PixelY, cells.Top(), cells.Bottom());
        scrolled |= horizontal && Scroll(view.GetPanes(), false, point.PixelX, cells.Left(), cells.Right());
        if (scrolled)
            view.Invalidate(InvalidateFlags.Layout | InvalidateFlags.Cells);
        return Task.CompletedTask;
    }

    private static bool Scroll(Pane.PaneList panes, bool vertical, int position, int start, int end)
    {
        Pane.Band band = panes.GetBarPane(false, vertical).GetBand(vertical);
        int first = band.First() + (position < start ? -1 : position >= end ? 1 : 0);
        if (first == band.First() || first < band.Min() || first > (vertical ? CellRange.MaxRow : CellRange.MaxColumn))
            return false;
        panes.Scroll(vertical, band, first);
        return true;
    }
}

internal enum InteractionMode { Mouse, Touch }
