internal abstract partial class NumberFormatting
{
	internal abstract partial class Source
	{
		internal partial class ChartNumberFormatSource
		{
			/// <summary>
			/// A chart element reference kept by each ChartNumberFormatSource.
			/// </summary>
			private ChartElementRef element;
		}
	}
}
