// Stand-in for the workbook engine, which can't be had: the change notices the workbook set raises when cells,
// shapes, charts, sheets and windows change, which a view's controller turns into redraws.
using System;
using SpreadsheetGear;
using SpreadsheetGear.Charts;
using CellBlock = CellRange;

public enum ChangeKind { None, All, Reset, Refresh, Range, Rows, Block, Shapes, Chart, Sheet, Workbook, Calculation, Window, Selection, Scroll, Zoom, Panes, Layout }
public enum RangeChangeKind { Values, Formats, All, ColumnWidths, RowHeights, Inserted, Deleted, Merged, Hidden }
public enum ShapeChangeKind { Added, Removed, Moved, Resized, Visibility, Formatted, Text, Anchored, Ordered }
public enum ChartChangeKind { SeriesValues, SeriesAdded, SeriesRemoved, Points, Trendline, SeriesFormat, Labels, AxisLabels, Area, Plot, Legend, LegendEntry, Title, Style, Axis, Layout, Type, Name }
public enum SheetChangeKind { Layout, Display, Objects }
public enum WorkbookChangeKind { Names, Objects, Styles, Theme }
public enum WindowChangeKind { Scrolled, Display, Panes, Zoom, Selection, ShapeSelection, SheetActivated, Activated, FreezePanes }
public enum CalculationKind { Full, Partial }

// One change notice: its kind, the kind of change within it, and what changed.
public sealed class ChangeEventArgs : EventArgs
{
    readonly ChangeKind kind;
    readonly int detail;
    readonly object subject;
    readonly object extra;

    ChangeEventArgs(ChangeKind kind, int detail, object subject, object extra = null)
    {
        this.kind = kind;
        this.detail = detail;
        this.subject = subject;
        this.extra = extra;
    }

    public static ChangeEventArgs ForRange(RangeChangeKind detail, IRange range) => new ChangeEventArgs(ChangeKind.Range, (int)detail, range);
    public static ChangeEventArgs ForShapes(ShapeChangeKind detail, ShapeList shapes, CellAnchor anchor) => new ChangeEventArgs(ChangeKind.Shapes, (int)detail, shapes, anchor);
    public static ChangeEventArgs ForChart(ChartChangeKind detail, IChart chart) => new ChangeEventArgs(ChangeKind.Chart, (int)detail, chart);
    public static ChangeEventArgs ForWorkbook(WorkbookChangeKind detail, IWorkbook workbook) => new ChangeEventArgs(ChangeKind.Workbook, (int)detail, workbook);
    public static ChangeEventArgs ForWindow(WindowChangeKind detail, RangeAdapter.WindowInfo window) => new ChangeEventArgs(ChangeKind.Window, (int)detail, window);

    public ChangeKind GetKind() => kind;
    public RangeChangeKind GetRangeChangeKind() => (RangeChangeKind)detail;
    public ShapeChangeKind GetShapeChangeKind() => (ShapeChangeKind)detail;
    public ChartChangeKind GetChartChangeKind() => (ChartChangeKind)detail;
    public SheetChangeKind GetSheetChangeKind() => (SheetChangeKind)detail;
    public WorkbookChangeKind GetWorkbookChangeKind() => (WorkbookChangeKind)detail;
    public WindowChangeKind GetWindowChangeKind() => (WindowChangeKind)detail;
    public CalculationKind GetCalculationKind() => (CalculationKind)detail;
    public IRange GetRange() => subject as IRange;
    public ShapeList GetShapes() => subject as ShapeList;
    public IChart GetChart() => subject as IChart;
    public ISheet GetSheet() => subject as ISheet;
    public ISheet GetScope() => subject as ISheet;
    public IWorksheet GetWorksheet() => subject as IWorksheet;
    public IWorkbook GetWorkbook() => subject as IWorkbook;
    public RangeAdapter.WindowInfo GetWindow() => subject as RangeAdapter.WindowInfo;
    public CellBlock GetBlock() => extra as CellBlock;
    public CellAnchor GetAnchor() => extra as CellAnchor;
    // The window whose own action caused a selection, scroll, zoom or pane notice.
    public object GetSource() => extra;
}

// The shapes a notice is about, all on one sheet.
public sealed class ShapeList
{
    readonly ShapeImpl[] shapes;
    public ShapeList(params ShapeImpl[] shapes) { this.shapes = shapes; }
    public int Count => shapes.Length;
    public ShapeImpl GetItem(int index) => shapes[index];
    public SheetImpl GetSheet() => (SheetImpl)shapes[0].Sheet;
}

// The cell a shape is anchored to.
public sealed class CellAnchor
{
    readonly int row, column;
    public CellAnchor(int row, int column) { this.row = row; this.column = column; }
    public int GetRow() => row;
    public int GetColumn() => column;
}

public partial class WorkbookSetImpl
{
    // Raised after a change to a workbook of the set.
    public event EventHandler<ChangeEventArgs> Changed;

    internal void Raise(ChangeEventArgs e) => Changed?.Invoke(this, e);
}
