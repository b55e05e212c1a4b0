using System.Threading.Tasks;

/// <summary>
/// Connects a window's view to the controller that drives it.
/// </summary>
internal sealed class ViewHost
{
    private WorkbookCloser controller;

    internal WorkbookCloser Controller { get { return controller; } }

    /// <summary>
    /// Attaches to the controller, or detaches with null.
    /// </summary>
    internal Task AttachAsync(UiJob job, WorkbookCloser controller, bool activate, bool focus)
    {
        this.controller = controller;
        return Task.CompletedTask;
    }
}
