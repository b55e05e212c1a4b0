// Stand-in for the workbook engine, which can't be had: the workbook, over a ClosedXML XLWorkbook.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using SpreadsheetGear;

public partial class StreamingWorkbook : IWorkbook
{
    readonly WorkbookSetImpl set;
    readonly Dictionary<IXLWorksheet, RangeAdapter> adapters = new Dictionary<IXLWorksheet, RangeAdapter>();
    readonly SheetsImpl sheets;
    string fullName;

    internal StreamingWorkbook(WorkbookSetImpl set, XLWorkbook xl, string fullName)
    {
        this.set = set;
        Xl = xl;
        this.fullName = fullName;
        sheets = new SheetsImpl(this);
        ImagesLockedWhileSaving = new ImageLockState(null);
        // An AutoFilter read from the file gets its drop-down buttons, which leave the workbook unchanged.
        foreach (RangeAdapter sheet in SheetList()) sheet.PlaceFilterButtons();
        IsModified = false;
    }

    internal XLWorkbook Xl { get; }
    internal WorkbookSetImpl Set => set;
    internal bool IsOpen => !set.IsDisposed && set.GetWorkbooks().Contains(this);

    public string FullName
    {
        get => fullName;
        set => fullName = value ?? "";
    }
    public string Name => Path.GetFileName(fullName);
    public IWorkbookSet WorkbookSet => set;
    public IWorksheets Worksheets => sheets;
    public ISheets Sheets => new SheetTabs(this);
    public bool IsModified { get; set; }
    public DisplayDrawingObjects DisplayDrawingObjects { get; set; }
    public IColors Colors { get; } = new ColorsImpl();
    public FileFormat NativeFileFormat { get; private set; } = FileFormat.OpenXMLWorkbook;
    public bool DuplicatingForClipboard { get; set; }

    internal RangeAdapter Adapter(IXLWorksheet ws)
    {
        if (!adapters.TryGetValue(ws, out RangeAdapter adapter))
            adapters[ws] = adapter = new RangeAdapter(this, ws);
        return adapter;
    }

    internal List<RangeAdapter> SheetList() => Xl.Worksheets.OrderBy(w => w.Position).Select(Adapter).ToList();

    public ISheet ActiveSheet => (ISheet)activePlain ?? ActiveWorksheet;
    public IWorksheet ActiveWorksheet
    {
        get
        {
            List<RangeAdapter> all = SheetList();
            return all.Find(a => a.Xl.TabActive) ?? all.Find(a => a.Visible == SheetVisibility.Visible) ?? all.FirstOrDefault();
        }
    }

    internal void Activate(RangeAdapter sheet)
    {
        foreach (IXLWorksheet ws in Xl.Worksheets) ws.TabActive = ws.TabSelected = ws == sheet.Xl;
        OnActivated(sheet);
    }

    public INames Names => new NamesImpl(this);

    public bool ProtectStructure => ((IXLWorkbook)Xl).Protection.IsProtected && !((IXLWorkbook)Xl).Protection.AllowedElements.HasFlag(XLWorkbookProtectionElements.Structure);

    public void Protect(string password)
    {
        if (string.IsNullOrEmpty(password)) Xl.Protect(XLProtectionAlgorithm.Algorithm.SHA512, XLWorkbookProtectionElements.Windows);
        else Xl.Protect(password, XLProtectionAlgorithm.Algorithm.SHA512, XLWorkbookProtectionElements.Windows);
        IsModified = true;
    }

    public void Save() => SaveAs(fullName, NativeFileFormat);

    public void SaveAs(string path, FileFormat format)
    {
        using (var file = File.Create(path)) Write(file);
        fullName = Path.GetFullPath(path);
        NativeFileFormat = format;
        IsModified = false;
    }

    /// <summary>
    /// The format argument is ignored here, so the stream always gets xlsx, while SpreadsheetGear
    /// writes the stream in the format asked for.
    /// </summary>
    public void SaveToStream(Stream stream, FileFormat format) => Write(stream);

    // Every file format is written as xlsx. A duplicate for the clipboard, or a set that never recalculates,
    // keeps the formula results it holds as they are (ClosedXML leaves them out unless it recalculates, so they are put in after).
    // ClosedXML keeps the stream it saved to as the source of its next save, so it saves into a buffer of
    // its own that stays open.
    void Write(Stream stream)
    {
        var package = new MemoryStream();
        if (!DuplicatingForClipboard && !set.NeverRecalc)
        {
            Xl.SaveAs(package, new SaveOptions { EvaluateFormulasBeforeSaving = true, ValidatePackage = false });
            package.Position = 0;
            package.CopyTo(stream);
            return;
        }
        var results = Xl.Worksheets.ToDictionary(ws => ws.Name, ws => ws.CellsUsed(XLCellsUsedOptions.Contents)
            .Where(c => c.HasFormula && !c.CachedValue.IsBlank).ToDictionary(c => c.Address.ToString(), c => c.CachedValue));
        {
            Xl.SaveAs(package, new SaveOptions { EvaluateFormulasBeforeSaving = false, ValidatePackage = false });
            using (SpreadsheetDocument document = SpreadsheetDocument.Open(package, true))
                foreach (Sheet sheet in document.WorkbookPart.Workbook.Sheets.Elements<Sheet>())
                {
                    if (!results.TryGetValue(sheet.Name, out var values) || values.Count == 0) continue;
                    var part = (WorksheetPart)document.WorkbookPart.GetPartById(sheet.Id);
                    foreach (Cell cell in part.Worksheet.Descendants<Cell>())
                        if (cell.CellFormula != null && cell.CellValue == null && values.TryGetValue(cell.CellReference, out XLCellValue v))
                            WriteResult(cell, v);
                    part.Worksheet.Save();
                }
            package.Position = 0;
            package.CopyTo(stream);
        }
    }

