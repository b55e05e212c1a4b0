/*
 * Runs UI work inside a nesting scope bound either to a sheet window or to a workbook closer.
 * Enter checks thread access on the window, or touches the closer when there is no window, and
 * then increments Depth. Run and both RunAsync overloads pair Enter with Leave(true) in a finally,
 * so Depth is restored even when the action throws. BeginAsync and EndAsync give the same bracket
 * to callers that await, and EndAsync completes the closer only at depth 1 before leaving.
 */
using SheetWindow = CellFormat;
using TaskObserver = AsyncBridge;

internal sealed class ActionScope : UiJob
{
  internal static ActionScope FromJob(UiJob job) => (ActionScope) job;

  [System.Runtime.CompilerServices.SpecialName]
  internal SheetWindow GetSheetWindow() => this.Format;

  [System.Runtime.CompilerServices.SpecialName]
  internal WorkbookCloser GetCloser() => this.Manager();

  internal ActionScope(SheetWindow window)
    : base(false, window, null)
  {
  }

  internal ActionScope(WorkbookCloser closer)
    : base(false, null, closer)
  {
  }

  internal void Enter(UiJob.EnterMode mode = UiJob.EnterMode.Outermost)
  {
    SheetWindow sheetWindow = this.GetSheetWindow();
    if (sheetWindow != null)
      sheetWindow.VerifyAccess();
    else
      this.Manager().Touch();
    this.Depth = this.Depth + 1;
    // With the default Outermost mode the closer's run is observed only when this entry brought
    // Depth to 1, Always observes it on every entry, and any other mode never does.
    if (mode != UiJob.EnterMode.Always && (this.Depth != 1 || mode != UiJob.EnterMode.Outermost))
      return;
    TaskObserver.Observe(this.GetCloser().RunAsync(this));
  }

  internal void Run(
    System.Action action,
    UiJob.EnterMode mode = UiJob.EnterMode.Outermost)
  {
    this.Enter(mode);
    try
    {
      action.Invoke();
    }
    finally
    {
      this.Leave(true);
    }
  }

  internal System.Threading.Tasks.Task RunAsync(System.Action action)
  {
    this.Enter(UiJob.EnterMode.Outermost);
    try
    {
      action.Invoke();
    }
    finally
    {
      this.Leave(true);
    }
    return AsyncBridge.CompletedTask;
  }

  internal System.Threading.Tasks.Task RunAsync(System.Func<System.Threading.Tasks.Task> work)
  {
    this.Enter(UiJob.EnterMode.Outermost);
    try
    {
      // The task from work is passed to Observe rather than awaited here, and the caller gets back
      // the completed task.
      TaskObserver.Observe(work.Invoke());
      return AsyncBridge.CompletedTask;
    }
    finally
    {
      this.Leave(true);
    }
  }

  internal override System.Threading.Tasks.Task BeginAsync(UiJob.EnterMode mode)
  {
    this.Enter(mode);
    return AsyncBridge.CompletedTask;
  }

  internal override async System.Threading.Tasks.Task EndAsync()
  {
    if (this.Depth == 1)
      await this.Manager().CompleteAsync(this, true, true);
    this.Leave(false);
  }
}
