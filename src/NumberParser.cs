using System.Globalization;

/// <summary>
/// Reads a number from the start of a text in a culture: the longest start that is a number.
/// </summary>
internal sealed class NumberParser
{
	private readonly CultureInfo culture;
	private readonly string text;
	private int parsed;

	internal NumberParser(CultureInfo culture, string text)
	{
		this.culture = culture;
		this.text = text;
	}

	internal bool TryParse(ref double number)
	{
		for (int length = text.Length; length > 0; length--)
		{
			if (double.TryParse(text.Substring(0, length), NumberStyles.Float | NumberStyles.AllowThousands, culture, out double value))
			{
				number = value;
				parsed = length;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Whether the number read was the whole text.
	/// </summary>
	internal bool IsComplete() { return parsed == text.Length; }
}
