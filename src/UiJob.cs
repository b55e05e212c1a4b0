using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// One unit of UI work: the window it runs for (may be null), the controller that runs it, how
/// deeply it is entered and whether it runs modally. Everything runs on the calling thread.
/// </summary>
internal class UiJob
{
    internal enum UIPriority { Normal, High }

    internal enum Kind { Normal, Modal, MenuUpdate }

    internal enum LockMode { Shared, Exclusive }

    /// <summary>
    /// Outermost starts the job only on the entry that makes the depth 1; Always on every entry.
    /// </summary>
    internal enum EnterMode { Outermost, Always }

    private readonly CellFormat format;
    private readonly WorkbookCloser manager;
    private readonly bool modal;
    private int modalDepth;
    private readonly Stack<int> lockDepths = new Stack<int>();

    internal UiJob(bool modal, CellFormat format, WorkbookCloser manager)
    {
        this.modal = modal;
        this.format = format;
        this.manager = manager;
    }

    internal CellFormat Format { get { return format; } }

    internal bool IsModal { get { return modal || modalDepth > 0; } }

    /// <summary>
    /// How many scopes of this job are entered.
    /// </summary>
    internal int Depth { get; set; }

    internal WorkbookCloser Manager()
    {
        return manager ?? format?.GetCloser();
    }

    /// <summary>
    /// The window the job runs for.
    /// </summary>
    internal Task<CellFormat> RunAsync()
    {
        return Task.FromResult(format ?? Manager()?.ActiveWindow);
    }

    internal Task EnterAsync(Kind kind)
    {
        if (kind == Kind.Modal)
            modalDepth++;
        return Task.CompletedTask;
    }

    internal Task ExitAsync()
    {
        if (modalDepth > 0)
            modalDepth--;
        return Task.CompletedTask;
    }

    internal virtual Task BeginAsync(EnterMode mode)
    {
        if (++Depth == 1 || mode == EnterMode.Always)
            return Manager().RunAsync(this);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Takes the controller's workbook lock for the job's scope.
    /// </summary>
    internal Task BeginAsync(LockMode mode)
    {
        Manager().EnterLock();
        lockDepths.Push(++Depth);
        return Task.CompletedTask;
    }

    internal virtual async Task EndAsync()
    {
        if (Depth == 1)
            await Manager().CompleteAsync(this, true, false);
        Leave(false);
    }

    /// <summary>
    /// Leaves one scope, releasing the lock its BeginAsync took; with complete, the outermost scope
    /// ends the job with the controller.
    /// </summary>
    internal void Leave(bool complete)
    {
        if (complete && Depth == 1)
            AsyncBridge.Observe(Manager().CompleteAsync(this, true, false));
        if (lockDepths.Count > 0 && lockDepths.Peek() == Depth)
        {
            lockDepths.Pop();
            Manager().ExitLock();
        }
        Depth--;
    }

    // ---- The batch of view updates the job commits.

    private JobBatch batch;

    internal JobBatch Batch()
    {
        return batch ??= new JobBatch(this);
    }

    internal sealed class JobBatch
    {
        private readonly UiJob job;
        private int depth;

        internal JobBatch(UiJob job)
        {
            this.job = job;
        }

        internal void Begin()
        {
            depth++;
        }

        /// <summary>
        /// The outermost end asks the job's window for one redraw.
        /// </summary>
        internal void End()
        {
            if (--depth == 0)
                job.Format?.Redraw();
        }
    }

    /// <summary>
    /// How a pointer event is handed to the window's jobs.
    /// </summary>
    internal enum PointerKind { Dispatch, Post, Raise, React, UpdateCache, Refresh, Confirm, None }

    /// <summary>
    /// How urgent the work a job queues or enters is; input comes before other work.
    /// </summary>
    internal enum Priority { Normal, Input }

    /// <summary>
    /// Enters a scope of the job at a priority, until LeaveAsync; the work runs at once anyway.
    /// </summary>
    internal Task EnterAsync(Priority priority)
    {
        Depth++;
        return Task.CompletedTask;
    }

    internal Task LeaveAsync()
    {
        Depth--;
        return Task.CompletedTask;
    }
}
