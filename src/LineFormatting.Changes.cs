internal abstract partial class LineFormatting
{
	internal abstract partial class Source
	{
		internal partial class ChartLineFormatSource
		{
			private ChartElementRef element;
		}
	}

	internal partial class Options
	{
		private ColorValue color;
	}
}

/// <summary>
/// What LineFormatting.Options does to a line: Visible leaves a shape's line as it is and sets a
/// chart element's line back to automatic.
/// </summary>
internal enum LineVisibility
{
	Unchanged,
	Visible,
	Hidden,
	Custom,
}

/// <summary>
/// Which of LineFormatting.Options' values are applied.
/// </summary>
[System.Flags]
internal enum LineChanges
{
	None = 0,
	Color = 1,
	DashStyle = 2,
	Transparency = 4,
	Weight = 8,
	BeginArrowheadStyle = 16,
	BeginArrowheadSize = 32,
	EndArrowheadStyle = 64,
	EndArrowheadSize = 128,
}

/// <summary>
/// An arrowhead's width and length as one choice.
/// </summary>
internal enum ArrowheadSize
{
	NarrowShort,
	NarrowMedium,
	NarrowLong,
	MediumShort,
	MediumMedium,
	MediumLong,
	WideShort,
	WideMedium,
	WideLong,
}
