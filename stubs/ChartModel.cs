// Stand-in for the workbook engine, which can't be had: a chart's type, data source, series and chart groups
// (plain in-memory objects that keep what is set).
using System.Collections.Generic;
using System.Linq;
using SpreadsheetGear;
using SpreadsheetGear.Charts;

namespace SpreadsheetGear.Charts
{
    public enum ChartType { ColumnClustered, ColumnStacked, BarClustered, Line, Pie, Area, XYScatter, Bubble }
    public enum RowCol { Rows, Columns }
    public enum DisplayBlanksAs { NotPlotted, Zero, Interpolated }
    public enum AxisGroup { Primary, Secondary }
    public enum LegendPosition { Right, Left, Top, Bottom, Corner }
    public enum SizeRepresents { Area, Width }

    public partial interface IChart
    {
        ChartType ChartType { get; set; }
        void SetSourceData(IRange source, SpreadsheetGear.Charts.RowCol plotBy);
        DisplayBlanksAs DisplayBlanksAs { get; set; }
        bool PlotVisibleOnly { get; set; }
        double GapDepth { get; set; }
        IChartGroups ChartGroups { get; }
        ISeriesCollection SeriesCollection { get; }
        IHasAxis HasAxis { get; }
    }

    // Whether the chart shows the axis of a type in an axis group.
    public interface IHasAxis
    {
        bool this[AxisType axisType, AxisGroup axisGroup] { get; set; }
    }

    public interface IChartGroups
    {
        int Count { get; }
        IChartGroup this[int index] { get; }
    }

    public interface IChartGroup
    {
        IChart Chart { get; }
        double GapWidth { get; set; }
        double Overlap { get; set; }
        double FirstSliceAngle { get; set; }
        double DoughnutHoleSize { get; set; }
        double BubbleScale { get; set; }
        SizeRepresents SizeRepresents { get; set; }
        bool ShowNegativeBubbles { get; set; }
        bool HasDropLines { get; set; }
        bool HasHiLoLines { get; set; }
        bool HasUpDownBars { get; set; }
        bool HasRadarAxisLabels { get; set; }
        bool VaryByCategories { get; set; }
    }
}

// The series of a chart, in plot order; each plots in the group of its chart type on its axis group.
public partial class ChartImpl : IHasAxis, IChartGroups, ISeriesCollection
{
    readonly List<SeriesImpl> series = new List<SeriesImpl>();
    readonly List<ChartGroupImpl> groups = new List<ChartGroupImpl>();
    ChartType chartType;

    // The chart's type is its first series' type; setting it gives every series that type.
    public ChartType ChartType
    {
        get => series.Count > 0 ? series[0].ChartType : chartType;
        set
        {
            chartType = value;
            foreach (SeriesImpl item in series)
                item.SetChartType(value, false);
            Changed(ChartChangeKind.Type);
        }
    }

    public DisplayBlanksAs DisplayBlanksAs { get; set { field = value; Changed(ChartChangeKind.Points); } }
    public bool PlotVisibleOnly { get; set { field = value; Changed(ChartChangeKind.Points); } } = true;
    public double GapDepth { get; set { field = value; Changed(ChartChangeKind.Plot); } } = 150;
    public IHasAxis HasAxis => this;
    public IChartGroups ChartGroups => this;
    public ISeriesCollection SeriesCollection => this;

    bool IHasAxis.this[AxisType axisType, AxisGroup axisGroup]
    {
        get => Axis(axisType, axisGroup).Visible;
        set => Axis(axisType, axisGroup).Visible = value;
    }

    // The groups that plot a series, in the order of their first series.
    List<ChartGroupImpl> UsedGroups => series.Select(item => item.GetChartGroupImpl()).Distinct().ToList();
    int IChartGroups.Count => UsedGroups.Count;
    IChartGroup IChartGroups.this[int index] => UsedGroups[index];

    int ISeriesCollection.Count => series.Count;
    ISeries ISeriesCollection.this[int index] => series[index];
    ISeries ISeriesCollection.Add() => AddSeries();

