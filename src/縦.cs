using System;
using SpreadsheetGear;

/// <summary>
/// Tells what a hyperlink points at.
/// </summary>
internal static class 縦
{
	/// <summary>
	/// A missing link counts as a link to a file or web page, the dialog's first choice.
	/// </summary>
	internal static 損 鯾(IHyperlink hyperlink)
	{
		if (hyperlink == null)
			return 損.鯾;
		if (hyperlink.Address != null && hyperlink.Address.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase))
			return 損.EmailAddress;
		return string.IsNullOrEmpty(hyperlink.Address) && !string.IsNullOrEmpty(hyperlink.SubAddress) ? 損.PlaceInDocument : 損.鯾;
	}
}

/// <summary>
/// What a hyperlink points at: 鯾 is a file or web page.
/// </summary>
internal enum 損
{
	鯾,
	PlaceInDocument,
	EmailAddress,
}
