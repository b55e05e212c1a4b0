using System.Collections.Generic;

internal abstract partial class FillFormatting
{
	internal abstract partial class FillTarget
	{
		internal partial class ChartFillTarget
		{
			private ChartElementRef element;
		}
	}

	internal partial class FillChanges
	{
		private GradientData.GradientType gradientType;

		private GradientData.GradientStyle gradientStyle;

		private List<GradientData.GradientStop> gradientStops;

		private ColorValue fillColor;
	}
}

/// <summary>
/// What FillChanges does to a fill: Unchanged (the start) applies nothing; Clear leaves a shape's
/// fill as it is and sets a chart element's fill back to automatic.
/// </summary>
internal enum FillMode
{
	Clear,
	NoFill,
	Gradient,
	Solid,
	Unchanged,
}

/// <summary>
/// Which of FillChanges' values are applied.
/// </summary>
[System.Flags]
internal enum FillFlags
{
	None = 0,
	Color = 1,
	Angle = 2,
	Style = 4,
	Position = 8,
	Type = 16,
	Transparency = 32,
}

/// <summary>
/// The gradient changes: the angle, style or type of the gradient in place, a default gradient, a
/// whole gradient, a preset, and a stop inserted, deleted or changed.
/// </summary>
internal enum GradientChange
{
	Edit,
	Default,
	Whole,
	Preset,
	InsertStop,
	DeleteStop,
	EditStop,
}
