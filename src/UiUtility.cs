using SpreadsheetGear;

/// <summary>
/// The part of the UI utility class that the format dialogs use; the rest is in
/// SpreadsheetGear.Internal.cs.
/// </summary>
internal partial class UiUtility
{
	// The choices the format dialogs offer: cells take every horizontal alignment and underline, text in shapes,
	// charts and conditional formats the plain ones.
	internal static readonly HAlign[] HorizontalAlignments = { HAlign.General, HAlign.Left, HAlign.Center, HAlign.Right, HAlign.Fill, HAlign.Justify, HAlign.CenterAcrossSelection, HAlign.Distributed };
	internal static readonly HAlign[] TextHorizontalAlignments = { HAlign.Left, HAlign.Center, HAlign.Right, HAlign.Justify, HAlign.Distributed };
	internal static readonly UnderlineStyle[] UnderlineStyles = { UnderlineStyle.None, UnderlineStyle.Single, UnderlineStyle.Double, UnderlineStyle.SingleAccounting, UnderlineStyle.DoubleAccounting };
	internal static readonly UnderlineStyle[] TextUnderlineStyles = { UnderlineStyle.None, UnderlineStyle.Single, UnderlineStyle.Double };
	internal static readonly VAlign[] VerticalAlignments = { VAlign.Top, VAlign.Center, VAlign.Bottom, VAlign.Justify, VAlign.Distributed };
	/// <summary>
	/// Only the empty string becomes null, and only when convertEmpty is true. Null and non-empty
	/// text pass through unchanged.
	/// </summary>
	internal static string EmptyToNull(string text, bool convertEmpty = true)
	{
		if (convertEmpty && text != null && text.Length == 0)
		{
			return null;
		}
		return text;
	}
	/// <summary>
	/// Longer text is cut and padded with dots to exactly maxLength, so a 10-character text with
	/// maxLength 6 becomes the first 3 characters plus "...". maxLength must be at least 3, or
	/// Substring throws.
	/// </summary>
	internal static string Truncate(string text, int maxLength)
	{
		if (text.Length > maxLength)
		{
			text = text.Substring(0, maxLength - 3);
			text = text.PadRight(maxLength, '.');
		}
		return text;
	}
}
