using JobManager = WorkbookCloser;
using SheetWindow = CellFormat;
using TaskObserver = AsyncBridge;

/// <summary>
/// A UI job tied either to a sheet window or to a closer; one of Format and Manager is null
/// depending on the constructor.
/// </summary>
internal sealed class ActionScope : UiJob
{
  internal static ActionScope FromJob(UiJob A_0) => (ActionScope) A_0;

  [System.Runtime.CompilerServices.SpecialName]
  internal SheetWindow GetSheetWindow() => (SheetWindow) this.Format;

  [System.Runtime.CompilerServices.SpecialName]
  internal WorkbookCloser GetCloser() => (WorkbookCloser) this.Manager();

  internal ActionScope(SheetWindow A_0)
    : base(false, (CellFormat) A_0, (JobManager) null)
  {
  }

  internal ActionScope(WorkbookCloser A_0)
    : base(false, (CellFormat) null, (JobManager) A_0)
  {
  }

  internal void Enter(UiJob.EnterMode A_0 = UiJob.EnterMode.Outermost)
  {
    // Windows check thread access; closer-only scopes touch the manager instead.
    SheetWindow sheetWindow = this.GetSheetWindow();
    if (sheetWindow != null)
      sheetWindow.VerifyAccess();
    else
      this.Manager().Touch();
    this.Depth = this.Depth + 1;
    // Starts the job with Always on every entry, or with Outermost only when this entry made the
    // depth 1; nested entries just count.
    if (A_0 != UiJob.EnterMode.Always && (this.Depth != 1 || A_0 != UiJob.EnterMode.Outermost))
      return;
    TaskObserver.Observe(((JobManager) this.GetCloser()).RunAsync((UiJob) this));
  }

  internal void Run(
    System.Action A_0,
    UiJob.EnterMode A_1 = UiJob.EnterMode.Outermost)
  {
    this.Enter(A_1);
    try
    {
      A_0.Invoke();
    }
    finally
    {
      this.Leave(true);
    }
  }

  internal System.Threading.Tasks.Task RunAsync(System.Action A_0)
  {
    this.Enter(UiJob.EnterMode.Outermost);
    try
    {
      A_0.Invoke();
    }
    finally
    {
      this.Leave(true);
    }
    return AsyncBridge.CompletedTask;
  }

  internal System.Threading.Tasks.Task RunAsync(System.Func<System.Threading.Tasks.Task> A_0)
  {
    this.Enter(UiJob.EnterMode.Outermost);
    try
    {
      // The returned task is observed, not awaited, so this method completes before the delegate's
      // work does.
      TaskObserver.Observe(A_0.Invoke());
      return AsyncBridge.CompletedTask;
    }
    finally
    {
      this.Leave(true);
    }
  }

  internal override System.Threading.Tasks.Task BeginAsync(UiJob.EnterMode A_0)
  {
    this.Enter(A_0);
    return AsyncBridge.CompletedTask;
  }

  internal override async System.Threading.Tasks.Task EndAsync()
  {
    // Completion with the manager happens only when the outermost level ends, before the depth is
    // decremented.
    if (this.Depth == 1)
      await this.Manager().CompleteAsync((UiJob) this, true, true);
    this.Leave(false);
  }
}
