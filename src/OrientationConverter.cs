using SpreadsheetGear;

/// <summary>
/// Turns a shape's text orientation into the degrees the alignment dialog shows for cells.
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
}
