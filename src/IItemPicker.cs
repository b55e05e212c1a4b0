/*
 * Describes a picker over a list of items, with text and one selected item.
 */
using System.Collections.Generic;
using PickerItem = ColorValue;

internal interface IItemPicker
{
	List<PickerItem> Items { get; set; }
	string Text { get; set; }
	PickerItem SelectedItem { get; set; }
}
