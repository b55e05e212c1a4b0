using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Commands;

/// <summary>
/// The workbook-set controller: the host creates one for its workbook set with its platform
/// services and dialogs. It owns the command manager, the validator, the windows and the queue of
/// pending edits, and runs UI jobs.
/// </summary>
internal abstract class WorkbookControllerBase : IDisposable, IWorkbookLock
{
    /// <summary>
    /// The buttons of a message; Warning is OK and Cancel under a warning. Confirmations name
    /// them ConfirmationKind or ConfirmationButtons.
    /// </summary>
    internal enum MessageButtons { Ok, OkCancel, YesNo, YesNoCancel, Warning, OKCancel = OkCancel }

    private static readonly Dictionary<IWorkbookSet, WorkbookCloser> controllers = new Dictionary<IWorkbookSet, WorkbookCloser>();

    private readonly IWorkbookSet workbookSet;
    private readonly IPlatformServices platform;
    private readonly IDialogService dialogs;
    private readonly CommandManager commandManager;
    private readonly List<CellFormat> windows = new List<CellFormat>();
    private readonly SelectionEditorBase editor;
    private CellFormat activeWindow;
    private bool promptsOnClose = true;
    private bool ownsWorkbookSet = true;
    private readonly Thread ownerThread = Thread.CurrentThread;

    protected readonly LinkedList<IRange> trackedRanges = new LinkedList<IRange>();
    protected readonly PendingEdit.Queue pendingEdits = new PendingEdit.Queue();
    private readonly List<PendingEdit> deferredEdits = new List<PendingEdit>();
    protected static readonly PendingEdit IdleEdit = new PendingEdit(null);
    protected int processingDepth;
    protected bool refreshRequested;
    protected ViewHost activeHost;
    protected bool activeHostRemoved;
    protected string pendingPasswordPath;
    protected bool IsBusy;

    protected WorkbookControllerBase(IWorkbookSet workbookSet, IPlatformServices platform, IDialogService dialogs)
    {
        this.workbookSet = workbookSet;
        this.platform = platform;
        this.dialogs = dialogs;
        commandManager = new CommandManager(platform, new CommandState((WorkbookCloser)this));
        editor = new EditController((WorkbookCloser)this);
        lock (controllers)
            controllers[workbookSet] = (WorkbookCloser)this;
    }

    /// <summary>
    /// The controller of the workbook set; with create, a set that has none gets one without host
    /// services, so its commands run but it has no clipboard or dialogs.
    /// </summary>
    internal static WorkbookCloser Get(IWorkbookSet workbookSet, bool create)
    {
        lock (controllers)
        {
            if (controllers.TryGetValue(workbookSet, out WorkbookCloser controller) || !create)
                return controller;
        }
        return new WorkbookCloser(workbookSet, null, null);
    }

    internal IWorkbookSet WorkbookSet { get { return workbookSet; } }

    internal CommandManager GetCommandManager() { return commandManager; }

    internal CommandManager GetCommandService() { return commandManager; }

    internal IPlatformServices Clipboard() { return platform; }

    internal SelectionEditorBase Editor() { return editor; }

    internal IWorkbooks GetWorkbooks() { return workbookSet.Workbooks; }

    internal CellFormat ActiveWindow { get { return activeWindow; } }

    internal bool PromptsOnClose() { return promptsOnClose && dialogs != null; }

    internal void SetPromptsOnClose(bool value) { promptsOnClose = value; }

    /// <summary>
    /// False when the host shares the workbook set with others, so closing removes a workbook from
    /// a shared set.
    /// </summary>
    internal bool OwnsWorkbookSet() { return ownsWorkbookSet; }

    internal void SetOwnsWorkbookSet(bool value) { ownsWorkbookSet = value; }

    internal EngineMessages GetMessages() { return EngineMessages.Instance; }

    /// <summary>
    /// Runs the work in a new UI job for the active window and returns its result.
    /// </summary>
    internal T RunAndWait<T>(UiJob.UIPriority priority, Func<UiJob, T> work)
    {
        return work(new UiJob(false, activeWindow, (WorkbookCloser)this));
    }

    // ---- Dialogs, through the host's dialog service.

    internal Task<MessageResult> ShowMessageAsync(UiJob job, string message, MessageButtons buttons)
    {
        return Task.FromResult(dialogs.ShowMessage(message, buttons));
    }

    /// <summary>
    /// Asks for text until the validator accepts it or the user cancels.
    /// </summary>
    internal async Task<Tuple<MessageResult, string>> PromptForTextAsync(UiJob job, object owner, PasswordValidator validator, string prompt, bool multiline)
    {
        while (true)
        {
            string text = await dialogs.PromptForTextAsync(prompt, validator != null);
            if (text == null)
                return Tuple.Create(MessageResult.Cancel, (string)null);
            if (validator == null || validator(text))
                return Tuple.Create(MessageResult.Ok, text);
        }
    }

