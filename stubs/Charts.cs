// Stand-in for the workbook engine, which can't be had: charts and chart sheets (plain in-memory objects).
using System;
using SpreadsheetGear;
using SpreadsheetGear.Charts;
using SpreadsheetGear.Printing;
using SpreadsheetGear.Shapes;

namespace SpreadsheetGear.Charts
{
    public partial interface IChart : IPrintable
    {
        ISheet Sheet { get; }
        bool ProtectSelection { get; set; }
        bool ProtectFormatting { get; set; }
    }
}

namespace SpreadsheetGear
{
    public interface IChartSheet : ISheet
    {
        IChart Chart { get; }
        bool ProtectContents { get; }
        bool ProtectDrawingObjects { get; }
        IChartSheetWindowInfo WindowInfo { get; }
        void Protect(string password, bool drawingObjects, bool contents, bool userInterfaceOnly);
        void Unprotect(string password);
    }

    public interface IChartSheetWindowInfo
    {
        IShapeRange ShapeSelection { get; }
    }
}

// A chart on a worksheet (in a shape) or on a chart sheet; its protection applies while its sheet is protected.
public partial class ChartImpl : IChart
{
    internal ChartImpl(ISheet sheet)
    {
        Sheet = sheet;
        // The parts tell of their changes with the kind of change the views redraw them for.
        Action titleChanged = () => Changed(ChartChangeKind.Title), legendChanged = () => Changed(ChartChangeKind.Legend), axisChanged = () => Changed(ChartChangeKind.Axis);
        title.Changed = ((PlainFont)title.Font).Changed = ((ChartFormatImpl)title.Format).Changed = titleChanged;
        legendFont.Changed = legendFormat.Changed = legendChanged;
        foreach (AxisImpl axis in axes)
            axis.Changed = ((PlainFont)axis.Font).Changed = ((ChartFormatImpl)axis.Format).Changed = ((AxisImpl.AxisTitleImpl)axis.AxisTitle).Changed = axisChanged;
    }

    // Tells the views of a change to the chart.
    internal void Changed(ChartChangeKind kind) => ((SheetImpl)Sheet).Raise(ChangeEventArgs.ForChart(kind, this));

    public ISheet Sheet { get; }
    public bool ProtectSelection { get; set; }
    public bool ProtectData { get; set; }
    public bool ProtectFormatting { get; set; }

    bool SheetProtected => Sheet is IWorksheet ws ? ws.ProtectDrawingObjects : Sheet is IChartSheet cs && cs.ProtectContents;
    public bool IsSelectionProtected() => ProtectSelection && SheetProtected;
    public bool IsDataLocked() => ProtectData && SheetProtected;
    public bool IsFormatLocked() => ProtectFormatting && SheetProtected;
    public ChartHost Host() => new ChartHost(this);

    // Where the chart is shown: active while its sheet is the workbook's active sheet.
    public sealed class ChartHost
    {
        readonly ChartImpl chart;
        internal ChartHost(ChartImpl chart) { this.chart = chart; }
        public bool IsActive() => chart.Sheet.Workbook.ActiveSheet == chart.Sheet;
    }
}
