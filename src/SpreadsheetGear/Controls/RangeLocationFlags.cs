using System;

namespace SpreadsheetGear.Controls
{
	/// <summary>
	/// RangeLocationFlags specifies a location of a RangeControl area.
	/// </summary>
	[Flags]
	public enum RangeLocationFlags : int
	{
		/// <summary>
		/// Unknown.
		/// </summary>
		None = 0,
		/// <summary>
		/// The first range display area.
		/// </summary>
		Pane1 = 0,
		/// <summary>
		/// The second range display area.
		/// </summary>
		Pane2 = 0x01,
		/// <summary>
		/// The third range display area.
		/// </summary>
		Pane3 = 0x02,
		/// <summary>
		/// The fourth range display area.
		/// </summary>
		Pane4 = 0x03,
		/// <summary>
		/// The row and column headers area.
		/// </summary>
		Headers = 0x04,
		/// <summary>
		/// The outline controls area.
		/// </summary>
		Outlines = 0x08
	}
}
