using System;
using SpreadsheetGear;

/// <summary>
/// Edit state of one cell or range: the position fields are fixed at construction, while mode and
/// flags stay settable afterwards.
/// </summary>
class PointerInput
{
	/// <summary>
	/// Shortest form always starts visible, with mode PointerMode.Inactive and kind UiJob.PointerKind.None.
	/// </summary>
	internal PointerInput(PointerButton button, int clickCount, int row, int column, int extent, bool controlDown, bool altDown, bool shiftDown)
		: this(button, PointerMode.Inactive, UiJob.PointerKind.None, clickCount, row, column, extent, true, controlDown, altDown, shiftDown)
	{
	}
	/// <summary>
	/// Single-cell form: the pixel position is set to the row and column, so Matches succeeds only
	/// when row equals pixelX and column equals pixelY.
	/// </summary>
	internal PointerInput(PointerButton button, PointerMode mode, UiJob.PointerKind kind, int clickCount, int row, int column, int extent, bool visible, bool controlDown, bool altDown, bool shiftDown)
		: this(button, mode, kind, clickCount, row, column, row, column, extent, visible, controlDown, altDown, shiftDown)
	{
	}
	internal PointerInput(PointerButton button, PointerMode mode, UiJob.PointerKind kind, int clickCount, int row, int column, int pixelX, int pixelY, int extent, bool visible, bool controlDown, bool altDown, bool shiftDown)
	{
		this.Button = button;
		this.Mode = mode;
		this.Kind = kind;
		this.ClickCount = clickCount;
		this.Row = row;
		this.Column = column;
		this.PixelX = pixelX;
		this.PixelY = pixelY;
		this.Extent = extent;
		this.Visible = visible;
		this.ControlDown = controlDown;
		this.AltDown = altDown;
		this.ShiftDown = shiftDown;
	}

	/// <summary>
	/// Active only in mode PointerMode.Active; other flags such as Visible or ControlDown play no part.
	/// </summary>
	internal bool IsActive
	{
		get { return this.Mode == PointerMode.Active; }
	}

	internal object Payload
	{
		get; set;
	}

	internal PointerMode Mode
	{
		get; set;
	}

	internal bool Visible
	{
		get; set;
	}

	internal bool Enabled
	{
		get; set;
	}

	internal bool Locked
	{
		get; set;
	}

	internal bool ControlDown
	{
		get; set;
	}

	internal bool AltDown
	{
		get; set;
	}

	internal bool ShiftDown
	{
		get; set;
	}

	internal PointerButton Button
	{
		get; set;
	}

	internal int ClickCount
	{
		get; set;
	}

	internal int Extent
	{
		get; set;
	}

	internal UiJob.PointerKind Kind
	{
		get; set;
	}

	internal bool Handled
	{
		get; set;
	}

	internal int PixelX
	{
		get; private set;
	}

	internal int PixelY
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
	internal bool Matches(int row, int column, int pixelX, int pixelY)
	{
		return Row == row && Column == column && PixelX == pixelX && PixelY == pixelY;
	}
}

/// <summary>
/// The status of a pointer event (its button).
/// </summary>
internal enum PointerButton { None, Left, Right }

/// <summary>
/// The mode of a pointer event: inactive or active.
/// </summary>
internal enum PointerMode { Inactive, Active }
