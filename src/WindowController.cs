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

        /// <summary>
        /// No button holds the pointer.
        /// </summary>
        internal bool IsIdle() { return !captured; }

        /// <summary>
        /// Set by the host: the fill handle fills down or right (copying the first row or column)
        /// rather than continuing the cells as AutoFill does.
        /// </summary>
        internal bool UsesFillCommands() { return fillCommands; }

        internal void SetUsesFillCommands(bool value) { fillCommands = value; }

        private bool fillCommands;
    }
}
