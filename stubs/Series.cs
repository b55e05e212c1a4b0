// Stand-in for the workbook engine, which can't be had: the series of a chart with their data formulas, trendlines,
// error bars and formats (plain in-memory objects that keep what is set).
using System;
using System.Collections.Generic;
using SpreadsheetGear;
using SpreadsheetGear.Charts;

namespace SpreadsheetGear.Charts
{
    public enum TrendlineType { Linear, Exponential, Logarithmic, MovingAverage, Polynomial, Power }
    public enum ErrorBarDirection { X, Y }
    public enum ErrorBarInclude { Both, Plus, Minus, None }
    public enum ErrorBarType { FixedValue, Percentage, StandardDeviation, StandardError, Custom }
    public enum EndStyleCap { Cap, NoCap }

    public interface ISeriesCollection
    {
        int Count { get; }
        ISeries this[int index] { get; }
        ISeries Add();
    }

    public interface ISeries
    {
        string Name { get; }
        string Values { get; }
        string XValues { get; }
        ChartType ChartType { get; }
        AxisGroup AxisGroup { get; set; }
        double Explosion { get; set; }
        bool Smooth { get; set; }
        ITrendlines Trendlines { get; }
        IChartFormat Format { get; }
        IErrorBars ErrorBar(ErrorBarDirection direction, ErrorBarInclude include, ErrorBarType type, double amount);
        IErrorBars ErrorBar(ErrorBarDirection direction, ErrorBarInclude include, ErrorBarType type, string plusValues, string minusValues);
        void Delete();
    }

    public interface ITrendlines
    {
        int Count { get; }
        ITrendline this[int index] { get; }
        ITrendline Add(TrendlineType type);
    }

    public interface ITrendline
    {
        TrendlineType Type { get; }
        int Order { get; set; }
        int Period { get; set; }
        double Forward { get; set; }
        double Backward { get; set; }
        double Intercept { get; set; }
        bool InterceptIsAuto { get; set; }
        string Name { get; set; }
        bool NameIsAuto { get; set; }
        bool DisplayEquation { get; set; }
        bool DisplayRSquared { get; set; }
        void Delete();
    }

    public interface IErrorBars
    {
        EndStyleCap EndStyle { get; set; }
    }
}

// One series: its name, values, categories and bubble sizes are formulas; a name that is no reference is the text.
public sealed class SeriesImpl : ISeries, ITrendlines
{
    // The automatic colours of the series, in turn.
    static readonly int[] Palette = { unchecked((int)0xFF4472C4), unchecked((int)0xFFED7D31), unchecked((int)0xFFA5A5A5), unchecked((int)0xFFFFC000), unchecked((int)0xFF5B9BD5), unchecked((int)0xFF70AD47) };

    readonly ChartImpl chart;
    readonly List<TrendlineImpl> trendlines = new List<TrendlineImpl>();
    readonly ErrorBarsImpl[] errorBars = new ErrorBarsImpl[2];
    ChartGroupImpl group;
    string name;

    internal SeriesImpl(ChartImpl chart, ChartType type, int index)
    {
        this.chart = chart;
        Format = new ChartFormatImpl.ElementFormatImpl(Palette[index % Palette.Length]) { Changed = () => chart.Changed(ChartChangeKind.SeriesFormat) };
        SetChartType(type, false);
    }

    public string Name => name == null ? "Series" + (chart.IndexOf(this) + 1) : name.StartsWith("=") ? chart.Evaluate(name).Text : name;
    public string Values { get; private set; }
    public string XValues { get; private set; }
    public string BubbleSizes { get; private set; }
    public ChartType ChartType { get; private set; }
    public AxisGroup AxisGroup { get => group.AxisGroup; set { group = chart.GroupFor(ChartType, value); chart.Changed(ChartChangeKind.Type); } }
    public double Explosion { get; set { field = value; chart.Changed(ChartChangeKind.SeriesFormat); } }
    public bool Smooth { get; set { field = value; chart.Changed(ChartChangeKind.SeriesFormat); } }
    public ITrendlines Trendlines => this;
    public IChartFormat Format { get; }
    public void Delete() => chart.Remove(this);

    public void SetNameFormula(string formula) { name = formula; chart.Changed(ChartChangeKind.SeriesValues); }
    public void SetValuesFormula(string formula) { Values = formula; chart.Changed(ChartChangeKind.SeriesValues); }
    public void SetCategoryLabelsFormula(string formula) { XValues = formula; chart.Changed(ChartChangeKind.SeriesValues); }
    public void SetBubbleSizesFormula(string formula) { BubbleSizes = formula; chart.Changed(ChartChangeKind.SeriesValues); }

