using SpreadsheetGear;

/// <summary>
/// Turns a shape's text orientation into the degrees the alignment dialog shows for cells, and back.
/// </summary>
internal static class OrientationConverter
{
	/// <summary>
	/// Stacked (vertical) text is 255, as for cells.
	/// </summary>
	internal static int ToDegrees(TextOrientation orientation)
	{
		switch (orientation)
		{
			case TextOrientation.Upward:
				return 90;
			case TextOrientation.Downward:
				return -90;
			case TextOrientation.Vertical:
				return 255;
			default:
				return 0;
		}
	}

	/// <summary>
	/// The dialog's degrees back to a shape's orientation; any other angle is horizontal.
	/// </summary>
	internal static TextOrientation FromDegrees(int degrees)
	{
		switch (degrees)
		{
			case 90:
				return TextOrientation.Upward;
			case -90:
				return TextOrientation.Downward;
			case 255:
				return TextOrientation.Vertical;
			default:
				return TextOrientation.Horizontal;
		}
	}
}
