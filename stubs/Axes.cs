// Stand-in for the workbook engine, which can't be had: the axes of a chart with their scale, ticks, crossing,
// gridlines and title (plain in-memory objects that keep what is set).
using System;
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

    // Told of each change by the chart.
    internal Action Changed;
    internal bool Visible { get; set { field = value; Changed?.Invoke(); } }
    public AxisType Type { get; }
    public AxisGroup AxisGroup { get; }
    public ITickLabels TickLabels => this;
    public IFont Font => font;
    public string NumberFormat { get; set { field = value; Changed?.Invoke(); } } = "General";
    public bool NumberFormatLinked { get; set { field = value; Changed?.Invoke(); } } = true;
    public int Orientation { get; set { field = value; Changed?.Invoke(); } }
    public IChartFormat Format { get; } = new ChartFormatImpl.LineFormatImpl();

    public bool HasMajorGridlines { get; set { field = value; Changed?.Invoke(); } }
    public bool HasMinorGridlines { get; set { field = value; Changed?.Invoke(); } }
    public TickMark MajorTickMark { get; set { field = value; Changed?.Invoke(); } } = TickMark.Outside;
    public TickMark MinorTickMark { get; set { field = value; Changed?.Invoke(); } }
    public TickLabelPosition TickLabelPosition { get; set { field = value; Changed?.Invoke(); } } = TickLabelPosition.NextToAxis;
    public bool ReversePlotOrder { get; set { field = value; Changed?.Invoke(); } }
    public CategoryType CategoryType { get; set { field = value; Changed?.Invoke(); } }
    public AxisCrosses Crosses { get; set { field = value; Changed?.Invoke(); } }
    public double CrossesAt { get; set { field = value; Changed?.Invoke(); } }
    public bool AxisBetweenCategories { get; set { field = value; Changed?.Invoke(); } } = true;
    public int TickMarkSpacing { get; set { field = value; Changed?.Invoke(); } } = 1;
    public int TickLabelSpacing { get => tickLabelSpacing; set { tickLabelSpacing = value; TickLabelSpacingIsAuto = false; } }
    public bool TickLabelSpacingIsAuto { get; set { field = value; Changed?.Invoke(); } } = true;
    public double MinimumScale { get => minimumScale; set { minimumScale = value; MinimumScaleIsAuto = false; } }
    public bool MinimumScaleIsAuto { get; set { field = value; Changed?.Invoke(); } } = true;
    public double MaximumScale { get => maximumScale; set { maximumScale = value; MaximumScaleIsAuto = false; } }
    public bool MaximumScaleIsAuto { get; set { field = value; Changed?.Invoke(); } } = true;
    public double MajorUnit { get => majorUnit; set { majorUnit = value; MajorUnitIsAuto = false; } }
    public bool MajorUnitIsAuto { get; set { field = value; Changed?.Invoke(); } } = true;
    public double MinorUnit { get => minorUnit; set { minorUnit = value; MinorUnitIsAuto = false; } }
    public bool MinorUnitIsAuto { get; set { field = value; Changed?.Invoke(); } } = true;
    public TimeUnit MajorUnitScale { get; set { field = value; Changed?.Invoke(); } }
    public TimeUnit MinorUnitScale { get; set { field = value; Changed?.Invoke(); } }
    public TimeUnit BaseUnit { get => baseUnit; set { baseUnit = value; BaseUnitIsAuto = false; } }
    public bool BaseUnitIsAuto { get; set { field = value; Changed?.Invoke(); } } = true;
    public ScaleType ScaleType { get; set { field = value; Changed?.Invoke(); } }
    public double LogBase { get; set { field = value; Changed?.Invoke(); } } = 10;
    public bool HasTitle { get; set { field = value; Changed?.Invoke(); } }
    public IAxisTitle AxisTitle { get; } = new AxisTitleImpl();

    public sealed class AxisTitleImpl : IAxisTitle
    {
        internal Action Changed;
        public string Text { get; private set; } = "";
        public bool IncludeInLayout { get; set { field = value; Changed?.Invoke(); } } = true;
        public void SetText(string text) { Text = text; Changed?.Invoke(); }
    }
}
