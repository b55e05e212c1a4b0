// Stand-in for the workbook engine, which can't be had: sheets other than worksheets (plain in-memory objects that
// their workbook keeps after its worksheets in tab order) deleted, copied and moved, and chart-sheet protection.
using System;
using ClosedXML.Excel;
using SpreadsheetGear;

public partial class StreamingWorkbook
{
    // Adds an empty chart sheet after the other sheets.
    internal IChartSheet AddChartSheet(string name)
    {
        var sheet = (ChartWindowHost)AddSheet(SheetType.Chart);
        sheet.Name = FreeName(name);
        return sheet;
    }

    // The name if no sheet has it, else the first free "name (n)".
    internal string FreeName(string name)
    {
        string free = name;
        for (int n = 2; Sheets[free] != null; n++) free = name + " (" + n + ")";
        return free;
    }
}

// The sheets of a workbook in tab order: its worksheets, then its other sheets.
internal sealed class SheetTabs : ISheets
{
    readonly StreamingWorkbook book;
    internal SheetTabs(StreamingWorkbook book) { this.book = book; }

    public int Count => book.Worksheets.Count + book.PlainSheets.Count;
    public ISheet this[int index] => index < book.Worksheets.Count ? book.Worksheets[index] : book.PlainSheets[index - book.Worksheets.Count];
    public ISheet this[string name] => (ISheet)book.Worksheets[name] ?? book.PlainSheets.Find(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
}

// A sheet that is no worksheet is its tab too, with the colour kept in memory.
public partial class PlainSheet : ITab
{
    int tabColor;

    public ITab Tab => this;
    int ITab.Color => tabColor;

    public override void SetColor(ColorValue color)
    {
        tabColor = color.ToArgb();
        book.IsModified = true;
    }

    public void Delete()
    {
        book.PlainSheets.Remove(this);
        book.Deactivate(this);
        book.IsModified = true;
    }

    public ISheet CopyBefore(ISheet sheet) => CopyTo(sheet, false);
    public ISheet CopyAfter(ISheet sheet) => CopyTo(sheet, true);
    public ISheet MoveBefore(ISheet sheet) => MoveTo(sheet, false);
    public ISheet MoveAfter(ISheet sheet) => MoveTo(sheet, true);

    PlainSheet CopyTo(ISheet sheet, bool after)
    {
        var target = (StreamingWorkbook)sheet.Workbook;
        PlainSheet copy = Type == SheetType.Chart ? new ChartWindowHost(target, target.FreeName(Name)) : new PlainSheet(target, target.FreeName(Name), Type);
        copy.Visible = Visible;
        copy.tabColor = tabColor;
        CopyInto(copy);
        copy.Place(sheet, after);
        return copy;
    }

    protected virtual void CopyInto(PlainSheet copy) { }

    // A sheet moved to another workbook is copied there and deleted here.
    ISheet MoveTo(ISheet sheet, bool after)
    {
        if (sheet == this) return this;
        if (sheet.Workbook != book)
        {
            PlainSheet moved = CopyTo(sheet, after);
            Delete();
            return moved;
        }
        book.PlainSheets.Remove(this);
        Place(sheet, after);
        return this;
    }

    // Next to another such sheet, or first among them when the given sheet is a worksheet.
    void Place(ISheet sheet, bool after)
    {
        var target = (StreamingWorkbook)sheet.Workbook;
        int index = sheet is PlainSheet next ? target.PlainSheets.IndexOf(next) + (after ? 1 : 0) : 0;
        target.PlainSheets.Insert(index, this);
        target.IsModified = true;
    }
}

// A chart sheet's protection has an optional password.
public sealed partial class ChartWindowHost
{
    string password;

    // User-interface-only protection is not kept by the stand-in.
    public void Protect(string password, bool drawingObjects, bool contents, bool userInterfaceOnly)
    {
        this.password = password;
        ProtectDrawingObjects = drawingObjects;
        ProtectContents = contents;
        ((StreamingWorkbook)Workbook).IsModified = true;
    }

    public void Unprotect(string password)
    {
        if (!string.IsNullOrEmpty(this.password) && password != this.password)
            throw new UnauthorizedAccessException(EngineMessages.Instance.PasswordIncorrect);
        this.password = null;
        ProtectDrawingObjects = ProtectContents = false;
        ((StreamingWorkbook)Workbook).IsModified = true;
    }

    protected override void CopyInto(PlainSheet copy)
    {
        var chartSheet = (ChartWindowHost)copy;
        chartSheet.password = password;
        chartSheet.ProtectContents = ProtectContents;
        chartSheet.ProtectDrawingObjects = ProtectDrawingObjects;
        chartSheet.chart.ProtectSelection = chart.ProtectSelection;
        chartSheet.chart.ProtectData = chart.ProtectData;
        chartSheet.chart.ProtectFormatting = chart.ProtectFormatting;
    }
}
