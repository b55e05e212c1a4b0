/// <summary>
/// The input of a window: whether it has captured the pointer.
/// </summary>
internal sealed class WindowController
{
    private readonly InputState inputState = new InputState();

    internal InputState GetInputState() { return inputState; }

    internal sealed class InputState
    {
        private bool captured;

        internal bool IsCaptured() { return captured; }

        internal void SetCaptured(bool value) { captured = value; }
    }
}
