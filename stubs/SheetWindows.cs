// Stand-in for the workbook engine, which can't be had: sheet kinds, the windows of sheets (zoom, size with window,
// shape selection), sheets other than worksheets (chart, dialog, macro and module sheets, plain in-memory objects),
// chart sizes, and the change notices raised where these change.
using System;
using System.Collections.Generic;
using SpreadsheetGear;
using SpreadsheetGear.Charts;
using SpreadsheetGear.Shapes;

namespace SpreadsheetGear
{
    public enum SheetType { Worksheet, Chart, DialogSheet, XLMacrosheet, VBModule }
}

// The engine's implementation of a sheet, behind its public interface.
public abstract class SheetImpl
{
    public abstract ISheet AsSheet();

    // Every sheet is also its tab (TabImpl), whose colour a dialog sets.
    public abstract void SetColor(ColorValue color);

    internal void Raise(ChangeEventArgs e) => ((WorkbookSetImpl)AsSheet().Workbook.WorkbookSet).Raise(e);
}

public partial class RangeAdapter : SheetImpl
{
    public SheetType Type => SheetType.Worksheet;
    public override ISheet AsSheet() => this;

    // The window of a sheet of any kind.
    public static WorksheetWindowInfo WindowOf(ISheet sheet) => sheet is PlainSheet plain ? plain.Window : (WorksheetWindowInfo)((IWorksheet)sheet).WindowInfo;

    // The window of a sheet: the sheet it shows and its shape selection.
    public abstract class WindowInfo
    {
        readonly SheetImpl owner;
        protected WindowInfo(SheetImpl owner) { this.owner = owner; }
        public SheetImpl GetOwner() => owner;
        public ISheet Worksheet => owner.AsSheet();
        public IShapeRange ShapeSelection { get; set; }
    }

    // A sheet's window with its zoom and panes; a sheet without cells has no cell selection.
    public partial class WorksheetWindowInfo : WindowInfo, IWorksheetWindowInfo
    {
        bool sizeWithWindow;
        public WorksheetWindowInfo(SheetImpl owner) : base(owner) { }

        public ushort ZoomLevel { get; set; } = 100;
        public int Zoom => ZoomLevel;
        public bool SizeWithWindow() => sizeWithWindow;
        public void SetSizeWithWindow(bool value) => sizeWithWindow = value;

        public void SetShapeSelection(ShapeRangeImpl shapes)
        {
            ShapeSelection = shapes;
            GetOwner().Raise(ChangeEventArgs.ForWindow(WindowChangeKind.ShapeSelection, this));
        }

        public IRange RangeSelection => null;
        public IRange ActiveCell => null;
        public void SetSelection(IRange range, IRange activeCell, int activeCellIndex) => throw new InvalidOperationException("The sheet has no cells.");
        public bool FreezePanes { get; set; }
        public int SplitRows { get; set; }
        public int SplitColumns { get; set; }
        public int ScrollRow { get; set; }
        public int ScrollColumn { get; set; }
        public int SecondScrollRow { get; set; } = -1;
        public int SecondScrollColumn { get; set; } = -1;
        public int ActiveCellAreaIndex => 0;
    }
}

// A sheet that is not a worksheet; a new one comes after every sheet in tab order.
public partial class PlainSheet : SheetImpl, ISheet
{
    readonly StreamingWorkbook book;
    // How many worksheets come before it in tab order.
    internal int Slot;

    internal PlainSheet(StreamingWorkbook book, string name, SheetType type)
    {
        this.book = book;
        Name = name;
        Type = type;
        Slot = book.Worksheets.Count;
        Window = new RangeAdapter.WorksheetWindowInfo(this);
    }

    public string Name { get; set; }
    public SheetType Type { get; }
    public int Index => book.Tabs().IndexOf(this);
    public IWorkbook Workbook => book;
    public SheetVisibility Visible { get; set; }
    public RangeAdapter.WorksheetWindowInfo Window { get; }
    public void Select() => book.Activate(this);
    public override ISheet AsSheet() => this;
}