    static void WriteResult(Cell cell, XLCellValue v)
    {
        if (v.IsBoolean) { cell.DataType = DocumentFormat.OpenXml.Spreadsheet.CellValues.Boolean; cell.CellValue = new CellValue(v.GetBoolean() ? "1" : "0"); }
        else if (v.IsText) { cell.DataType = DocumentFormat.OpenXml.Spreadsheet.CellValues.String; cell.CellValue = new CellValue(v.GetText()); }
        else if (v.IsError) { cell.DataType = DocumentFormat.OpenXml.Spreadsheet.CellValues.Error; cell.CellValue = new CellValue(v.ToString()); }
        else { cell.DataType = null; cell.CellValue = new CellValue(v.GetUnifiedNumber()); }
    }

    public void Close()
    {
        set.GetWorkbooks().Remove(this);
        Xl.Dispose();
    }

    // The images a save is asked to keep unchanged (pictures are plain in-memory objects in the stand-in).
    public sealed class ImageLockState
    {
        internal ImageLockState(ImageLock imageLock) { ShallowAccessToImagesToLock = imageLock; }
        public ImageLock ShallowAccessToImagesToLock { get; }
    }

    public ImageLockState ImagesLockedWhileSaving { get; set; }

    public void LockImagesWhileSaving(ImageStore images) =>
        ImagesLockedWhileSaving = new ImageLockState(images == null ? null : new ImageLock(images));
}

// A store of image data (the stand-in keeps each picture's image on its shape).
public sealed class ImageStore { }

public static class ImageUtil
{
    public static ImageStore Empty => new ImageStore();
}

// A lock held on the images of one store.
public sealed class ImageLock
{
    internal ImageLock(ImageStore store) { Store = store; }
    internal ImageStore Store { get; }
    public static bool NotEquals(ImageLock a, ImageLock b) => !ReferenceEquals(a?.Store, b?.Store);
}

// Access to workbook details that are not part of the public object model.
public sealed class WorkbookInternals
{
    readonly StreamingWorkbook workbook;
    WorkbookInternals(StreamingWorkbook workbook) { this.workbook = workbook; }
    public static WorkbookInternals From(IWorkbook workbook) => new WorkbookInternals((StreamingWorkbook)workbook);
    public DocumentInfo GetDocumentInfo() => new DocumentInfo(workbook);

    public sealed class DocumentInfo
    {
        readonly StreamingWorkbook workbook;
        internal DocumentInfo(StreamingWorkbook workbook) { this.workbook = workbook; }
        public void SetFullName(string fullName) => workbook.FullName = fullName;
    }
}

// The worksheets of a workbook, in tab order.
internal sealed class SheetsImpl : IWorksheets, ISheets
{
    readonly StreamingWorkbook book;
    internal SheetsImpl(StreamingWorkbook book) { this.book = book; }

    public int Count => book.Xl.Worksheets.Count;
    public IWorksheet this[int index] => book.SheetList()[index];
    public IWorksheet this[string name] => book.Xl.TryGetWorksheet(name, out IXLWorksheet ws) ? book.Adapter(ws) : null;
    ISheet ISheets.this[int index] => this[index];
    ISheet ISheets.this[string name] => this[name];

    public IWorksheet Add()
    {
        int n = Count + 1;
        while (book.Xl.Worksheets.Contains("Sheet" + n)) n++;
        IXLWorksheet ws = book.Xl.AddWorksheet("Sheet" + n);
        book.IsModified = true;
        book.RaiseNamesChanged();
        return book.Adapter(ws);
    }
}

// The workbook's defined names.
internal sealed class NamesImpl : INames
{
    readonly StreamingWorkbook book;
    internal NamesImpl(StreamingWorkbook book) { this.book = book; }

    List<IXLDefinedName> All() => book.Xl.DefinedNames.Concat(book.Xl.Worksheets.SelectMany(w => w.DefinedNames)).ToList();
    public int Count => All().Count;
    public IName this[int index] => new NameImpl(book, All()[index]);

    public IName Add(string name, string refersTo)
    {
        string text = refersTo.StartsWith("=") ? refersTo.Substring(1) : refersTo;
        IXLDefinedName added = book.Xl.DefinedNames.Add(name, text);
        book.IsModified = true;
        return new NameImpl(book, added);
    }
}

internal sealed class NameImpl : IName
{
    readonly StreamingWorkbook book;
    readonly IXLDefinedName name;
    internal NameImpl(StreamingWorkbook book, IXLDefinedName name) { this.book = book; this.name = name; }

    public string Name => name.Name;
    public bool Visible => name.Visible;

    // The cells the name refers to, when they are all on one sheet of this workbook.
    public IRange RefersToRange
    {
        get
        {
            List<IXLRange> ranges = name.Ranges.ToList();
            if (ranges.Count == 0 || ranges.Any(r => r.Worksheet != ranges[0].Worksheet) || ranges[0].Worksheet.Workbook != book.Xl)
                return null;
            return new RangeAdapter.AreaCursor(book.Adapter(ranges[0].Worksheet), ranges.Select(RangeAdapter.ToArea).ToList());
        }
    }
}
