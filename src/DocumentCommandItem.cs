using System.Threading.Tasks;

abstract class DocumentCommandItem : UiItem
{
    private Document _document;
    private SheetNode _cachedCell;

    internal DocumentCommandItem(ViewHost host, Document document) : base(host)
    {
        _document = document;
    }

    /// <summary>
    /// Read-only documents disable the item.
    /// </summary>
    override internal bool IsEnabled { get => !Document.IsReadOnly(); }

    override async internal Task<UiItem> ExecuteAsync(UiJob job, CommandState state)
    {
        UiItem result = await AsyncBridge.RunAsync<UiItem>(job, base.ExecuteAsync(job, state));
        // Recorded only after the base command completes; if it throws, the previously cached cell
        // stays.
        _cachedCell = Parent;
        return result;
    }

    override internal CommandState GetState(CommandState state) =>
        DialogNames.Resolve(Function, state);
    /// <summary>
    /// Resolves like GetState, but from the book's text metrics rather than the parent's.
    /// </summary>
    internal CommandState GetBookState(CommandState state) =>
        DialogNames.Resolve(Book.GetTextMetrics(), state);

    override internal bool CanHandle(CommandState state) =>
        Document.Supports(state);

    /// <summary>
    /// Each getter queries the document again on every access; only CachedCell is stored.
    /// </summary>
    internal FormulaInfo Formula { get => Document.GetFormula(); }
    internal CellRangeInfo Target { get => Parent.GetTarget(); }
    internal SheetNode CachedCell { get => _cachedCell; }
    internal SheetNode Book { get => Document.GetBook(); }
    internal SheetNode Parent { get => Document.GetParent(); }
    internal Area Area { get => Parent.GetArea(); }
    internal SpreadsheetGear.IRange Range { get => Document.GetRange(); }
    internal TextMetrics Function { get => Parent.GetTextMetrics(); }
    internal BorderStyle Arguments { get => Parent.GetBorderStyle(); }
    internal ShapeView Options { get => Document.GetShapeView(); }
    internal ResultLoader Loader { get => Parent.GetContent().GetLoader(); }
    /// <summary>
    /// Requires the document to be a WorkbookDocument; any other type throws InvalidCastException
    /// here, in GetRunner and in Refresh.
    /// </summary>
    internal WorkbookWindow Window { get => ((WorkbookDocument)Document).GetWindow(); }
    internal SpreadsheetGear.IWorksheet Worksheet { get => Document.GetWorksheet(); }
    internal RangeAdapter Adapter { get => Document.GetRangeAdapter(); }
    internal SpreadsheetGear.IWorksheet ActiveWorksheet { get => Window.GetActiveWorksheet(); }
    internal Document Document { get => _document; }

    internal CommandRunner GetRunner() => ((WorkbookDocument)Document).GetRunner();
    internal void Refresh() => ((WorkbookDocument)Document).Refresh();
}