// A chart sheet: one chart filling the sheet's window.
public sealed partial class ChartWindowHost : PlainSheet, IChartSheet
{
    readonly ChartImpl chart;
    readonly WindowInfo window;

    internal ChartWindowHost(StreamingWorkbook book, string name) : base(book, name, SheetType.Chart)
    {
        chart = new ChartImpl(this);
        window = new WindowInfo(Window);
    }

    public IChart Chart => chart;
    public bool ProtectContents { get; set; }
    public bool ProtectDrawingObjects { get; set; }
    IChartSheetWindowInfo IChartSheet.WindowInfo => window;

    public sealed class WindowInfo : IChartSheetWindowInfo
    {
        readonly RangeAdapter.WorksheetWindowInfo window;
        internal WindowInfo(RangeAdapter.WorksheetWindowInfo window) { this.window = window; }
        public IShapeRange ShapeSelection => window.ShapeSelection;
        public RangeAdapter.WorksheetWindowInfo GetWorksheetWindowInfo() => window;
    }
}

public partial class StreamingWorkbook
{
    readonly List<PlainSheet> plainSheets = new List<PlainSheet>();
    PlainSheet activePlain;

    internal List<PlainSheet> PlainSheets => plainSheets;

    // Adds a sheet of another kind than a worksheet after the last sheet.
    internal PlainSheet AddSheet(SheetType type)
    {
        string name = (type == SheetType.Chart ? "Chart" : type.ToString()) + (plainSheets.Count + 1);
        PlainSheet sheet = type == SheetType.Chart ? new ChartWindowHost(this, name) : new PlainSheet(this, name, type);
        plainSheets.Add(sheet);
        IsModified = true;
        RaiseNamesChanged();
        return sheet;
    }

    // Another sheet becomes active when the active one goes.
    internal void Deactivate(PlainSheet sheet)
    {
        if (activePlain == sheet) activePlain = null;
    }

    internal void Activate(PlainSheet sheet)
    {
        activePlain = sheet;
        set.Raise(ChangeEventArgs.ForWindow(WindowChangeKind.SheetActivated, sheet.Window));
    }

    void OnActivated(RangeAdapter sheet)
    {
        activePlain = null;
        set.Raise(ChangeEventArgs.ForWindow(WindowChangeKind.SheetActivated, (RangeAdapter.WindowInfo)sheet.GetWindowInfo()));
    }

    internal void RaiseNamesChanged() => set.Raise(ChangeEventArgs.ForWorkbook(WorkbookChangeKind.Names, this));
}

public partial class ChartImpl
{
    double width = 360, height = 216;

    public Size GetChartSize() => new Size(width, height);

    // Sets the chart's size in points.
    public void SetChartSize(double width, double height)
    {
        this.width = width;
        this.height = height;
        Changed(ChartChangeKind.Area);
    }

    public ChartElement GetChartArea() => new ChartElement(ElementId.ChartArea);

    public sealed class Size
    {
        readonly double width, height;
        internal Size(double width, double height) { this.width = width; this.height = height; }
        public double Width() => width;
        public double Height() => height;
    }

    // One element of the chart: its area, plot area, legend or title.
    public sealed class ChartElement
    {
        readonly ElementId id;
        internal ChartElement(ElementId id) { this.id = id; }
        public ElementId GetElementId() => id;
    }
}

public enum ElementId { ChartArea, PlotArea, Legend, Title }

public sealed partial class ShapeImpl
{
    public enum ShapeKind { Shape, Picture, Chart, Comment }

    public ShapeKind GetKind() => Picture != null ? ShapeKind.Picture : ChartObject != null ? ShapeKind.Chart : ShapeKind.Shape;
    public bool IsPicture() => GetKind() == ShapeKind.Picture;
}
