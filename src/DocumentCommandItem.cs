/*
 * Adapts a document to pointer commands: the item is enabled only while the document isn't
 * read-only, and it handles only input the document supports. On press it runs the base command,
 * then remembers the pane under the pointer. Its properties derive pane, range, sheet and metrics
 * from the document on each read, while the runner, window and refresh go through the document
 * cast to its worksheet target.
 */
using System.Threading.Tasks;
using CommandRunner = SheetJobRunner;
using TextMetrics = DeviceScale;
using WorkbookDocument = WorksheetTarget;

abstract partial class DocumentCommandItem : PointerState
{
    private Document _document;
    /// <summary>
    /// Set only by PressAsync, so it is null until a press completes.
    /// </summary>
    private Pane _pressedPane;

    internal DocumentCommandItem(GridInteraction host, Document document) : base(host)
    {
        _document = document;
    }

    override internal bool IsEnabled { get => !Document.IsReadOnly(); }

    override async internal Task<PointerState> PressAsync(UiJob job, PointerInput state)
    {
        PointerState result = await AsyncBridge.RunAsync<PointerState>(job, base.PressAsync(job, state));
        // Recorded only after the base command completes; if it throws, the previously pressed pane
        // stays.
        _pressedPane = Parent;
        return result;
    }

    /// <summary>
    /// GetState scales by the pointer pane's metrics and GetBookState by Book's; both read
    /// GetPaneAtPointer, so the two results agree unless the pointer pane changes between calls.
    /// </summary>
    override internal PointerInput GetState(PointerInput state) =>
        UiUtility.ScaleLayout(Metrics, state);
    internal PointerInput GetBookState(PointerInput state) =>
        UiUtility.ScaleLayout(Book.GetTextMetrics(), state);

    override internal bool CanHandle(PointerInput state) =>
        Document.Supports(state);

    /// <summary>
    /// Each getter queries the document again on every access; only PressedPane is stored.
    /// </summary>
    internal string Formula { get => Document.AppContext().ActiveCell()?.Formula; }
    internal CellRangeInfo Target { get => Parent.GetRangeInfo(); }
    internal Pane PressedPane { get => _pressedPane; }
    /// <summary>
    /// Book and Parent return the same pointer pane; successive reads can differ if the pointer has
    /// moved.
    /// </summary>
    internal Pane Book { get => Document.GetPaneAtPointer(); }
    internal Pane Parent { get => Document.GetPaneAtPointer(); }
    internal PixelRect Area { get => Parent.Bounds(); }
    internal SpreadsheetGear.IRange Range { get => Document.AppContext().Selection(); }
    internal TextMetrics Metrics { get => Parent.GetTextMetrics(); }
    internal BorderStyle Layout { get => Parent.GetLayout(); }
    internal InvalidationState Options { get => Document.ActiveRange(); }
    internal ResultLoader Loader { get => Parent.GetContent().GetHitTester(); }
    internal WorkbookWindow Window { get => ((WorkbookDocument)Document).GetWindow(); }
    internal SpreadsheetGear.IWorksheet Worksheet { get => (SpreadsheetGear.IWorksheet)Document.ActiveSheet(); }
    internal RangeAdapter Adapter { get => Document.GetWorksheet(); }
    internal SpreadsheetGear.IWorksheet ActiveWorksheet { get => Window.Worksheet(); }
    internal Document Document { get => _document; }

    /// <summary>
    /// These casts assume the document is a WorksheetTarget; any other document fails the cast.
    /// </summary>
    internal CommandRunner GetRunner() => ((WorkbookDocument)Document).GetRunner();
    internal void Refresh() => ((WorkbookDocument)Document).Refresh();
}