    /// <summary>
    /// Lets the user pick a file and opens it.
    /// </summary>
    internal async Task<MessageResult> ShowOpenDialogAsync(UiJob job, OpenFileRequest request)
    {
        if (await dialogs.ShowOpenDialogAsync(request) != MessageResult.Ok)
            return MessageResult.Cancel;
        bool opened = await commandManager.ExecuteAsync(job, new WorkbookCommands.OpenWorkbook(request.GetFileName(), default(FileFormat), null, false));
        return opened ? MessageResult.Ok : MessageResult.Cancel;
    }

    /// <summary>
    /// Saves the workbook if it has changes; true when it needed no save or was written.
    /// </summary>
    internal async Task<bool> SaveWorkbookAsync(UiJob job, IWorkbook workbook, bool saveAs, bool silent)
    {
        SaveOperation operation = await new SaveOperation(workbook).SaveAsync(job);
        return operation.Succeeded();
    }

    /// <summary>
    /// Tries to open the file that waits for its password; true when the password fits.
    /// </summary>
    protected bool ValidatePassword(string password)
    {
        try
        {
            GetWorkbooks().Open(pendingPasswordPath, password);
            return true;
        }
        catch (Exception ex) when (AsyncBridge.GetMessage(ex) == GetMessages().PasswordIncorrect)
        {
            return false;
        }
    }

    // ---- Windows.

    internal WorkbookControllerBase GetWindowManager() { return this; }

    internal Task<CellFormat> CreateWindowAsync(UiJob job, IWorkbook workbook)
    {
        return Task.FromResult<CellFormat>(new WorkbookWindow((WorkbookCloser)this, workbook));
    }

    internal Task AddWindowAsync(UiJob job, CellFormat window)
    {
        windows.Add(window);
        return Task.CompletedTask;
    }

    internal Task ActivateWindowAsync(UiJob job, CellFormat window)
    {
        activeWindow = window;
        activeHost = window.GetHost() as ViewHost;
        activeHostRemoved = false;
        UpdateState();
        return Task.CompletedTask;
    }

    internal Task RemoveWindowAsync(UiJob job, CellFormat window)
    {
        windows.Remove(window);
        if (activeWindow == window)
            activeWindow = windows.Count > 0 ? windows[windows.Count - 1] : null;
        return Task.CompletedTask;
    }

    internal async Task AttachWindowAsync(UiJob job, WorkbookWindow window, bool activate)
    {
        await ((WorkbookCloser)this).ProcessSheetAsync(job, window);
        if (activate)
            await ((WorkbookCloser)this).RefreshAsync(job, window, false);
    }

    internal Task UpdateWindowAsync(UiJob job, CellFormat window)
    {
        UpdateState();
        return Task.CompletedTask;
    }

    /// <summary>
    /// The window of the workbook; with create, one is made and attached when it has none.
    /// </summary>
    internal async Task<WorkbookWindow> GetWindowAsync(UiJob job, IWorkbook workbook, bool create)
    {
        foreach (CellFormat window in windows)
            if (window.Workbook() == workbook)
                return (WorkbookWindow)window;
        return create ? await ((WorkbookCloser)this).ApplyResultAsync(job, workbook, true) : null;
    }

    /// <summary>
    /// Marks the validator for reloading after a change of window, selection or contents.
    /// </summary>
    internal void UpdateState()
    {
        commandManager.ActiveValidator.MarkRefreshPending();
    }

    // ---- The tracker of selected ranges, offered in the Name box.

    internal bool HasTracker() { return true; }

    internal WorkbookControllerBase GetTracker() { return this; }

    internal void Reset() { trackedRanges.Clear(); }

    /// <summary>
    /// Remembers the window's selection, most recent last, once each.
    /// </summary>
    internal void Track(CellFormat window)
    {
        IRange selection = window.Selection();
        if (selection == null)
            return;
        foreach (IRange range in trackedRanges)
            if (range.Worksheet == selection.Worksheet && range.Address == selection.Address)
                return;
        trackedRanges.AddLast(selection);
    }

    // ---- Pending edits.

    internal PendingEdit CreateEdit(object target) { return new PendingEdit(target); }

    /// <summary>
    /// Queues an edit; one queued while edits are being processed waits for the next refill.
    /// </summary>
    internal void QueueEdit(PendingEdit edit)
    {
        lock (this)
        {
            if (processingDepth > 0)
                deferredEdits.Add(edit);
            else
                pendingEdits.Add(edit);
            IsBusy = true;
        }
    }

    internal bool RefillPendingEdits()
    {
        foreach (PendingEdit edit in deferredEdits)
            pendingEdits.Add(edit);
        bool refilled = deferredEdits.Count > 0;
        deferredEdits.Clear();
        return refilled;
    }

    internal bool HasPendingWork() { return deferredEdits.Count > 0 || refreshRequested; }

    internal bool ShouldRepeat(bool refill) { return refill && HasPendingWork(); }

    /// <summary>
    /// Applies an edit's value to its target; the idle edit brings the validator up to date.
    /// </summary>
    internal Task ProcessEditAsync(UiJob job, PendingEdit edit)
    {
        if (edit == IdleEdit)
            refreshRequested = false;
        else
            edit.Apply();
        UpdateState();
        return Task.CompletedTask;
    }

