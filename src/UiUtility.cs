using SpreadsheetGear;

/// <summary>
/// The part of the UI utility class that the format dialogs use, and the lists the dialogs show;
/// the rest is in SpreadsheetGear.Internal.cs.
/// </summary>
internal partial class UiUtility
{
	internal static readonly HAlign[] HorizontalAlignments;
	internal static readonly HAlign[] TextHorizontalAlignments;
	internal static readonly UnderlineStyle[] UnderlineStyles;
	internal static readonly UnderlineStyle[] TextUnderlineStyles;
	internal static readonly VAlign[] VerticalAlignments;
	/// <summary>
	/// The choices the dialogs list, in the order they list them: the cells' alignments and
	/// underlines, the shorter lists of text in shapes and charts, the operators of a custom
	/// AutoFilter (the empty choice first, for the second condition) and the dynamic date filters.
	/// ParseOperator and ParseDynamicFilter accept only what is listed here.
	/// </summary>
	static UiUtility()
	{
		HorizontalAlignments = new[] { HAlign.General, HAlign.Left, HAlign.Center, HAlign.Right, HAlign.Fill, HAlign.Justify, HAlign.CenterAcrossSelection, HAlign.Distributed };
		TextHorizontalAlignments = new[] { HAlign.Left, HAlign.Center, HAlign.Right, HAlign.Justify, HAlign.Distributed };
		VerticalAlignments = new[] { VAlign.Top, VAlign.Center, VAlign.Bottom, VAlign.Justify, VAlign.Distributed };
		UnderlineStyles = new[] { UnderlineStyle.None, UnderlineStyle.Single, UnderlineStyle.Double, UnderlineStyle.SingleAccounting, UnderlineStyle.DoubleAccounting };
		TextUnderlineStyles = new[] { UnderlineStyle.None, UnderlineStyle.Single, UnderlineStyle.Double };
		FilterOperators = new[]
		{
			CustomFilterOperator.None2, CustomFilterOperator.EqualTo, CustomFilterOperator.DoesNotEqual, CustomFilterOperator.GreaterThan,
			CustomFilterOperator.GreaterThanOrEqualTo, CustomFilterOperator.LessThan, CustomFilterOperator.LessThanOrEqualTo,
			CustomFilterOperator.BeginsWith, CustomFilterOperator.DoesNotBeginWith, CustomFilterOperator.EndsWith,
			CustomFilterOperator.DoesNotEndWith, CustomFilterOperator.Contains, CustomFilterOperator.DoesNotContain
		};
		// Every date criterion, in the order of the enumeration; the averages are not dates.
		DynamicFilters = System.Array.FindAll((DynamicFilterCriteria[])System.Enum.GetValues(typeof(DynamicFilterCriteria)), IsDateCriteria);
	}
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