    internal int IndexOf(SeriesImpl item) => series.IndexOf(item);
    internal void Remove(SeriesImpl item)
    {
        series.Remove(item);
        Changed(ChartChangeKind.SeriesRemoved);
    }

    SeriesImpl AddSeries()
    {
        var item = new SeriesImpl(this, ChartType, series.Count);
        series.Add(item);
        Changed(ChartChangeKind.SeriesAdded);
        return item;
    }

    // The group of a chart type on an axis group, made when first asked for; it keeps its options while empty.
    internal ChartGroupImpl GroupFor(ChartType type, AxisGroup axisGroup)
    {
        ChartGroupImpl group = groups.FirstOrDefault(g => g.Type == type && g.AxisGroup == axisGroup);
        if (group == null)
            groups.Add(group = new ChartGroupImpl(this, type, axisGroup));
        return group;
    }

    // Replaces the series with one for each row or column of the source. A first row or column holding text gives
    // the series' names and the categories.
    public void SetSourceData(IRange source, SpreadsheetGear.Charts.RowCol plotBy)
    {
        bool byColumns = plotBy == SpreadsheetGear.Charts.RowCol.Columns;
        int rows = source.RowCount, columns = source.ColumnCount;
        bool labelRow = rows > 1 && Enumerable.Range(columns > 1 ? 1 : 0, columns > 1 ? columns - 1 : 1).Any(c => source[0, c].Value is string);
        bool labelColumn = columns > 1 && Enumerable.Range(rows > 1 ? 1 : 0, rows > 1 ? rows - 1 : 1).Any(r => source[r, 0].Value is string);
        int row0 = labelRow ? 1 : 0, column0 = labelColumn ? 1 : 0;
        series.Clear();
        for (int line = 0; line < (byColumns ? columns - column0 : rows - row0); line++)
        {
            SeriesImpl item = AddSeries();
            int r = byColumns ? row0 : row0 + line, c = byColumns ? column0 + line : column0;
            item.SetValuesFormula(Reference(byColumns ? source[r, c, rows - 1, c] : source[r, c, r, columns - 1]));
            if (byColumns ? labelRow : labelColumn)
                item.SetNameFormula(Reference(byColumns ? source[0, c] : source[r, 0]));
            if (byColumns ? labelColumn : labelRow)
                item.SetCategoryLabelsFormula(Reference(byColumns ? source[r, 0, rows - 1, 0] : source[0, c, 0, columns - 1]));
        }
    }

    static string Reference(IRange range) => "=" + range.GetAddress(true, true, ReferenceStyle.A1, true, null);

    // The cells a series formula refers to, on the chart's worksheet unless it names a sheet.
    internal IRange Evaluate(string formula) => (Sheet as IWorksheet ?? Sheet.Workbook.Worksheets[0]).EvaluateRange(formula);
}

// The series of one chart type on one axis group, with the options they share.
public sealed class ChartGroupImpl : IChartGroup
{
    internal ChartGroupImpl(ChartImpl chart, ChartType type, AxisGroup axisGroup)
    {
        this.chart = chart;
        Type = type;
        AxisGroup = axisGroup;
    }

    readonly ChartImpl chart;

    internal ChartType Type { get; }
    internal AxisGroup AxisGroup { get; }
    public IChart Chart => chart;
    public double GapWidth { get; set { field = value; Changed(); } } = 150;
    public double Overlap { get; set { field = value; Changed(); } }
    public double FirstSliceAngle { get; set { field = value; Changed(); } }
    public double DoughnutHoleSize { get; set { field = value; Changed(); } } = 50;
    public double BubbleScale { get; set { field = value; Changed(); } } = 100;
    public SizeRepresents SizeRepresents { get; set { field = value; Changed(); } }
    public bool ShowNegativeBubbles { get; set { field = value; Changed(); } }
    public bool HasDropLines { get; set { field = value; Changed(); } }
    public bool HasHiLoLines { get; set { field = value; Changed(); } }
    public bool HasUpDownBars { get; set { field = value; Changed(); } }
    public bool HasRadarAxisLabels { get; set { field = value; Changed(); } }
    public bool VaryByCategories { get; set { field = value; Changed(); } }

    void Changed() => chart.Changed(ChartChangeKind.Plot);
}
