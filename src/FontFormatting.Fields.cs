internal abstract partial class FontFormatting
{
	internal abstract partial class FontTarget
	{
		internal partial class ChartFontTarget
		{
			/// <summary>
			/// The chart element whose font this target formats.
			/// </summary>
			private ChartElementRef element;
		}
	}

	internal partial class FontChanges
	{
		/// <summary>
		/// The font colour these changes hold.
		/// </summary>
		private ColorValue color;
	}
}
