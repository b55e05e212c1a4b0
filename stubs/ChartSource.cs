// Stand-in for the workbook engine, which can't be had: the type and the series of a chart, as inserting one sets
// them (a plain in-memory chart counts the series of its source). The chart model of the chart commands defines
// these in full.
using SpreadsheetGear;
using SpreadsheetGear.Charts;

namespace SpreadsheetGear.Charts
{
    public enum RowCol { Rows, Columns }
    public enum ChartType { ColumnClustered, BarClustered, Line, Pie, Area, XYScatter }

    public interface ISeriesCollection
    {
        int Count { get; }
    }

    public partial interface IChart
    {
        ChartType ChartType { get; set; }
        ISeriesCollection SeriesCollection { get; }
        void SetSourceData(IRange source, RowCol plotBy);
    }
}

public partial class ChartImpl : ISeriesCollection
{
    int seriesCount;

    public ChartType ChartType { get; set; }
    public ISeriesCollection SeriesCollection => this;
    int ISeriesCollection.Count => seriesCount;

    // One series for each column or each row of the source.
    public void SetSourceData(IRange source, RowCol plotBy) => seriesCount = plotBy == RowCol.Columns ? source.ColumnCount : source.RowCount;
}
