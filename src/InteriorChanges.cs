using SpreadsheetGear;

/// <summary>
/// The interior (fill colour and pattern) a dialog chose for cells or a conditional format. Each
/// setter also sets a flag, so only what was chosen is applied.
/// </summary>
internal class InteriorChanges
{
	private int color;
	private Pattern pattern;
	private InteriorFlags flags;

	internal string GetOperatorString()
	{
		return "Format Interior";
	}

	internal void SetColor(int value)
	{
		color = value;
		flags |= InteriorFlags.Color;
	}

	internal void SetPattern(Pattern value)
	{
		pattern = value;
		flags |= InteriorFlags.Pattern;
	}

	/// <summary>
	/// The pattern is written first, so a colour chosen with it lands on the new pattern.
	/// </summary>
	internal void ApplyTo(IInterior interior)
	{
		if ((flags & InteriorFlags.Pattern) != 0)
			interior.Pattern = pattern;
		if ((flags & InteriorFlags.Color) != 0)
			interior.Color = color;
	}

	[System.Flags]
	private enum InteriorFlags
	{
		None = 0,
		Color = 1,
		Pattern = 2,
	}
}
