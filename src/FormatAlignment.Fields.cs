internal abstract partial class FormatAlignment
{
	internal abstract partial class Target
	{
		internal partial class ChartAlignmentTarget
		{
			/// <summary>
			/// The reference to the chart element this alignment target formats.
			/// </summary>
			private ChartElementRef chartState;
		}
	}
}