    internal void CommitEdit(SelectionEditorBase editor) { editor.Commit(); }

    // ---- Jobs and the workbook lock.

    internal Task RunAsync(UiJob job)
    {
        IsBusy = true;
        return Task.CompletedTask;
    }

    internal Task CompleteAsync(UiJob job, bool refill, bool repeat)
    {
        return ((WorkbookCloser)this).ReleaseLockAsync(job, refill, repeat);
    }

    /// <summary>
    /// Checks that the controller is used from the thread that created it.
    /// </summary>
    internal void Touch()
    {
        if (Thread.CurrentThread != ownerThread)
            throw new InvalidOperationException("The workbook controller was used from another thread.");
    }

    internal void EnterLock() { Monitor.Enter(workbookSet); }

    internal void ExitLock() { Monitor.Exit(workbookSet); }

    bool IWorkbookLock.IsEditing() { return editor.IsEditing(); }

    void IWorkbookLock.EnterRead() { EnterLock(); }

    void IWorkbookLock.ExitRead() { ExitLock(); }

    CellFormat IWorkbookLock.CurrentFormat() { return activeWindow; }

    public virtual void Dispose()
    {
        lock (controllers)
        {
            if (controllers.TryGetValue(workbookSet, out WorkbookCloser controller) && controller == this)
                controllers.Remove(workbookSet);
        }
        commandManager.Dispose();
    }

    /// <summary>
    /// Asks for a password until the validator accepts it or the user cancels; job is the job
    /// the prompt runs in, owner the window that owns it.
    /// </summary>
    internal Task<Tuple<MessageResult, string>> ShowPasswordAsync(object job, object owner, PasswordValidator validator, string prompt, bool multiline)
    {
        return PromptForTextAsync(job as UiJob, owner, validator, prompt, multiline);
    }

    // ---- Range commands: the sort history and the data validation prompt.

    private SortHistory sortHistory;

    internal SortHistory SortHistory() { return sortHistory ??= new SortHistory((WorkbookCloser)this); }

    /// <summary>
    /// Shows the failure through the host's dialogs and keeps the answer on it.
    /// </summary>
    internal async Task ShowDialogAsync(EntryFailure request)
    {
        request.SetResult(await dialogs.ShowDialogAsync(request));
    }

    // ---- What the text editors ask of the host's dialogs.

    internal bool HasDialogs() { return dialogs != null; }

    internal void Beep() { dialogs?.Beep(); }

    internal void ShowError(string message) { dialogs?.ShowError(message); }

    // ---- What the views ask of the controller.

    private ViewStyle style;

    internal ViewStyle GetStyle() { return style ??= new ViewStyle(this); }

    /// <summary>
    /// Works off the pending edits.
    /// </summary>
    internal Task ApplyPendingAsync(UiJob job) { return ((WorkbookCloser)this).ReleaseLockAsync(job, true, false); }

    /// <summary>
    /// Activates the active window again and brings it up to date.
    /// </summary>
    internal Task RefreshAsync(UiJob job) { return ((WorkbookCloser)this).RefreshAsync(job, (WorkbookWindow)activeWindow, false); }

    // ---- The dialogs of the selection that the menus open, through the host's dialog service.

    internal void ShowRangeDialog(object parent, object target, string page, bool modal, bool applyImmediately) { dialogs.ShowDialog("Range", parent, target, page, modal, applyImmediately); }

    internal void ShowChartDialog(object parent, object target, string page, bool modal, bool applyImmediately) { dialogs.ShowDialog("Chart", parent, target, page, modal, applyImmediately); }

    internal void ShowShapeDialog(object parent, object target, string page, bool modal, bool applyImmediately) { dialogs.ShowDialog("Shape", parent, target, page, modal, applyImmediately); }

    internal void ShowSheetDialog(object parent, object target, string page, bool modal, bool applyImmediately) { dialogs.ShowDialog("Sheet", parent, target, page, modal, applyImmediately); }

    // ---- What the form controls ask: their failures are shown, their values formatted as the set's culture does.

    internal Task HandleError(UiJob job, Exception exception)
    {
        dialogs?.ShowError(AsyncBridge.GetMessage(exception));
        return Task.CompletedTask;
    }

    internal System.Globalization.NumberFormatInfo GetFormatInfo() { return workbookSet.Culture.NumberFormat; }
}

/// <summary>
/// A dialog's answer; prompts and confirmations name it PromptResult or ConfirmationResult.
/// </summary>
internal enum MessageResult { Ok, Cancel, Yes, No, Accepted = Ok, OK = Ok }

/// <summary>
/// Checks a password typed in a prompt.
/// </summary>
internal delegate bool PasswordValidator(string password);

/// <summary>
/// The workbook lock that the validator reads under.
/// </summary>
internal interface IWorkbookLock
{
    bool IsEditing();
    void EnterRead();
    void ExitRead();
    CellFormat CurrentFormat();
}
