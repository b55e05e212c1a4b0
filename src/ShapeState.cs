/// <summary>
/// Bit flags for shape states; AllBits covers the low 16 bits, and Extended is the next bit above
/// them.
/// </summary>
internal enum ShapeState : int
{
	None = 0,
	Selected = 1,
	Moving = 2,
	Resizing = 4,
	Locked = 8,
	Hidden = 16,
	Editing = 32,
	Cropping = 64,
	Rotating = 128,
	Grouped = 256,
	AllBits = 65535,
	Extended = 65536,
}
