using SpreadsheetGear;
using SpreadsheetGear.Charts;

/// <summary>
/// A chart element picked by its id, found again on whichever chart is asked, so a dialog's target
/// keeps working while the active chart changes.
/// </summary>
internal sealed class ChartElementRef
{
	private readonly ChartElementId id;

	private readonly int seriesIndex;

	private ChartElementRef(ChartElementId id, int seriesIndex = 0)
	{
		this.id = id;
		this.seriesIndex = seriesIndex;
	}

	internal static ChartElementRef FromId(ChartElementId id)
	{
		return new ChartElementRef(id);
	}

	/// <summary>
	/// The series at this index of whichever chart is asked.
	/// </summary>
	internal static ChartElementRef FromSeries(int index)
	{
		return new ChartElementRef(ChartElementId.Series, index);
	}

	/// <summary>
	/// The element's font; null when the chart does not show the element, and for a series.
	/// </summary>
	internal IFont GetFont(IChart chart)
	{
		switch (id)
		{
			case ChartElementId.ChartTitle:
				return chart.HasTitle ? chart.ChartTitle.Font : null;
			case ChartElementId.Legend:
				return chart.HasLegend ? chart.Legend.Font : null;
			case ChartElementId.Series:
				return null;
			default:
				return TickLabels(chart).Font;
		}
	}

	/// <summary>
	/// The element's fill and line; null when the chart does not show the element.
	/// </summary>
	internal IChartFormat GetFormat(IChart chart)
	{
		switch (id)
		{
			case ChartElementId.ChartTitle:
				return chart.HasTitle ? chart.ChartTitle.Format : null;
			case ChartElementId.Legend:
				return chart.HasLegend ? chart.Legend.Format : null;
			case ChartElementId.Series:
				return seriesIndex < chart.SeriesCollection.Count ? chart.SeriesCollection[seriesIndex].Format : null;
			default:
				return Axis(chart).Format;
		}
	}

	/// <summary>
	/// The title and the axis labels can turn; false for an element that cannot (the legend, a series) or is not
	/// shown.
	/// </summary>
	internal bool TryGetOrientation(IChart chart, out int orientation, out bool defined)
	{
		orientation = 0;
		defined = false;
		if (id == ChartElementId.Legend || id == ChartElementId.Series || (id == ChartElementId.ChartTitle && !chart.HasTitle))
			return false;
		orientation = id == ChartElementId.ChartTitle ? chart.ChartTitle.Orientation : TickLabels(chart).Orientation;
		defined = true;
		return true;
	}

	/// <summary>
	/// Only the axis labels show numbers; for the other elements the format code is null.
	/// </summary>
	internal void GetNumberFormat(IChart chart, out string formatCode, out bool linkedToSource, out bool formatDefined)
	{
		formatCode = null;
		linkedToSource = false;
		formatDefined = false;
		if (id == ChartElementId.ChartTitle || id == ChartElementId.Legend || id == ChartElementId.Series)
			return;
		ITickLabels labels = TickLabels(chart);
		formatCode = labels.NumberFormat;
		linkedToSource = labels.NumberFormatLinked;
		formatDefined = true;
	}

	/// <summary>
	/// Turns the title or the axis labels; the legend does not turn.
	/// </summary>
	internal void Apply(IChart chart, int orientation)
	{
		int current;
		bool defined;
		if (!TryGetOrientation(chart, out current, out defined))
			return;
		if (id == ChartElementId.ChartTitle)
			chart.ChartTitle.Orientation = orientation;
		else
			TickLabels(chart).Orientation = orientation;
	}

	/// <summary>
	/// Sets the axis labels' number format, or keeps it when the code is null, and whether it follows the source
	/// cells; the title, the legend and a series show no numbers.
	/// </summary>
	internal void Apply(IChart chart, string formatCode, bool linkedToSource)
	{
		if (id == ChartElementId.ChartTitle || id == ChartElementId.Legend || id == ChartElementId.Series)
			return;
		ITickLabels labels = TickLabels(chart);
		if (formatCode != null)
			labels.NumberFormat = formatCode;
		labels.NumberFormatLinked = linkedToSource;
	}

	private ITickLabels TickLabels(IChart chart)
	{
		return Axis(chart).TickLabels;
	}

	private IAxis Axis(IChart chart)
	{
		return chart.Axes[id == ChartElementId.CategoryAxis ? AxisType.Category : AxisType.Value];
	}
}

/// <summary>
/// The chart elements a format dialog can edit.
/// </summary>
internal enum ChartElementId
{
	ChartTitle,
	Legend,
	CategoryAxis,
	ValueAxis,
	Series,
}
