// Stand-in for the workbook engine, which can't be had: sheets other than worksheets (plain in-memory objects, each
// in its place in the workbook's one tab order) deleted, copied and moved, and chart-sheet protection.
using System;
using System.Collections.Generic;
using System.Linq;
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

    // Every sheet in tab order: the worksheets in ClosedXML's order, and each other sheet after as many worksheets as
    // its slot says.
    internal List<ISheet> Tabs()
    {
        List<ISheet> tabs = SheetList().ToList<ISheet>();
        int worksheets = tabs.Count;
        for (int i = 0; i < PlainSheets.Count; i++) tabs.Insert(Math.Min(PlainSheets[i].Slot, worksheets) + i, PlainSheets[i]);
        return tabs;
    }

    // Puts a sheet of this workbook before or after another in tab order; the worksheets take their ClosedXML
    // positions from it, the other sheets their slots.
    internal void Place(ISheet sheet, ISheet next, bool after)
    {
        if (sheet == next) return;
        List<ISheet> tabs = Tabs();
        tabs.Remove(sheet);
        tabs.Insert(tabs.IndexOf(next) + (after ? 1 : 0), sheet);
        PlainSheets.Clear();
        int worksheets = 0;
        foreach (ISheet s in tabs)
            if (s is RangeAdapter worksheet) worksheet.Xl.Position = ++worksheets;
            else { ((PlainSheet)s).Slot = worksheets; PlainSheets.Add((PlainSheet)s); }
        IsModified = true;
    }

    // The name if no sheet has it, else the first free "name (n)".
    internal string FreeName(string name)
    {
        string free = name;
        for (int n = 2; Sheets[free] != null; n++) free = name + " (" + n + ")";
        return free;
    }
}

// The sheets of a workbook in tab order.
internal sealed class SheetTabs : ISheets
{
    readonly StreamingWorkbook book;
    internal SheetTabs(StreamingWorkbook book) { this.book = book; }

    public int Count => book.Worksheets.Count + book.PlainSheets.Count;
    public ISheet this[int index] => book.Tabs()[index];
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
        target.Place(copy, sheet, after);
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
        book.Place(this, sheet, after);
        return this;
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
