/*
 * Describes a picker that holds a list of icons, text and a selected icon.
 */
using System.Collections.Generic;

internal interface IIconPicker
{
	List<SpreadsheetGear.Icon> Icons { get; set; }
	string Text { get; set; }
	SpreadsheetGear.Icon SelectedIcon { get; set; }
}
