using System;
using System.Threading.Tasks;

/// <summary>
/// A state of the pointer interaction of a window (also named GridHandler, SelectionTracker,
/// MouseTracker and AbstractAction): the pointer host hands each press, move, tick and release to
/// its current state, which answers the cursor and the state that follows. A press makes the
/// state that takes it the current one; its release goes back to the host's default state (a next
/// state of null).
/// </summary>
internal abstract class 醘
{
    /// <summary>
    /// No next state: the host goes back to its default state.
    /// </summary>
    internal static readonly Task<醘> ass = Task.FromResult<醘>(null);

    private readonly GridInteraction host;

    internal 醘(GridInteraction host)
    {
        this.host = host;
    }

    /// <summary>
    /// The pointer host the state belongs to.
    /// </summary>
    internal GridInteraction 鯾() { return host; }

    /// <summary>
    /// Whether the state keeps every press to itself, so the views under the pointer offer no state
    /// of their own.
    /// </summary>
    internal virtual bool 砂() { return false; }

    /// <summary>
    /// The cursor over the point, and the cursor when the modifier keys change there.
    /// </summary>
    internal virtual TrackerCursor 珪(唶 point) { return TrackerCursor.鴄; }

    internal virtual TrackerCursor 笔(唶 point, TrackerKeys keys) { return 珪(point); }

    /// <summary>
    /// Whether the state takes the point.
    /// </summary>
    internal virtual Task<bool> 瑭(UiJob job, 唶 point) { return Task.FromResult(true); }

    /// <summary>
    /// A press: the state that tracks it, this one unless a subclass says otherwise.
    /// </summary>
    internal virtual Task<醘> 瓰(UiJob job, 唶 point) { return Task.FromResult(this); }

    /// <summary>
    /// A tick of the host's timer while the pointer is held, with the number of ticks since the
    /// press.
    /// </summary>
    internal virtual Task 碅(UiJob job, 唶 point, int ticks) { return Task.CompletedTask; }

    /// <summary>
    /// A move of the pointer.
    /// </summary>
    internal virtual Task 窑(UiJob job, 唶 point) { return Task.CompletedTask; }

    /// <summary>
    /// A release: the state that follows.
    /// </summary>
    internal virtual Task<醘> 畳(UiJob job, 唶 point) { return ass; }

    /// <summary>
    /// The state is left; keep says whether what it tracks stays.
    /// </summary>
    internal virtual Task 痶(UiJob job, bool keep) { return Task.CompletedTask; }

    /// <summary>
    /// The interaction is cancelled (the pointer's capture is lost): the press is over.
    /// </summary>
    internal virtual void 税(EventArgs e)
    {
        host.ClearStatus();
    }

    // ---- What a view asks of the states it offers: whether one is enabled and handles the point,
    // and the point as the state sees it (the device's pixels).

    internal virtual bool IsEnabled => true;

    internal virtual bool CanHandle(唶 point) { return true; }

    internal virtual 唶 GetState(唶 point) { return point; }
}

/// <summary>
/// The cursor a pointer state asks for: 鴄 is the default arrow, SplitHandle the cursor over a
/// splitter's handle, ꐮ the one over its secondary handle; the fill handle's, and its cursors
/// while it inserts rows or columns.
/// </summary>
internal enum TrackerCursor { 鴄, SplitHandle, ꐮ, FillHandle, InsertRows, InsertColumns }

/// <summary>
/// What of the keys a pointer state is told: 鯾 is a change of the modifier keys.
/// </summary>
internal enum TrackerKeys { 鯾 }
