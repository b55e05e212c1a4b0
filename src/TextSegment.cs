/// <summary>
/// Holds a measured piece of laid-out text: its left edge, width, height and whether it is text, a
/// space or a line break.
/// </summary>
internal struct TextSegment
{
	internal float Left;
	internal float Width;
	internal float Height;
	internal SegmentKind Kind;
}

internal enum SegmentKind
{
	Text,
	Space,
	LineBreak,
}
