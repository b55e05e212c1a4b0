using System;
using SpreadsheetGear;

/// <summary>
/// Edit state of one cell or range: the position fields are fixed at construction, while mode and
/// flags stay settable afterwards.
/// </summary>
class 唶
{
	/// <summary>
	/// Shortest form always starts visible, with mode 埅.鯾 and justification UiJob.鯾.姙.
	/// </summary>
	internal 唶(枢 frame, int index, int row, int column, int extent, bool ready, bool selected, bool expanded)
		: this(frame, 埅.鯾, UiJob.鯾.姙, index, row, column, extent, true, ready, selected, expanded)
	{
	}
	/// <summary>
	/// Single-cell form: the end position is set to the start, so Matches succeeds only when row
	/// equals endRow and column equals endColumn.
	/// </summary>
	internal 唶(枢 frame, 埅 mode, UiJob.鯾 justify, int index, int row, int column, int extent, bool visible, bool ready, bool selected, bool expanded)
		: this(frame, mode, justify, index, row, column, row, column, extent, visible, ready, selected, expanded)
	{
	}
	internal 唶(枢 frame, 埅 mode, UiJob.鯾 justify, int index, int row, int column, int endRow, int endColumn, int extent, bool visible, bool ready, bool selected, bool expanded)
	{
		this.Frame2 = frame;
		this.CurrentMode2 = mode;
		this.Justify = justify;
		this.Index = index;
		this.Row = row;
		this.Column = column;
		this.EndRow = endRow;
		this.EndColumn = endColumn;
		this.Extent = extent;
		this.Visible2 = visible;
		this.Ready2 = ready;
		this.Selected2 = selected;
		this.Expanded2 = expanded;
	}

	/// <summary>
	/// Active only in mode 埅.鲁; other flags such as Visible2 or Ready2 play no part.
	/// </summary>
	internal bool IsActive
	{
		get { return this.CurrentMode2 == 埅.鲁; }
	}

	internal object Payload2
	{
		get; set;
	}

	internal 埅 CurrentMode2
	{
		get; set;
	}

	internal bool Visible2
	{
		get; set;
	}

	internal bool Enabled2
	{
		get; set;
	}

	internal bool Locked2
	{
		get; set;
	}

	internal bool Ready2
	{
		get; set;
	}

	internal bool Selected2
	{
		get; set;
	}

	internal bool Expanded2
	{
		get; set;
	}

	internal 枢 Frame2
	{
		get; set;
	}

	internal int Index
	{
		get; set;
	}

	internal int Extent
	{
		get; set;
	}

	internal UiJob.鯾 Justify
	{
		get; set;
	}

	internal bool Handled
	{
		get; set;
	}

	internal int EndRow
	{
		get; private set;
	}

	internal int EndColumn
	{
		get; private set;
	}

	internal int Row
	{
		get; private set;
	}

	internal int Column
	{
		get; private set;
	}

	/// <summary>
	/// All four coordinates must agree, so a range that merely contains the position does not
	/// match.
	/// </summary>
	internal bool Matches(int row, int column, int endRow, int endColumn)
	{
		return Row == row && Column == column && EndRow == endRow && EndColumn == endColumn;
	}
}

/// <summary>
/// The status of a pointer event (its frame).
/// </summary>
internal enum 枢 { 鯾, 鲁, 鴄 }

/// <summary>
/// The mode of a pointer event; 鲁 is the active one.
/// </summary>
internal enum 埅 { 鯾, 鲁 }
