/// <summary>
/// A rectangle in the view's pixels, as the cell editor lays itself out: left, top, width, height.
/// </summary>
internal readonly struct Rect
{
	internal static readonly Rect Empty = new Rect(0, 0, 0, 0);

	internal Rect(int left, int top, int width, int height)
	{
		Left = left;
		Top = top;
		Width = width;
		Height = height;
	}

	internal static Rect From(PixelRect rect) { return new Rect(rect.Left(), rect.Top(), rect.Width(), rect.Height()); }

	internal int Left { get; }
	internal int Top { get; }
	internal int Width { get; }
	internal int Height { get; }
	internal int Right { get { return Left + Width; } }
	internal int Bottom { get { return Top + Height; } }
	internal bool IsEmpty { get { return Width <= 0 || Height <= 0; } }
}
