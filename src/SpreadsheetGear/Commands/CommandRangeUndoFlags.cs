using System;

namespace SpreadsheetGear.Commands
{
	/// <summary>
	/// CommandRangeUndoFlags specifies what should be saved when performing 
	/// a command operation.
	/// </summary>
	[Flags]
	public enum CommandRangeUndoFlags : int
	{
		/// <summary>
		/// Currently just an alias for Value without any undo support
		/// but may be redefined in the future to be Undefined or something
		/// to direct the OM not to assert the caller implements undo since
		/// there are cases where this is not possible.
		/// </summary>
		None = 0,

		/// <summary>
		/// <see cref="IRange.Style"/>, <see cref="IRange.StyleName"/>, <see cref="IRange.Font"/>, 
		/// <see cref="IRange.HorizontalAlignment"/>, <see cref="IRange.VerticalAlignment"/>,
		/// <see cref="IRange.ReadingOrder"/>, <see cref="IRange.WrapText"/>, <see cref="IRange.IndentLevel"/>.
		/// </summary>
		Formats = 0x01,

		/// <summary>
		/// <see cref="IRange.Value"/>, <see cref="IRange.Text"/>, <see cref="IRange.Formula"/>, 
		/// <see cref="IRange.FormulaArray"/>, <see cref="IRange.NumberFormat"/>.
		/// </summary>
		Values = 0x02,

		/// <summary>
		/// Save and restore hyperlinks.
		/// </summary>
		Hyperlinks = 0x04,

		/// <summary>
		/// Save and restore range merge state - will not split an existing merge
		/// and not merging formerly merged cells will cause problems.
		/// </summary>
		MergeState = 0x08,

		/// <summary>
		/// Save and restore row sizes.
		/// </summary>
		RowInfo = 0x10,

		/// <summary>
		/// Save and restore column sizes.
		/// </summary>
		ColumnInfo = 0x20,

		/// <summary>
		/// Save and nad restore range borders.
		/// </summary>
		FormatBorders = 0x40,

		/// <summary>
		/// Save and restore formula cell references.
		/// </summary>
		FormulaFixups = 0x80,

		/// <summary>
		/// Save and restore comments and comment threads.
		/// </summary>
		Comments = 0x200,

		/// <summary>
		/// Save and restore data validation.
		/// </summary>
		Validation = 0x100,

		/// <summary>
		/// Save and restore cell conditional formatting.
		/// </summary>
		FormatConditions = 0x400,

		/// <summary>
		/// Save and restore Worksheet AutoFilter changes.
		/// </summary>
		AutoFilters = 0x800
	}
}
