using System;
using System.Threading;
using SpreadsheetGear;
using SpreadsheetGear.Shapes;

/// <summary>
/// One view of a workbook, as the controller's window manager creates it: its active sheet, its
/// cell or shape selection, and the host that connects its view to the controller.
/// </summary>
internal class CellFormat
{
    private readonly WorkbookCloser controller;
    private readonly IWorkbook workbook;
    private readonly ViewHost host = new ViewHost();
    private readonly Thread ownerThread = Thread.CurrentThread;
    private IShapeRange shapeSelection;

    internal CellFormat(WorkbookCloser controller, IWorkbook workbook)
    {
        this.controller = controller;
        this.workbook = workbook;
    }

    internal WorkbookCloser Controller { get { return controller; } }

    internal IWorkbookSet WorkbookSet { get { return workbook.WorkbookSet; } }

    internal IPlatformServices CommandManagerDelegate { get { return controller.Clipboard(); } }

    internal object GetHost() { return host; }

    internal IWorkbook Workbook() { return workbook; }

    internal ISheet ActiveSheet() { return workbook.ActiveSheet; }

    internal IWorksheet Worksheet() { return workbook.ActiveSheet as IWorksheet; }

    internal IChartSheet ChartSheet() { return workbook.ActiveSheet as IChartSheet; }

    internal IWorksheetWindowInfo WindowInfo() { return Worksheet()?.WindowInfo; }

    internal IChartSheetWindowInfo ChartSheetWindowInfo() { return ChartSheet()?.WindowInfo; }

    internal IShapeRange ShapeRange() { return shapeSelection; }

    internal IRange Selection() { return WindowInfo()?.RangeSelection; }

    internal IRange ActiveCell() { return WindowInfo()?.ActiveCell; }

    /// <summary>
    /// Selects shapes in place of cells, or goes back to the cells with null.
    /// </summary>
    internal void SelectShapes(IShapeRange shapes)
    {
        shapeSelection = shapes;
        controller.UpdateState();
    }

    /// <summary>
    /// Drops a shape selection that no longer belongs to the active sheet.
    /// </summary>
    internal void Prepare()
    {
        if (shapeSelection != null && shapeSelection.Sheet != ActiveSheet())
            shapeSelection = null;
    }

    /// <summary>
    /// Checks that the window is used from the thread that created it.
    /// </summary>
    internal void VerifyAccess()
    {
        if (Thread.CurrentThread != ownerThread)
            throw new InvalidOperationException("The window was used from another thread.");
    }
}
