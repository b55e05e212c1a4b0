/// <summary>
/// A key event of the host's (also named KeyRequest and KeyboardParameter): the modifier keys held
/// with it.
/// </summary>
internal class KeyInput
{
    private readonly bool control;
    private readonly bool shift;
    private readonly bool alt;

    internal KeyInput(bool control, bool shift, bool alt)
    {
        this.control = control;
        this.shift = shift;
        this.alt = alt;
    }

    internal bool ControlDown() { return control; }

    internal bool ShiftDown() { return shift; }

    internal bool AltDown() { return alt; }
}
