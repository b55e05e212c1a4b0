using System.Threading.Tasks;

/// <summary>
/// What handles a pointer interaction with a view's shapes.
/// </summary>
internal abstract partial class ShapeTarget
{
    internal abstract Task<bool> CanHandleAsync(UiJob job, PointerInput state);
}

/// <summary>
/// The target of the interaction the window is running: it handles the pointer while one runs, and
/// also when idle if it is made so.
/// </summary>
internal sealed class ExecutionShapeTarget : ShapeTarget
{
    private readonly ExecutionState execution;
    private readonly bool whenIdle;

    internal ExecutionShapeTarget(ExecutionState execution, bool whenIdle)
    {
        this.execution = execution;
        this.whenIdle = whenIdle;
    }

    internal override Task<bool> CanHandleAsync(UiJob job, PointerInput state)
    {
        return Task.FromResult(whenIdle || execution.IsRunning());
    }
}
