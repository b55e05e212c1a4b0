// Stand-in for the workbook engine, which can't be had: the type and the source data of a chart, as inserting one
// sets them (a plain in-memory chart keeps them). The chart model of the chart commands defines these too.
using SpreadsheetGear;
using SpreadsheetGear.Charts;

namespace SpreadsheetGear.Charts
{
    public enum RowCol { Rows, Columns }
    public enum ChartType { ColumnClustered, BarClustered, Line, Pie, Area, XYScatter }

    public partial interface IChart
    {
        ChartType ChartType { get; set; }
        void SetSourceData(IRange source, RowCol plotBy);
    }
}

public partial class ChartImpl
{
    internal IRange Source;
    internal RowCol PlotBy;

    public ChartType ChartType { get; set; }

    public void SetSourceData(IRange source, RowCol plotBy)
    {
        Source = source;
        PlotBy = plotBy;
    }
}
