using System;
using SpreadsheetGear;

/// <summary>
/// Tells what a hyperlink points at.
/// </summary>
internal static class HyperlinkKinds
{
	/// <summary>
	/// A missing link counts as a link to a file or web page, the dialog's first choice.
	/// </summary>
	internal static HyperlinkKind GetKind(IHyperlink hyperlink)
	{
		if (hyperlink == null)
			return HyperlinkKind.FileOrWebPage;
		if (hyperlink.Address != null && hyperlink.Address.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase))
			return HyperlinkKind.EmailAddress;
		return string.IsNullOrEmpty(hyperlink.Address) && !string.IsNullOrEmpty(hyperlink.SubAddress) ? HyperlinkKind.PlaceInDocument : HyperlinkKind.FileOrWebPage;
	}
}

/// <summary>
/// What a hyperlink points at.
/// </summary>
internal enum HyperlinkKind
{
	FileOrWebPage,
	PlaceInDocument,
	EmailAddress,
}
