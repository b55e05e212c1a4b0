using System;
using System.Threading.Tasks;

/// <summary>
/// A state of the pointer interaction of a window: the pointer host hands each press, move, tick
/// and release to its current state, which answers the cursor and the state that follows. A press
/// makes the state that takes it the current one; its release goes back to the host's default
/// state (a next state of null).
/// </summary>
internal abstract class PointerState
{
    /// <summary>
    /// No next state: the host goes back to its default state.
    /// </summary>
    internal static readonly Task<PointerState> noNextState = Task.FromResult<PointerState>(null);

    private readonly GridInteraction host;

    internal PointerState(GridInteraction host)
    {
        this.host = host;
    }

    /// <summary>
    /// The pointer host the state belongs to.
    /// </summary>
    internal GridInteraction GetHost() { return host; }

    /// <summary>
    /// Whether the state keeps every press to itself, so the views under the pointer offer no state
    /// of their own.
    /// </summary>
    internal virtual bool IsExclusive() { return false; }

    /// <summary>
    /// The cursor over the point, and the cursor when the modifier keys change there.
    /// </summary>
    internal virtual TrackerCursor GetCursor(PointerInput point) { return TrackerCursor.Default; }

    internal virtual TrackerCursor GetCursor(PointerInput point, TrackerKeys keys) { return GetCursor(point); }

    /// <summary>
    /// Whether the state takes the point.
    /// </summary>
    internal virtual Task<bool> AcceptsAsync(UiJob job, PointerInput point) { return Task.FromResult(true); }

    /// <summary>
    /// A press: the state that tracks it, this one unless a subclass says otherwise.
    /// </summary>
    internal virtual Task<PointerState> PressAsync(UiJob job, PointerInput point) { return Task.FromResult(this); }

    /// <summary>
    /// A tick of the host's timer while the pointer is held, with the number of ticks since the
    /// press.
    /// </summary>
    internal virtual Task TickAsync(UiJob job, PointerInput point, int ticks) { return Task.CompletedTask; }

    /// <summary>
    /// A move of the pointer.
    /// </summary>
    internal virtual Task MoveAsync(UiJob job, PointerInput point) { return Task.CompletedTask; }

    /// <summary>
    /// A release: the state that follows.
    /// </summary>
    internal virtual Task<PointerState> ReleaseAsync(UiJob job, PointerInput point) { return noNextState; }

    /// <summary>
    /// The state is left; keep says whether what it tracks stays.
    /// </summary>
    internal virtual Task LeaveAsync(UiJob job, bool keep) { return Task.CompletedTask; }

    /// <summary>
    /// The interaction is cancelled (the pointer's capture is lost): the press is over.
    /// </summary>
    internal virtual void OnCaptureLost(EventArgs e)
    {
        host.ClearStatus();
    }

    // ---- What a view asks of the states it offers: whether one is enabled and handles the point,
    // and the point as the state sees it (the device's pixels).

    internal virtual bool IsEnabled => true;

    internal virtual bool CanHandle(PointerInput point) { return true; }

    internal virtual PointerInput GetState(PointerInput point) { return point; }
}

/// <summary>
/// The cursor a pointer state asks for: Default is the default arrow, SplitHandle the cursor over
/// a splitter's handle, SecondaryHandle the one over its secondary handle; the fill handle's, and
/// its cursors while it inserts rows or columns.
/// </summary>
internal enum TrackerCursor { Default, SplitHandle, SecondaryHandle, FillHandle, InsertRows, InsertColumns }

/// <summary>
/// What of the keys a pointer state is told: ModifiersChanged is a change of the modifier keys.
/// </summary>
internal enum TrackerKeys { ModifiersChanged }