    // Moves the series to the group of its new type; the stand-in keeps nothing else that depends on the type, so
    // keepFormat changes nothing.
    public void SetChartType(ChartType type, bool keepFormat)
    {
        ChartType = type;
        group = chart.GroupFor(type, group?.AxisGroup ?? AxisGroup.Primary);
        // A series being made tells of itself once it is added.
        if (chart.IndexOf(this) >= 0) chart.Changed(ChartChangeKind.Type);
    }

    public ChartGroupImpl GetChartGroupImpl() => group;

    int ITrendlines.Count => trendlines.Count;
    ITrendline ITrendlines.this[int index] => trendlines[index];

    ITrendline ITrendlines.Add(TrendlineType type)
    {
        var trendline = new TrendlineImpl(this, type);
        trendlines.Add(trendline);
        chart.Changed(ChartChangeKind.Trendline);
        return trendline;
    }

    // Error bars in one direction replace those there before.
    public IErrorBars ErrorBar(ErrorBarDirection direction, ErrorBarInclude include, ErrorBarType type, double amount) =>
        SetErrorBars(direction, new ErrorBarsImpl { Include = include, Type = type, Amount = amount });

    public IErrorBars ErrorBar(ErrorBarDirection direction, ErrorBarInclude include, ErrorBarType type, string plusValues, string minusValues) =>
        SetErrorBars(direction, new ErrorBarsImpl { Include = include, Type = type, PlusValues = plusValues, MinusValues = minusValues });

    IErrorBars SetErrorBars(ErrorBarDirection direction, ErrorBarsImpl bars)
    {
        errorBars[(int)direction] = bars;
        chart.Changed(ChartChangeKind.SeriesFormat);
        return bars;
    }

    sealed class ErrorBarsImpl : IErrorBars
    {
        internal ErrorBarInclude Include;
        internal ErrorBarType Type;
        internal double Amount;
        internal string PlusValues, MinusValues;
        public EndStyleCap EndStyle { get; set; }
    }

    // A trendline; a name or an intercept that is given is no longer automatic.
    public sealed class TrendlineImpl : ITrendline
    {
        readonly SeriesImpl series;
        string name;
        double intercept;

        internal TrendlineImpl(SeriesImpl series, TrendlineType type)
        {
            this.series = series;
            Type = type;
        }

        public TrendlineType Type { get; private set; }
        public int Order { get; set { field = value; Changed(); } } = 2;
        public int Period { get; set { field = value; Changed(); } } = 2;
        public double Forward { get; set { field = value; Changed(); } }
        public double Backward { get; set { field = value; Changed(); } }
        public double Intercept { get => intercept; set { intercept = value; InterceptIsAuto = false; } }
        public bool InterceptIsAuto { get; set { field = value; Changed(); } } = true;
        public string Name { get => name; set { name = value; NameIsAuto = false; } }
        public bool NameIsAuto { get; set { field = value; Changed(); } } = true;
        public bool DisplayEquation { get; set { field = value; Changed(); } }
        public bool DisplayRSquared { get; set { field = value; Changed(); } }
        public void Delete() { series.trendlines.Remove(this); Changed(); }

        // The stand-in keeps no option that depends on the type, so keepOptions changes nothing.
        public void SetType(TrendlineType type, bool keepOptions) { Type = type; Changed(); }

        void Changed() => series.chart.Changed(ChartChangeKind.Trendline);
    }
}

public partial class ChartFormatImpl
{
    // Back to automatic: no fill, and a line only on an axis.
    public void ResetFill(bool automatic)
    {
        if (automatic)
            fill = new FillData { Visible = false };
        Changed?.Invoke();
    }

    public void ResetLine(bool automatic)
    {
        if (automatic)
            line = new LineData { Visible = this is LineFormatImpl };
        Changed?.Invoke();
    }

    // The format of a series: its automatic fill and line have the series' colour.
    public class ElementFormatImpl : ChartFormatImpl
    {
        readonly int color;

        public ElementFormatImpl(int color)
        {
            this.color = color;
            ResetFill(true);
            ResetLine(true);
        }

        public new void ResetFill(bool automatic)
        {
            if (automatic)
                fill = new FillData { Color = color };
            Changed?.Invoke();
        }

        public new void ResetLine(bool automatic)
        {
            if (automatic)
                line = new LineData { Color = color };
            Changed?.Invoke();
        }
    }
}
