/*
 * Supplies the host services a WorkbookCloser needs and wires them into a TestSession.
 * TestPlatform keeps the clipboard in memory by format and records print commands instead of
 * printing. TestDialogs answers from queues the caller fills and records every message and prompt
 * it shows. TestSession builds a workbook set with one workbook, passes both services to the
 * closer and runs every command through the closer's command manager with one UiJob, so undo after
 * a Run uses the same manager.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Commands;
using SpreadsheetGear.Printing;

// The clipboard is one for the process, as the host's is, so tests that use it must not run at once.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The host's part for the tests: an in-memory clipboard and a print command that records what it
/// printed.
/// </summary>
internal sealed class TestPlatform : IPlatformServices
{
    /// <summary>
    /// Data keyed by format. Writing a format replaces what was there, and reading a missing one
    /// gives null.
    /// </summary>
    internal readonly Dictionary<string, object> Clipboard = new Dictionary<string, object>();
    /// <summary>
    /// Text from the last WriteData, whatever its format, read back by ReadTextAsync.
    /// </summary>
    internal string ClipboardText;
    /// <summary>
    /// Returned by IsApp; it can be set to false.
    /// </summary>
    internal bool App = true;
    /// <summary>
    /// Every print command that executed, in order.
    /// </summary>
    internal readonly List<TestPrintCommand> Printed = new List<TestPrintCommand>();

    public bool IsPrintingSupported => true;
    public bool IsPrintPreviewSupported => true;
    public bool ShowsPrintDialog => false;
    public Command CreatePrintCommand(ISheet sheet, PrintWhat printWhat, bool printPreview, bool showPrintDialog) => new TestPrintCommand(this, sheet, printWhat, printPreview, showPrintDialog);
    public Command CreatePrintCommand(ICollection<IPrintable> printables, bool printPreview, bool showPrintDialog) => new TestPrintCommand(this, printables, printPreview, showPrintDialog);
    public bool IsApp() => App;
    /// <summary>
    /// The platform itself serves as the dispatcher object.
    /// </summary>
    public object GetDispatcher() => this;
    public void Reset() { }
    public void Flush() { }
    public Task<object> ReadDataAsync(string format) => Task.FromResult(ReadData(format));
    public object ReadData(string format) => Clipboard.TryGetValue(format, out object data) ? data : null;
    public Task<string> ReadTextAsync() => Task.FromResult(ClipboardText);
    public void WriteData(object data, string format, string text) { Clipboard[format] = data; ClipboardText = text; }
}

/// <summary>
/// The host's dialogs for the tests: answers queued by the test, messages and prompts recorded.
/// </summary>
internal sealed class TestDialogs : IDialogService
{
    /// <summary>
    /// One answer per ShowMessage or ShowDialog. Dequeue on an empty queue throws
    /// InvalidOperationException, so an answer must be queued for every message expected.
    /// </summary>
    internal readonly Queue<MessageResult> Answers = new Queue<MessageResult>();
    /// <summary>
    /// Typed texts for prompts; once the queue is empty, a prompt gets null.
    /// </summary>
    internal readonly Queue<string> Texts = new Queue<string>();
    /// <summary>
    /// Messages, errors and prompts, in the order they were shown.
    /// </summary>
    internal readonly List<string> Shown = new List<string>();
    /// <summary>
    /// The file the open dialog returns; null makes it answer Cancel.
    /// </summary>
    internal string PickedFile;
    internal readonly List<(string Kind, object Target, bool Modal)> Opened = new List<(string, object, bool)>();

    /// <summary>
    /// Gives a zero default size for every control type.
    /// </summary>
    public void GetDefaultSize(SpreadsheetGear.Shapes.FormControlType controlType, out double width, out double height) { width = height = 0; }
    public void ShowHelp(object context) { }
    public Task<MessageResult> ShowDialogAsync(EntryFailure request) => Task.FromResult(ShowDialog(request));
    public MessageResult ShowMessage(string message, WorkbookControllerBase.MessageButtons kind) { Shown.Add(message); return Answers.Dequeue(); }
    public void ShowError(string message) => Shown.Add(message);
    public void Beep() { }
    /// <summary>
    /// An entry failure is shown as a message with OK and Cancel, so it is recorded and takes a
    /// queued answer.
    /// </summary>
    public MessageResult ShowDialog(EntryFailure request) => ShowMessage(request.Message, WorkbookControllerBase.MessageButtons.OkCancel);
    public Task<string> PromptForTextAsync(string prompt, bool password) { Shown.Add(prompt); return Task.FromResult(Texts.Count > 0 ? Texts.Dequeue() : null); }
    public Task<MessageResult> ShowOpenDialogAsync(OpenFileRequest request)
    {
        // The name is set even when it is null, before the result is chosen.
        request.SetFileName(PickedFile);
        return Task.FromResult(PickedFile != null ? MessageResult.Ok : MessageResult.Cancel);
    }
    /// <summary>
    /// Records the kind, target and modal flag; the page and the apply flag are dropped.
    /// </summary>
    public void ShowDialog(string kind, object parent, object target, string page, bool modal, bool applyImmediately) => Opened.Add((kind, target, modal));
}

internal sealed class TestPrintCommand : CommandPrint
{
    private readonly TestPlatform host;
    internal TestPrintCommand(TestPlatform host, ISheet sheet, PrintWhat printWhat, bool preview, bool dialog) : base(sheet, printWhat, preview, dialog) { this.host = host; }
    internal TestPrintCommand(TestPlatform host, ICollection<IPrintable> printables, bool preview, bool dialog) : base(printables, preview, dialog) { this.host = host; }
    /// <summary>
    /// Records itself on the platform and reports success without printing.
    /// </summary>
    protected override bool Execute() { host.Printed.Add(this); return true; }
}

/// <summary>
/// A workbook set with one workbook, its controller and a modal job, as a host sets them up.
/// </summary>
internal sealed class TestSession
{
    internal readonly TestPlatform Platform = new TestPlatform();
    internal readonly TestDialogs Dialogs = new TestDialogs();
    internal readonly IWorkbook Workbook;
    internal readonly IWorksheet Sheet;
    internal readonly WorkbookCloser Closer;
    internal readonly UiJob Job;

    internal TestSession()
    {
        IWorkbookSet set = Factory.GetWorkbookSet();
        Workbook = set.Workbooks.Add();
        Sheet = Workbook.Worksheets[0];
        Closer = new WorkbookCloser(set, Platform, Dialogs);
        // Every Run below uses this one job, which carries the closer.
        Job = new UiJob(true, null, Closer);
    }

    internal CommandManager Commands => Closer.GetCommandManager();
    /// <summary>
    /// Addresses are on the first worksheet, as in s["A1:B10"].
    /// </summary>
    internal IRange this[string address] => Sheet.Cells[address];
    /// <summary>
    /// Returns the command manager's result, which is false when a command stops before completing.
    /// </summary>
    internal Task<bool> Run(Command command) => Commands.ExecuteAsync(Job, command);
}
