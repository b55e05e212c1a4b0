// Stand-in for the workbook engine, which can't be had: chart sheets, plain in-memory objects that their workbook keeps after its worksheets in tab order.
using System;
using System.Collections.Generic;
using ClosedXML.Excel;
using SpreadsheetGear;
using SpreadsheetGear.Charts;
using SpreadsheetGear.Shapes;

public partial class StreamingWorkbook
{
    internal readonly List<ChartSheetImpl> ChartSheets = new List<ChartSheetImpl>();
    internal ChartSheetImpl ActiveChartSheet;

    // Adds an empty chart sheet after the other sheets.
    internal IChartSheet AddChartSheet(string name)
    {
        var sheet = new ChartSheetImpl(this, name);
        ChartSheets.Add(sheet);
        IsModified = true;
        return sheet;
    }

    internal void Activate(ChartSheetImpl sheet)
    {
        foreach (IXLWorksheet ws in Xl.Worksheets) ws.TabActive = ws.TabSelected = false;
        ActiveChartSheet = sheet;
    }

    // The name if no sheet has it, else the first free "name (n)".
    internal string FreeName(string name)
    {
        string free = name;
        for (int n = 2; Sheets[free] != null; n++) free = name + " (" + n + ")";
        return free;
    }
}

// The sheets of a workbook in tab order: its worksheets, then its chart sheets.
internal sealed class SheetTabs : ISheets
{
    readonly StreamingWorkbook book;
    internal SheetTabs(StreamingWorkbook book) { this.book = book; }

    public int Count => book.Worksheets.Count + book.ChartSheets.Count;
    public ISheet this[int index] => index < book.Worksheets.Count ? book.Worksheets[index] : book.ChartSheets[index - book.Worksheets.Count];
    public ISheet this[string name] => (ISheet)book.Worksheets[name] ?? book.ChartSheets.Find(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
}

// A sheet that holds one chart; its protection has an optional password.
public sealed class ChartSheetImpl : IChartSheet
{
    readonly StreamingWorkbook book;
    readonly ChartImpl chart;
    string name;
    string password;
    SheetVisibility visible;

    internal ChartSheetImpl(StreamingWorkbook book, string name)
    {
        this.book = book;
        this.name = name;
        chart = new ChartImpl(this);
    }

    public string Name { get => name; set { name = value; book.IsModified = true; } }
    public int Index => book.Worksheets.Count + book.ChartSheets.IndexOf(this);
    public IWorkbook Workbook => book;
    public SheetVisibility Visible { get => visible; set { visible = value; book.IsModified = true; } }
    public IChart Chart => chart;
    public IChartSheetWindowInfo WindowInfo { get; } = new WindowInfoImpl();
    public bool ProtectContents { get; private set; }
    public bool ProtectDrawingObjects { get; private set; }

    public void Select() => book.Activate(this);

    // User-interface-only protection is not kept by the stand-in.
    public void Protect(string password, bool drawingObjects, bool contents, bool userInterfaceOnly)
    {
        this.password = password;
        ProtectDrawingObjects = drawingObjects;
        ProtectContents = contents;
        book.IsModified = true;
    }

    public void Unprotect(string password)
    {
        if (!string.IsNullOrEmpty(this.password) && password != this.password)
            throw new UnauthorizedAccessException(EngineMessages.Instance.PasswordIncorrect);
        this.password = null;
        ProtectDrawingObjects = ProtectContents = false;
        book.IsModified = true;
    }

    public void Delete()
    {
        book.ChartSheets.Remove(this);
        if (book.ActiveChartSheet == this) book.ActiveChartSheet = null;
        book.IsModified = true;
    }

    public ISheet CopyBefore(ISheet sheet) => CopyTo(sheet, false);
    public ISheet CopyAfter(ISheet sheet) => CopyTo(sheet, true);
    public ISheet MoveBefore(ISheet sheet) => MoveTo(sheet, false);
    public ISheet MoveAfter(ISheet sheet) => MoveTo(sheet, true);

    ChartSheetImpl CopyTo(ISheet sheet, bool after)
    {
        var target = (StreamingWorkbook)sheet.Workbook;
        var copy = new ChartSheetImpl(target, target.FreeName(name)) { password = password, visible = visible, ProtectContents = ProtectContents, ProtectDrawingObjects = ProtectDrawingObjects };
        copy.chart.ProtectSelection = chart.ProtectSelection;
        copy.chart.ProtectData = chart.ProtectData;
        copy.chart.ProtectFormatting = chart.ProtectFormatting;
        copy.Place(sheet, after);
        return copy;
    }

    // A chart sheet moved to another workbook is copied there and deleted here.
    ISheet MoveTo(ISheet sheet, bool after)
    {
        if (sheet == this) return this;
        if (sheet.Workbook != book)
        {
            ChartSheetImpl moved = CopyTo(sheet, after);
            Delete();
            return moved;
        }
        book.ChartSheets.Remove(this);
        Place(sheet, after);
        return this;
    }

    // Next to a chart sheet, or first among the chart sheets when the given sheet is a worksheet.
    void Place(ISheet sheet, bool after)
    {
        var target = (StreamingWorkbook)sheet.Workbook;
        int index = sheet is ChartSheetImpl next ? target.ChartSheets.IndexOf(next) + (after ? 1 : 0) : 0;
        target.ChartSheets.Insert(index, this);
        target.IsModified = true;
    }

    sealed class WindowInfoImpl : IChartSheetWindowInfo
    {
        public IShapeRange ShapeSelection { get; set; }
    }
}
