// Stand-in for the workbook engine, which can't be had: the text elements of a chart (title, legend, axis labels),
// plain in-memory objects.
using System;
using SpreadsheetGear;
using SpreadsheetGear.Charts;

namespace SpreadsheetGear.Charts
{
    public enum AxisType { Category, Value }

    public partial interface IChart
    {
        bool HasTitle { get; set; }
        IChartTitle ChartTitle { get; }
        bool HasLegend { get; set; }
        ILegend Legend { get; }
        IAxes Axes { get; }
    }

    public interface IChartTitle
    {
        string Text { get; set; }
        IFont Font { get; }
        int Orientation { get; set; }
        IChartFormat Format { get; }
        bool IncludeInLayout { get; set; }
    }

    public interface ILegend
    {
        IFont Font { get; }
        IChartFormat Format { get; }
        LegendPosition Position { get; set; }
        bool IncludeInLayout { get; set; }
    }

    public interface IAxes
    {
        IAxis this[AxisType type] { get; }
        IAxis this[AxisType type, AxisGroup group] { get; }
    }

    public partial interface IAxis
    {
        ITickLabels TickLabels { get; }
        IChartFormat Format { get; }
    }

    public interface ITickLabels
    {
        IFont Font { get; }
        string NumberFormat { get; set; }
        bool NumberFormatLinked { get; set; }
        int Orientation { get; set; }
    }
}

public partial class ChartImpl : ILegend, IAxes
{
    readonly ChartTitleImpl title = new ChartTitleImpl();
    readonly PlainFont legendFont = new PlainFont();
    // The primary category and value axes are shown, the secondary ones hidden.
    readonly AxisImpl[] axes =
    {
        new AxisImpl(AxisType.Category, AxisGroup.Primary, true), new AxisImpl(AxisType.Value, AxisGroup.Primary, true),
        new AxisImpl(AxisType.Category, AxisGroup.Secondary, false), new AxisImpl(AxisType.Value, AxisGroup.Secondary, false),
    };

    public bool HasTitle { get; set { field = value; Changed(ChartChangeKind.Title); } }
    public IChartTitle ChartTitle => title;
    public bool HasLegend { get; set { field = value; Changed(ChartChangeKind.Legend); } }
    public ILegend Legend => this;
    public IAxes Axes => this;
    IFont ILegend.Font => legendFont;
    LegendPosition ILegend.Position { get; set { field = value; Changed(ChartChangeKind.Legend); } } = LegendPosition.Right;
    bool ILegend.IncludeInLayout { get; set { field = value; Changed(ChartChangeKind.Legend); } } = true;
    IAxis IAxes.this[AxisType type] => Axis(type, AxisGroup.Primary);
    IAxis IAxes.this[AxisType type, AxisGroup group] => Axis(type, group);
    internal AxisImpl Axis(AxisType type, AxisGroup group) => axes[(int)group * 2 + (int)type];

    public sealed class ChartTitleImpl : IChartTitle
    {
        readonly PlainFont font = new PlainFont { Size = 14 };

        internal Action Changed;
        public string Text { get; set { field = value; Changed?.Invoke(); } } = "";
        public IFont Font => font;
        public int Orientation { get; set { field = value; Changed?.Invoke(); } }
        public IChartFormat Format { get; } = new ChartFormatImpl();
        public bool IncludeInLayout { get; set { field = value; Changed?.Invoke(); } } = true;
        public void SetText(string text) => Text = text;
    }
}
