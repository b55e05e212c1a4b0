// Stand-in for the workbook engine, which can't be had: the text elements of a chart (title, legend, axis labels),
// plain in-memory objects.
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
    }

    public interface ILegend
    {
        IFont Font { get; }
        IChartFormat Format { get; }
    }

    public interface IAxes
    {
        IAxis this[AxisType type] { get; }
    }

    public interface IAxis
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

public partial class ChartImpl : IChartTitle, ILegend, IAxes
{
    readonly PlainFont titleFont = new PlainFont { Size = 14 }, legendFont = new PlainFont();
    readonly AxisImpl category = new AxisImpl(), value = new AxisImpl();

    public bool HasTitle { get; set; }
    public IChartTitle ChartTitle => this;
    public bool HasLegend { get; set; }
    public ILegend Legend => this;
    public IAxes Axes => this;
    string IChartTitle.Text { get; set; } = "";
    IFont IChartTitle.Font => titleFont;
    int IChartTitle.Orientation { get; set; }
    IFont ILegend.Font => legendFont;
    IAxis IAxes.this[AxisType type] => type == AxisType.Category ? category : value;

    sealed class AxisImpl : IAxis, ITickLabels
    {
        readonly PlainFont font = new PlainFont();
        public ITickLabels TickLabels => this;
        public IFont Font => font;
        public string NumberFormat { get; set; } = "General";
        public bool NumberFormatLinked { get; set; } = true;
        public int Orientation { get; set; }
        public IChartFormat Format { get; } = new ChartFormatImpl.LineFormatImpl();
    }
}
