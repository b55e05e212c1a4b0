/// <summary>
/// Whether a window runs a pointer interaction now.
/// </summary>
internal sealed class ExecutionState
{
    private bool running;

    internal bool IsRunning() { return running; }

    internal void Start() { running = true; }

    internal void Reset() { running = false; }
}
