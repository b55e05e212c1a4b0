using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ToolWindow = IWindow;

/// <summary>
/// What the menus ask of the controller: the validator, the edit session, whether its workbooks
/// may be changed, the tool windows (explorers) the host makes, and jobs of a window.
/// </summary>
internal sealed partial class WorkbookCloser : IReadOnlyState
{
    private readonly Dictionary<string, ToolWindow> toolWindows = new Dictionary<string, ToolWindow>();
    private IToolFactory tools;
    private bool readOnly;
    private InvalidationState suspendedViews;

    internal CommandState GetCommandState() { return GetCommandManager().ActiveValidator; }

    internal EditSession GetEditSession() { return Editor().Target(); }

    /// <summary>
    /// Set by the host: the menus then offer nothing that changes a workbook.
    /// </summary>
    internal void SetReadOnly(bool value) { readOnly = value; }

    bool IReadOnlyState.IsReadOnly() { return readOnly; }

    internal void SetToolFactory(IToolFactory factory) { tools = factory; }

    internal bool HasToolFactory() { return tools != null; }

    /// <summary>
    /// The tool window of the name, which the host's factory makes the first time it is asked for:
    /// it is given the owner, told its name as the mode now in force, and activated.
    /// </summary>
    internal ToolWindow GetWindow(object owner, string name)
    {
        if (!toolWindows.TryGetValue(name, out ToolWindow window))
            toolWindows[name] = window = tools.CreateToolWindow();
        window.SetOwner(owner);
        window.OnModeChanged(this, new ModeChangedEventArgs(name, Undoing.Active));
        window.Activate();
        return window;
    }

    /// <summary>
    /// The active window's views are not invalidated until Resume.
    /// </summary>
    internal void Suspend()
    {
        suspendedViews = ActiveWindow?.GetSheetCommand()?.GetOptions();
        suspendedViews?.Suspend();
    }

    internal void Resume()
    {
        suspendedViews?.Resume();
        suspendedViews = null;
    }

    /// <summary>
    /// Runs the work in a new job of the window, then the handlers the window registered for the
    /// kind of job.
    /// </summary>
    internal static async Task RunJob(CellFormat window, UiJob.Kind kind, Func<UiJob, Task> work)
    {
        UiJob job = new UiJob(kind == UiJob.Kind.Modal, window, window.GetCloser());
        await work(job);
        await window.RunJobHandlersAsync(job, kind);
    }
}

/// <summary>
/// Whether the workbooks may be changed.
/// </summary>
internal interface IReadOnlyState
{
    bool IsReadOnly();
}
