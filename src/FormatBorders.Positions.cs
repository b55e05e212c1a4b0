internal abstract partial class FormatBorders
{
	internal partial class Settings
	{
		private ColorValue color;
	}
}

/// <summary>
/// The edges a border setting goes to; All is the four outer edges.
/// </summary>
[System.Flags]
internal enum BorderPositions
{
	None = 0,
	Top = 1,
	Left = 2,
	Bottom = 4,
	Right = 8,
	InsideHorizontal = 16,
	InsideVertical = 32,
	All = Top | Left | Bottom | Right,
}
