// Stand-in for the workbook engine, which can't be had: the axes of a chart with their scale, ticks, crossing,
// gridlines and title (plain in-memory objects that keep what is set).
using SpreadsheetGear;
using SpreadsheetGear.Charts;

namespace SpreadsheetGear.Charts
{
    public enum CategoryType { Automatic, Category, Time }
    public enum AxisCrosses { Automatic, Custom, Maximum, Minimum }
    public enum TimeUnit { Days, Months, Years }
    public enum TickMark { None, Inside, Outside, Cross }
    public enum TickLabelPosition { None, Low, High, NextToAxis }
    public enum ScaleType { Linear, Logarithmic }

    public partial interface IAxis
    {
        AxisType Type { get; }
        AxisGroup AxisGroup { get; }
        bool HasMajorGridlines { get; set; }
        bool HasMinorGridlines { get; set; }
        TickMark MajorTickMark { get; set; }
        TickMark MinorTickMark { get; set; }
        TickLabelPosition TickLabelPosition { get; set; }
        bool ReversePlotOrder { get; set; }
        CategoryType CategoryType { get; set; }
        AxisCrosses Crosses { get; set; }
        double CrossesAt { get; set; }
        bool AxisBetweenCategories { get; set; }
        int TickMarkSpacing { get; set; }
        int TickLabelSpacing { get; set; }
        bool TickLabelSpacingIsAuto { get; set; }
        double MinimumScale { get; set; }
        bool MinimumScaleIsAuto { get; set; }
        double MaximumScale { get; set; }
        bool MaximumScaleIsAuto { get; set; }
        double MajorUnit { get; set; }
        bool MajorUnitIsAuto { get; set; }
        double MinorUnit { get; set; }
        bool MinorUnitIsAuto { get; set; }
        TimeUnit MajorUnitScale { get; set; }
        TimeUnit MinorUnitScale { get; set; }
        TimeUnit BaseUnit { get; set; }
        bool BaseUnitIsAuto { get; set; }
        ScaleType ScaleType { get; set; }
        double LogBase { get; set; }
        bool HasTitle { get; set; }
        IAxisTitle AxisTitle { get; }
    }

    public interface IAxisTitle
    {
        bool IncludeInLayout { get; set; }
    }
}

// One axis of a chart; its visibility is the chart's HasAxis. A value given to a scale setting turns its automatic
// flag off.
public sealed class AxisImpl : IAxis, ITickLabels
{
    readonly PlainFont font = new PlainFont();
    int tickLabelSpacing = 1;
    double minimumScale, maximumScale = 1, majorUnit = 0.2, minorUnit = 0.04;
    TimeUnit baseUnit;

    internal AxisImpl(AxisType type, AxisGroup group, bool visible)
    {
        Type = type;
        AxisGroup = group;
        Visible = visible;
    }

    internal bool Visible { get; set; }
    public AxisType Type { get; }
    public AxisGroup AxisGroup { get; }
    public ITickLabels TickLabels => this;
    public IFont Font => font;
    public string NumberFormat { get; set; } = "General";
    public bool NumberFormatLinked { get; set; } = true;
    public int Orientation { get; set; }
    public IChartFormat Format { get; } = new ChartFormatImpl.LineFormatImpl();

    public bool HasMajorGridlines { get; set; }
    public bool HasMinorGridlines { get; set; }
    public TickMark MajorTickMark { get; set; } = TickMark.Outside;
    public TickMark MinorTickMark { get; set; }
    public TickLabelPosition TickLabelPosition { get; set; } = TickLabelPosition.NextToAxis;
    public bool ReversePlotOrder { get; set; }
    public CategoryType CategoryType { get; set; }
    public AxisCrosses Crosses { get; set; }
    public double CrossesAt { get; set; }
    public bool AxisBetweenCategories { get; set; } = true;
    public int TickMarkSpacing { get; set; } = 1;
    public int TickLabelSpacing { get => tickLabelSpacing; set { tickLabelSpacing = value; TickLabelSpacingIsAuto = false; } }
    public bool TickLabelSpacingIsAuto { get; set; } = true;
    public double MinimumScale { get => minimumScale; set { minimumScale = value; MinimumScaleIsAuto = false; } }
    public bool MinimumScaleIsAuto { get; set; } = true;
    public double MaximumScale { get => maximumScale; set { maximumScale = value; MaximumScaleIsAuto = false; } }
    public bool MaximumScaleIsAuto { get; set; } = true;
    public double MajorUnit { get => majorUnit; set { majorUnit = value; MajorUnitIsAuto = false; } }
    public bool MajorUnitIsAuto { get; set; } = true;
    public double MinorUnit { get => minorUnit; set { minorUnit = value; MinorUnitIsAuto = false; } }
    public bool MinorUnitIsAuto { get; set; } = true;
    public TimeUnit MajorUnitScale { get; set; }
    public TimeUnit MinorUnitScale { get; set; }
    public TimeUnit BaseUnit { get => baseUnit; set { baseUnit = value; BaseUnitIsAuto = false; } }
    public bool BaseUnitIsAuto { get; set; } = true;
    public ScaleType ScaleType { get; set; }
    public double LogBase { get; set; } = 10;
    public bool HasTitle { get; set; }
    public IAxisTitle AxisTitle { get; } = new AxisTitleImpl();

    public sealed class AxisTitleImpl : IAxisTitle
    {
        public string Text { get; private set; } = "";
        public bool IncludeInLayout { get; set; } = true;
        public void SetText(string text) => Text = text;
    }
}
