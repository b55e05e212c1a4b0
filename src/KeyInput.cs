/// <summary>
/// A key the host's window received: the key, the modifiers held with it, and what the handlers
/// made of it. A handled key is not processed by the host again; a suppressed one (an editor took
/// it at the preview stage) is neither handed on nor scrolls.
/// </summary>
internal class KeyInput
{
    private readonly KeyCode key;
    private readonly bool alt;
    private readonly bool control;
    private readonly bool shift;
    private bool handled;
    private bool suppressed;

    internal KeyInput(KeyCode key, bool alt, bool control, bool shift)
    {
        this.key = key;
        this.alt = alt;
        this.control = control;
        this.shift = shift;
    }

    internal KeyCode Key() { return key; }

    internal bool AltDown() { return alt; }

    internal bool ControlDown() { return control; }

    internal bool ShiftDown() { return shift; }

    internal bool Handled() { return handled; }

    internal void SetHandled(bool value) { handled = value; }

    internal bool IsSuppressed() { return suppressed; }

    internal void SetSuppressed(bool value) { suppressed = value; }

    internal bool CanScroll() { return !suppressed; }
}

/// <summary>
/// The keys the handlers tell apart; the host maps its own key codes to these, and any other key
/// to None.
/// </summary>
internal enum KeyCode
{
    None, Back, Tab, Enter, Escape, PageUp, PageDown, End, Home, Left, Up, Right, Down, Delete, ProcessKey,
    C, D, V, X, Y, Z, F2, F3, F5, F6, F9, F12, F4, Space,
}
