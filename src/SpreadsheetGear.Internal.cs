/*
 * Holds the scroll-bar plumbing and UI helper routines for a spreadsheet view. ScrollRequest,
 * ScrollBarLayout and TextCancelEventArgs are plain value holders with paired get/set methods.
 * UiUtility maps file formats to save-dialog filter indexes and file extensions, turns filter
 * operators and dynamic date criteria into display text and back, and propagates check states
 * through filter trees. ScrollBarManager resolves its collaborators on each call through Context,
 * ScrollBars and Command, and refreshes four bars by calling the abstract UpdateScrollBar.
 * WorksheetScrollBarManager fills that in from the active view's scroll state, and after each
 * successful scroll it runs OnScrolled before refreshing the bars.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SpreadsheetGear;
using CheckListItem = IMenuItem;
using FilterTreeNode = ITreeNode;
using RefreshFlags = RepaintFlags;
using ScrollCommand = SpreadsheetGear.Commands.Command;
using TextMetrics = DeviceScale;
using ViewSettings = InvalidationState;
using WorkbookCloseState = CommandState;

/// <summary>
/// Pairs a scroll action with a numeric amount; the constructor stores both through the setter
/// methods.
/// </summary>
internal class ScrollRequest
{
	private double amount;
	[SpecialName]
	internal double Amount()
	{
		return amount;
	}
	[SpecialName]
	internal void Amount(double value)
	{
		amount = value;
	}
	private ScrollAction action;
	[SpecialName]
	internal ScrollAction Action()
	{
		return action;
	}
	[SpecialName]
	internal void Action(ScrollAction value)
	{
		action = value;
	}
	internal ScrollRequest(ScrollAction action, double amount)
	{
		Action(action);
		Amount(amount);
	}
}
/// <summary>
/// Holds scroll-bar geometry: the primary bar's edges, extent and position, plus a split region
/// with its own start, end and allowed range. The fields change only through the paired setters or
/// the two bulk setters below.
/// </summary>
internal class ScrollBarLayout
{
	private double left;
	[SpecialName]
	internal double Left()
	{
		return left;
	}
	[SpecialName]
	internal void Left(double value)
	{
		left = value;
	}
	private double top;
	[SpecialName]
	internal double Top()
	{
		return top;
	}
	[SpecialName]
	internal void Top(double value)
	{
		top = value;
	}
	private double right;
	[SpecialName]
	internal double Right()
	{
		return right;
	}
	[SpecialName]
	internal void Right(double value)
	{
		right = value;
	}
	private double bottom;
	[SpecialName]
	internal double Bottom()
	{
		return bottom;
	}
	[SpecialName]
	internal void Bottom(double value)
	{
		bottom = value;
	}
	private double extent;
	[SpecialName]
	internal double Extent()
	{
		return extent;
	}
	[SpecialName]
	internal void Extent(double value)
	{
		extent = value;
	}
	private bool isPrimaryVisible;
	[SpecialName]
	internal bool IsPrimaryVisible()
	{
		return isPrimaryVisible;
	}
	[SpecialName]
	internal void IsPrimaryVisible(bool value)
	{
		isPrimaryVisible = value;
	}
	private double position;
	[SpecialName]
	internal double Position()
	{
		return position;
	}
	[SpecialName]
	internal void Position(double value)
	{
		position = value;
	}
	private double splitStart;
	[SpecialName]
	internal double SplitStart()
	{
		return splitStart;
	}
	[SpecialName]
	internal void SplitStart(double value)
	{
		splitStart = value;
	}
	private double splitEnd;
	[SpecialName]
	internal double SplitEnd()
	{
		return splitEnd;
	}
	[SpecialName]
	internal void SplitEnd(double value)
	{
		splitEnd = value;
	}
	private double splitMinimum;
	[SpecialName]
	internal double SplitMinimum()
	{
		return splitMinimum;
	}
	[SpecialName]
	internal void SplitMinimum(double value)
	{
		splitMinimum = value;
	}
	private double splitMaximum;
	[SpecialName]
	internal double SplitMaximum()
	{
		return splitMaximum;
	}
	[SpecialName]
	internal void SplitMaximum(double value)
	{
		splitMaximum = value;
	}
	private bool isSplitVisible;
	[SpecialName]
	internal bool IsSplitVisible()
	{
		return isSplitVisible;
	}
	[SpecialName]
	internal void IsSplitVisible(bool value)
	{
		isSplitVisible = value;
	}
	/// <summary>
	/// Sets every split field in one call; nothing is checked, so start and end are not forced to
	/// lie between minimum and maximum.
	/// </summary>
	internal void SetSplit(bool visible, double start, double end, double minimum, double maximum)
	{
		IsSplitVisible(visible);
		SplitStart(start);
		SplitEnd(end);
		SplitMinimum(minimum);
		SplitMaximum(maximum);
	}
	/// <summary>
	/// Sets the primary bar's visibility, edges, extent and position together. Top, bottom and
	/// extent are stored as given, and Position is taken from rightValue.
	/// </summary>
	internal void SetPrimary(bool visible, double topValue, double leftValue, double bottomValue, double rightValue, double extentValue)
	{
		// Left is stored as leftValue minus rightValue plus one, not as passed; for example
		// leftValue 10 and rightValue 3 give a stored Left of 8.
		leftValue = leftValue - rightValue + 1.0;
		IsPrimaryVisible(visible);
		this.Top(topValue);
		Left(leftValue);
		Bottom(bottomValue);
		this.Right(rightValue);
		Extent(extentValue);
		Position(rightValue);
	}
}
/// <summary>
/// A cancellable event argument that also carries a text value, so a handler can both read or
/// replace the text and cancel the action.
/// </summary>
internal class TextCancelEventArgs : CancelEventArgs
{
	private string text;
	[SpecialName]
	internal string Text()
	{
		return text;
	}
	[SpecialName]
	internal void Text(string value)
	{
		text = value;
	}
}
internal partial class UiUtility
{
	/// <summary>
	/// Compile-time constant, so any branch that tests it is fixed when the code is built.
	/// </summary>
	internal const bool ShowDialogs = false;
	internal const int DefaultDialogWidth = 75;
	/// <summary>
	/// Dialog and explorer identifiers, kept as constants so every lookup uses the same spelling.
	/// </summary>
	internal const string AboutDialogName = "AboutDialog";
	internal const string AutoFilterCustomDialogName = "AutoFilterCustomDialog";
	internal const string AutoFilterTop10DialogName = "AutoFilterTop10Dialog";
	internal const string AutoFilterDateDialogName = "AutoFilterDateDialog";
	internal const string AutoShapeDialogName = "AutoShapeDialog";
	internal const string ChartExplorerName = "ChartExplorer";
	internal const string ColumnWidthDialogName = "ColumnWidthDialog";
	internal const string DataSeriesDialogName = "DataSeriesDialog";
	internal const string DeleteCellsDialogName = "DeleteCellsDialog";
	internal const string FindReplaceDialogName = "FindReplaceDialog";
	internal const string GoalSeekDialogName = "GoalSeekDialog";
	internal const string GotoDialogName = "GotoDialog";
	internal const string GroupDialogName = "GroupDialog";
	internal const string InsertCellsDialogName = "InsertCellsDialog";
	internal const string MessageBoxDialogName = "MessageBoxDialog";
	internal const string OptionsDialogName = "OptionsDialog";
	internal const string PasswordDialogName = "PasswordDialog";
	internal const string PasteSpecialDialogName = "PasteSpecialDialog";
	internal const string RangeExplorerName = "RangeExplorer";
	internal const string RowHeightDialogName = "RowHeightDialog";
	internal const string ShapeExplorerName = "ShapeExplorer";
	internal const string SheetProtectionDialogName = "SheetProtectionDialog";
	internal const string SortExplorerName = "SortExplorer";
	internal const string StandardWidthDialogName = "StandardWidthDialog";
	internal const string TrialDialogName = "TrialDialog";
	internal const string UngroupDialogName = "UngroupDialog";
	internal const string WorkbookExplorerName = "WorkbookExplorer";
	/// <summary>
	/// Fixed user-facing message texts for unsupported sheets, warnings and errors.
	/// </summary>
	internal const string DialogSheetNotSupportedMessage = "Dialog Sheet Not Supported";
	internal const string MacroSheetNotSupportedMessage = "Macro Sheet Not Supported";
	internal const string ModuleSheetNotSupportedMessage = "Visual Basic Module Sheet Not Supported";
	internal const string InvalidReferenceMessage = "Invalid Workbook or Display Reference";
	internal const string ProductName = "SpreadsheetGear";
	internal const string DeleteSeriesWarning = "This series will be permanently deleted from the chart.";
	internal const string DeleteShapesWarning = "The selected shapes will be permanently deleted.";
	internal const string DeleteSheetWarning = "This sheet will be permanently deleted from the workbook.";
	internal const string VeryHiddenWarning = "Making the sheet very hidden will make it inaccessible from the user interface.";
	internal const string UnhideSheetWarning = "The sheet will be unhidden in order to display it in the Workbook Designer.";
	internal const string MergeCellsWarning = "Merging cells will cause all data to be lost except for the upper-left most cell.";
	internal const string PrecisionAsDisplayedWarning = "Precision as displayed will cause data to permanently lose accuracy.";
	internal const string RemoveWorkbookWarning = "This workbook will be permanently removed from the workbook set.";
	internal const string MixedValidationWarning = "The selection contains more than one type of validation.\r\n\r\nAll validation will be replaced.";
	internal const string MixedConditionalFormatWarning = "The selection contains more than one type of conditional format.\r\n\r\nAll conditional formats will be replaced.";
	internal const string DuplicateFilenameMessage = "A workbook with the same filename is already opened.";
	internal const string InvalidHyperlinkMessage = "Hyperlink must be linked to a valid workbook file.";
	internal const string LockedCellsMessage = "Locked cells cannot be modified when protection is enabled.";
	internal const string LockedShapesMessage = "Locked shapes cannot be modified when protection is enabled.";
	internal const string UnableToEditMessage = "Unable to edit the current selection.";
	internal const string EvaluationTitle = "SpreadsheetGear Evaluation Version";
	internal const string EvaluationMessage = "Please contact Example Software LLC to license SpreadsheetGear for .NET.";
	/// <summary>
	/// Lower-case extensions; callers lower-case the file name before comparing, so matching
	/// ignores case.
	/// </summary>
	internal const string XlsxExtension = ".xlsx";
	internal const string XlsmExtension = ".xlsm";
	internal const string XlsExtension = ".xls";
	internal const string TxtExtension = ".txt";
	internal const string CsvExtension = ".csv";
	/// <summary>
	/// Each filter string alternates a description and a pattern, separated by '|'. Dialog filter
	/// indexes are 1-based, so the first pair is index 1.
	/// </summary>
	internal const string OpenFileFilter = "All Files (*.*)|*.*|Microsoft Excel Workbooks (*.xlsx;*.xlsm;*.xls;*.xlt)|*.xlsx;*.xlsm;*.xls;*.xlt|Text Files (*.txt;*.csv)|*.txt;*.csv";
	/// <summary>
	/// Holds five save choices in the order xlsx, xlsm, xls, txt, csv, which GetFilterIndex and
	/// GetFileFormat(int) rely on as indexes 1 to 5.
	/// </summary>
	internal const string SaveFileFilter = "Microsoft Excel Workbook (*.xlsx)|*.xlsx|Microsoft Excel Macro-Enabled Workbook (*.xlsm)|*.xlsm|Microsoft Excel 97-2003 Workbook (*.xls)|*.xls|Unicode Text (*.txt)|*.txt|CSV (Comma delimited) (*.csv)|*.csv";
	internal const string PictureFileFilter = "All Files (*.*)|*.*|All Pictures (*.emf;*.wmf;*.jpg;*.jpeg;*.png;*.bmp;*.dib;*.rle;*.gif)|*.emf;*.wmf;*.jpg;*.jpeg;*.png;*.bmp;*.dib;*.rle;*.gif|Windows Metafile (*.emf;*.wmf)|*.emf;*.wmf|JPEG File Interchange Format (*.jpg;*.jpeg)|*.jpg;*.jpeg|Portable Network Graphics (*.png)|*.png|Windows Bitmap (*.bmp;*.dib;*.rle)|*.bmp;*.dib;*.rle|Graphics Interchange Format (*.gif)|*.gif";
	/// <summary>
	/// Lookup tables that ParseOperator and ParseDynamicFilter search in order; the first entry
	/// whose display text matches wins.
	/// </summary>
	internal static readonly CustomFilterOperator[] FilterOperators;
	internal static readonly DynamicFilterCriteria[] DynamicFilters;
	/// <summary>
	/// Reads Row and Column as the unscaled width and height, then scales them with the metrics.
	/// </summary>
	internal static PointerInput ScaleLayout(TextMetrics metrics, PointerInput layout)
	{
		int width = layout.Row;
		int height = layout.Column;
		int scaledWidth = metrics.ScaleX(width);
		int scaledHeight = metrics.ScaleY(height);
		// If Matches reports false for these four values, a new PointerInput is built with every
		// other field copied. Otherwise the same instance is returned and nothing is allocated.
		if (!layout.Matches(width, height, scaledWidth, scaledHeight))
		{
			return new PointerInput(layout.Button, layout.Mode, layout.Kind, layout.ClickCount, width, height, scaledWidth, scaledHeight, layout.Extent, layout.Visible, layout.ControlDown, layout.AltDown, layout.ShiftDown);
		}
		return layout;
	}
	/// <summary>
	/// Maps a format to its 1-based position in SaveFileFilter. The switch gives raw slots 1, 2, 5,
	/// 6 and 4 for any other format, and slots from 3 up are shifted down by one.
	/// </summary>
	internal static int GetFilterIndex(FileFormat format)
	{
		int index = (format switch
		{
			FileFormat.OpenXMLWorkbook => 1, 
			FileFormat.OpenXMLWorkbookMacroEnabled => 2, 
			FileFormat.UnicodeText => 5, 
			FileFormat.CSV => 6, 
			_ => 4, 
		});
		// For example, CSV goes from 6 to 5 and the default goes from 4 to 3, the xls entry. The
		// result is always in the range 1 to 5.
		if (index >= 3)
		{
			index--;
		}
		return index;
	}
	/// <summary>
	/// The inverse of GetFilterIndex: indexes from 3 up are shifted up by one before the switch. So
	/// 3 becomes 4 and falls to Excel8, 4 becomes 5 (UnicodeText), and 5 becomes 6 (CSV). Any index
	/// outside these cases, including 0, also gives Excel8.
	/// </summary>
	internal static FileFormat GetFileFormat(int filterIndex)
	{
		if (filterIndex >= 3)
		{
			filterIndex++;
		}
		return filterIndex switch
		{
			1 => FileFormat.OpenXMLWorkbook, 
			2 => FileFormat.OpenXMLWorkbookMacroEnabled, 
			5 => FileFormat.UnicodeText, 
			6 => FileFormat.CSV, 
			_ => FileFormat.Excel8, 
		};
	}
	/// <summary>
	/// Picks the format from the extension, ignoring case. The name comes back unchanged when the
	/// extension is recognised. A null name throws on ToLower.
	/// </summary>
	internal static FileFormat GetFileFormat(string fileName, out string resultFileName)
	{
		resultFileName = fileName;
		if (fileName.ToLower().EndsWith(XlsxExtension))
		{
			return FileFormat.OpenXMLWorkbook;
		}
		if (fileName.ToLower().EndsWith(XlsmExtension))
		{
			return FileFormat.OpenXMLWorkbookMacroEnabled;
		}
		if (fileName.ToLower().EndsWith(XlsExtension))
		{
			return FileFormat.Excel8;
		}
		if (fileName.ToLower().EndsWith(TxtExtension))
		{
			return FileFormat.UnicodeText;
		}
		if (fileName.ToLower().EndsWith(CsvExtension))
		{
			return FileFormat.CSV;
		}
		// If no extension is recognised, ".xlsx" is appended and the workbook format is chosen.
		// For example, "Book1" becomes "Book1.xlsx" and "data.xml" becomes "data.xml.xlsx".
		resultFileName = fileName + XlsxExtension;
		return FileFormat.OpenXMLWorkbook;
	}
	/// <summary>
	/// Strips only the five known extensions, ignoring case; for example "Report.XLSX" gives
	/// "Report", while "Report.xlt" is returned unchanged.
	/// </summary>
	internal static string RemoveExtension(string fileName)
	{
		if (fileName.ToLower().EndsWith(XlsExtension))
		{
			return fileName.Remove(fileName.Length - XlsExtension.Length);
		}
		if (fileName.ToLower().EndsWith(XlsxExtension))
		{
			return fileName.Remove(fileName.Length - XlsxExtension.Length);
		}
		if (fileName.ToLower().EndsWith(XlsmExtension))
		{
			return fileName.Remove(fileName.Length - XlsmExtension.Length);
		}
		if (fileName.ToLower().EndsWith(TxtExtension))
		{
			return fileName.Remove(fileName.Length - TxtExtension.Length);
		}
		if (fileName.ToLower().EndsWith(CsvExtension))
		{
			return fileName.Remove(fileName.Length - CsvExtension.Length);
		}
		return fileName;
	}
	/// <summary>
	/// None2 and every unlisted operator map to a single space, so these cannot be told apart when
	/// the text is parsed back.
	/// </summary>
	internal static string GetOperatorText(CustomFilterOperator filterOperator)
	{
		return filterOperator switch
		{
			CustomFilterOperator.BeginsWith => "Begins with", 
			CustomFilterOperator.Contains => "Contains", 
			CustomFilterOperator.EndsWith => "Ends with", 
			CustomFilterOperator.EqualTo => "Equals", 
			CustomFilterOperator.GreaterThan => "Greater than", 
			CustomFilterOperator.GreaterThanOrEqualTo => "Greater than or equal to", 
			CustomFilterOperator.LessThan => "Less than", 
			CustomFilterOperator.LessThanOrEqualTo => "Less than or equal to", 
			CustomFilterOperator.None2 => " ", 
			CustomFilterOperator.DoesNotBeginWith => "Does not begin with", 
			CustomFilterOperator.DoesNotContain => "Does not contain", 
			CustomFilterOperator.DoesNotEndWith => "Does not end with", 
			CustomFilterOperator.DoesNotEqual => "Does not equal", 
			_ => " ", 
		};
	}
	/// <summary>
	/// Builds the display list in the same order as the input array, so list positions match array
	/// indexes.
	/// </summary>
	internal static List<string> GetOperatorTexts(CustomFilterOperator[] operators)
	{
		List<string> list = new List<string>();
		for (int i = 0; i < operators.Length; i++)
		{
			list.Add(GetOperatorText(operators[i]));
		}
		return list;
	}
	/// <summary>
	/// Matches by exact, case-sensitive comparison with each operator's display text. When no text
	/// matches, EqualTo is returned rather than an error.
	/// </summary>
	internal static CustomFilterOperator ParseOperator(string text)
	{
		for (int i = 0; i < FilterOperators.Length; i++)
		{
			CustomFilterOperator filterOperator = FilterOperators[i];
			if (string.Equals(GetOperatorText(filterOperator), text))
			{
				return filterOperator;
			}
		}
		return CustomFilterOperator.EqualTo;
	}
	/// <summary>
	/// Derives the label from the enum name. Insert(4, " ") turns "ThisWeek" into "This Week".
	/// YearToDate gets a second space at 7, giving "Year To Date". Remove(0, 16) drops the
	/// 16-character "AllDatesInPeriod" prefix, so "AllDatesInPeriodMarch" gives "March", and the
	/// quarters then get a space at 7, giving "Quarter 1".
	/// </summary>
	internal static string GetDynamicFilterText(DynamicFilterCriteria criteria)
	{
		return criteria switch
		{
			DynamicFilterCriteria.Today => criteria.ToString(), 
			DynamicFilterCriteria.Yesterday => criteria.ToString(), 
			DynamicFilterCriteria.Tomorrow => criteria.ToString(), 
			DynamicFilterCriteria.ThisWeek => criteria.ToString().Insert(4, " "), 
			DynamicFilterCriteria.LastWeek => criteria.ToString().Insert(4, " "), 
			DynamicFilterCriteria.NextWeek => criteria.ToString().Insert(4, " "), 
			DynamicFilterCriteria.ThisMonth => criteria.ToString().Insert(4, " "), 
			DynamicFilterCriteria.LastMonth => criteria.ToString().Insert(4, " "), 
			DynamicFilterCriteria.NextMonth => criteria.ToString().Insert(4, " "), 
			DynamicFilterCriteria.ThisQuarter => criteria.ToString().Insert(4, " "), 
			DynamicFilterCriteria.LastQuarter => criteria.ToString().Insert(4, " "), 
			DynamicFilterCriteria.NextQuarter => criteria.ToString().Insert(4, " "), 
			DynamicFilterCriteria.ThisYear => criteria.ToString().Insert(4, " "), 
			DynamicFilterCriteria.LastYear => criteria.ToString().Insert(4, " "), 
			DynamicFilterCriteria.NextYear => criteria.ToString().Insert(4, " "), 
			DynamicFilterCriteria.YearToDate => criteria.ToString().Insert(4, " ").Insert(7, " "), 
			DynamicFilterCriteria.AllDatesInPeriodJanuary => criteria.ToString().Remove(0, 16), 
			DynamicFilterCriteria.AllDatesInPeriodFebruary => criteria.ToString().Remove(0, 16), 
			DynamicFilterCriteria.AllDatesInPeriodMarch => criteria.ToString().Remove(0, 16), 
			DynamicFilterCriteria.AllDatesInPeriodApril => criteria.ToString().Remove(0, 16), 
			DynamicFilterCriteria.AllDatesInPeriodMay => criteria.ToString().Remove(0, 16), 
			DynamicFilterCriteria.AllDatesInPeriodJune => criteria.ToString().Remove(0, 16), 
			DynamicFilterCriteria.AllDatesInPeriodJuly => criteria.ToString().Remove(0, 16), 
			DynamicFilterCriteria.AllDatesInPeriodAugust => criteria.ToString().Remove(0, 16), 
			DynamicFilterCriteria.AllDatesInPeriodSeptember => criteria.ToString().Remove(0, 16), 
			DynamicFilterCriteria.AllDatesInPeriodOctober => criteria.ToString().Remove(0, 16), 
			DynamicFilterCriteria.AllDatesInPeriodNovember => criteria.ToString().Remove(0, 16), 
			DynamicFilterCriteria.AllDatesInPeriodDecember => criteria.ToString().Remove(0, 16), 
			DynamicFilterCriteria.AllDatesInPeriodQuarter1 => criteria.ToString().Remove(0, 16).Insert(7, " "), 
			DynamicFilterCriteria.AllDatesInPeriodQuarter2 => criteria.ToString().Remove(0, 16).Insert(7, " "), 
			DynamicFilterCriteria.AllDatesInPeriodQuarter3 => criteria.ToString().Remove(0, 16).Insert(7, " "), 
			DynamicFilterCriteria.AllDatesInPeriodQuarter4 => criteria.ToString().Remove(0, 16).Insert(7, " "), 
			_ => criteria.ToString(), 
		};
	}
	/// <summary>
	/// Keeps the input order, so each text's index matches the criterion's index in the array.
	/// </summary>
	internal static List<string> GetDynamicFilterTexts(DynamicFilterCriteria[] criteria)
	{
		List<string> list = new List<string>();
		for (int i = 0; i < criteria.Length; i++)
		{
			list.Add(GetDynamicFilterText(criteria[i]));
		}
		return list;
	}
	/// <summary>
	/// Compares exactly with each entry's generated label in DynamicFilters order. Unmatched text
	/// falls back to Today.
	/// </summary>
	internal static DynamicFilterCriteria ParseDynamicFilter(string text)
	{
		for (int i = 0; i < DynamicFilters.Length; i++)
		{
			DynamicFilterCriteria dynamicFilterCriteria = DynamicFilters[i];
			if (string.Equals(GetDynamicFilterText(dynamicFilterCriteria), text))
			{
				return dynamicFilterCriteria;
			}
		}
		return DynamicFilterCriteria.Today;
	}
	/// <summary>
	/// Only AboveAverage and BelowAverage count as non-date; every other value, including any not
	/// listed, is treated as a date criterion.
	/// </summary>
	internal static bool IsDateCriteria(DynamicFilterCriteria criteria)
	{
		switch (criteria)
		{
		case DynamicFilterCriteria.AboveAverage:
		case DynamicFilterCriteria.BelowAverage:
			return false;
		default:
			return true;
		}
	}
	/// <summary>
	/// Appends in array order and leaves existing entries in place.
	/// </summary>
	internal static void AddItems(IList target, CheckListItem[] items)
	{
		for (int i = 0; i < items.Length; i++)
		{
			target.Add(items[i]);
		}
	}
	internal static void AddItems(IList target, List<string> items)
	{
		for (int i = 0; i < items.Count; i++)
		{
			target.Add(items[i]);
		}
	}
	/// <summary>
	/// Every existing entry is removed before the new items are appended.
	/// </summary>
	internal static void ReplaceItems(IList target, FilterTreeNode[] items)
	{
		// Clear is called only when the list has entries.
		if (target.Count > 0)
		{
			target.Clear();
		}
		for (int i = 0; i < items.Length; i++)
		{
			target.Add(items[i]);
		}
	}
	/// <summary>
	/// Pushes this node's checked state down to every descendant, depth first, with Depth used as
	/// the child count.
	/// </summary>
	internal static void SetChildrenChecked(FilterTreeNode node)
	{
		bool isChecked = node.IsChecked;
		int count = node.Depth;
		for (int i = 0; i < count; i++)
		{
			FilterTreeNode child = node.GetChild(i);
			child.IsChecked = isChecked;
			SetChildrenChecked(child);
		}
	}
	/// <summary>
	/// Works bottom-up: it first recurses into every child that has children, then recomputes those
	/// children from their own children. A node whose children are all leaves is left unchanged
	/// here, and the node passed in is never updated itself.
	/// </summary>
	internal static void UpdateGroupStates(FilterTreeNode node)
	{
		bool hasGroups = false;
		int count = node.Depth;
		for (int i = 0; i < count; i++)
		{
			FilterTreeNode child = node.GetChild(i);
			if (child.Depth > 0)
			{
				hasGroups = true;
				UpdateGroupStates(child);
			}
		}
		if (!hasGroups)
		{
			return;
		}
		for (int j = 0; j < count; j++)
		{
			FilterTreeNode child2 = node.GetChild(j);
			if (child2.Depth > 0)
			{
				UpdateCheckedFromChildren(child2);
			}
		}
	}
	/// <summary>
	/// A node becomes checked only when all its children are checked. The loop stops at the first
	/// unchecked child, and a node with no children ends up checked.
	/// </summary>
	internal static void UpdateCheckedFromChildren(FilterTreeNode node)
	{
		bool allChecked = true;
		int count = node.Depth;
		for (int i = 0; i < count; i++)
		{
			if (!node.GetChild(i).IsChecked)
			{
				allChecked = false;
				break;
			}
		}
		node.IsChecked = allChecked;
	}
	/// <summary>
	/// After a node changes, each ancestor up to the root is recomputed in turn, so the nearest
	/// parent is settled before its own parent reads it.
	/// </summary>
	internal static void UpdateParents(FilterTreeNode node)
	{
		FilterTreeNode parent = node.Parent;
		if (parent != null)
		{
			UpdateCheckedFromChildren(parent);
			UpdateParents(parent);
		}
	}
	/// <summary>
	/// Hands off to the license check; any result or exception comes from there.
	/// </summary>
	internal static void VerifyLicense()
	{
		LicenseHelper.Verify();
	}
	/// <summary>
	/// Minimum is tested first, so if minimum exceeds maximum, a value below minimum returns
	/// minimum. Examples: Clamp(0, 7, 5) gives 5, Clamp(0, -2, 5) gives 0, and Clamp(0, 3, 5) gives
	/// 3.
	/// </summary>
	internal static int Clamp(int minimum, int value, int maximum)
	{
		if (value >= minimum)
		{
			if (value <= maximum)
			{
				return value;
			}
			return maximum;
		}
		return minimum;
	}
	/// <summary>
	/// True only when the counts match and each pair is equal by case-sensitive ordinal comparison,
	/// in order.
	/// </summary>
	internal static bool ItemsEqual(string[] texts, IList items)
	{
		if (texts.Length == items.Count)
		{
			for (int i = 0; i < texts.Length; i++)
			{
				string y = texts[i];
				// The cast throws InvalidCastException for a non-string item; a null item passes
				// and equals only a null text.
				string strB = (string)items[i];
				if (!string.Equals(y, strB))
				{
					return false;
				}
			}
			return true;
		}
		return false;
	}
	/// <summary>
	/// Null entries are skipped; an empty array gives false.
	/// </summary>
	internal static bool AnyChecked(CheckListItem[] items)
	{
		for (int i = 0; i < items.Length; i++)
		{
			CheckListItem item = items[i];
			if (item != null && item.IsChecked)
			{
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// With UseShellExecute on, the shell opens the name with its associated handler, so a document
	/// or a web address both work. The Process object is disposed after Start, but the started
	/// program keeps running.
	/// </summary>
	internal static void OpenDocument(string fileName)
	{
		using Process process = new Process();
		process.StartInfo.Arguments = "";
		process.StartInfo.CreateNoWindow = false;
		process.StartInfo.FileName = fileName;
		process.StartInfo.RedirectStandardOutput = false;
		process.StartInfo.UseShellExecute = true;
		process.Start();
	}
	/// <summary>
	/// Passes a fixed web address to OpenDocument so the shell opens it in the default browser.
	/// </summary>
	internal static void OpenPurchasePage()
	{
		UiUtility.OpenDocument("https://store.example/downloads/purchase.aspx");
	}
}
/// <summary>
/// A scroll manager for a sheet view: it lays out bars from the command's viewport bounds, sets bar
/// ranges from the active view's scroll state, and scrolls synchronously.
/// </summary>
internal abstract class WorksheetScrollBarManager : ScrollBarManager
{
	/// <summary>
	/// Called after a scroll succeeds and before the bars are refreshed.
	/// </summary>
	protected abstract void OnScrolled();
	/// <summary>
	/// Casts the active sheet with as, so the result is null when the active sheet is another view
	/// type.
	/// </summary>
	[SpecialName]
	internal ChartSheetView ActiveWorksheetView()
	{
		return this.ActiveSheet() as ChartSheetView;
	}
	internal WorksheetScrollBarManager(ScrollLayoutHost context)
		: base(context)
	{
	}
	/// <summary>
	/// All six viewport bounds are read first. The vertical bar sits at viewRight and viewTop with
	/// the given width, and the horizontal bar and box then share the bottom edge at viewHeight.
	/// </summary>
	internal override void LayoutScrollBars(double boxRatio, int verticalBarWidth, int horizontalBarHeight, bool showBox, bool showHorizontal, bool showVertical)
	{
		int viewLeft = Command().GetViewportLeft();
		int viewTop = Command().GetViewportTop();
		int viewRight = Command().GetViewportRight();
		int viewHeight = Command().GetViewportHeight();
		int viewWidth = Command().GetViewportWidth();
		int viewBottom = Command().GetViewportBottom();
		// Two reset calls with all flags false and zero sizes run before either bar is placed.
		ScrollBars().Configure(false, true, false, false, 0, 0, 0, 0, 0, 0);
		ScrollBars().Configure(false, false, false, false, 0, 0, 0, 0, 0, 0);
		if (showVertical)
		{
			ScrollBars().Configure(true, true, true, false, viewRight, viewRight, viewTop, viewTop, verticalBarWidth, viewBottom);
		}
		else
		{
			ScrollBars().Configure(true, true, false, false, 0, 0, 0, 0, 0, 0);
		}
		// Tracks the box's right edge: viewRight widened by the vertical bar when that bar is
		// shown, or the start of the horizontal bar when the box is shown.
		int end = viewRight;
		if (showVertical)
		{
			end += verticalBarWidth;
		}
		if (showHorizontal)
		{
			int start;
			if (showBox)
			{
				// The box's position is the ratio applied to the view's width and truncated toward
				// zero. For example, a ratio of 0.25 with width 400 gives 100. The box's size then
				// measures from this point.
				start = (int)(boxRatio * viewWidth);
				end = start;
			}
			else
			{
				start = viewLeft;
			}
			// The horizontal bar runs from its start to viewRight, so a larger ratio makes it
			// narrower.
			int size = viewRight - start;
			ScrollBars().Configure(true, false, true, false, start, start, viewHeight, viewHeight, size, horizontalBarHeight);
		}
		else
		{
			ScrollBars().Configure(true, false, false, false, 0, 0, 0, 0, 0, 0);
		}
		if (showBox)
		{
			// The box width is measured from viewLeft. With viewLeft 0 and a start of 100 it is
			// 100 wide; when the horizontal bar is hidden it reaches viewRight plus any vertical
			// bar width.
			int size = end - viewLeft;
			ScrollBars().Configure(true, viewLeft, viewHeight, size, horizontalBarHeight);
		}
		else
		{
			ScrollBars().Configure(false, 0, 0, 0, 0);
		}
	}
	/// <summary>
	/// Sets one bar's range from the active view: the maximum is the viewport size plus the
	/// furthest offset, and a page equals the viewport.
	/// </summary>
	internal override void UpdateScrollBar(bool primary, bool vertical)
	{
		// Returns early when this overload of Configure returns false, leaving the bar unchanged.
		if (!ScrollBars().Configure(primary, vertical))
		{
			return;
		}
		ChartSheetView.ScrollState scrollExtent = ActiveWorksheetView().GetScrollState();
		int position;
		int range;
		int first;
		if (vertical)
		{
			position = scrollExtent.GetVerticalOffset();
			range = scrollExtent.GetVerticalMax();
			first = ((SheetView)ActiveWorksheetView()).ViewportHeight();
		}
		else
		{
			position = scrollExtent.GetHorizontalOffset();
			range = scrollExtent.GetHorizontalMax();
			first = ActiveWorksheetView().ViewportWidth();
		}
		// Example: viewport 20, greatest offset 80, offset 30 gives minimum 0, maximum 100, page
		// 20 and value 30.
		int minimum = 0;
		int maximum = first + range;
		int smallChange = 1;
		int largeChange = first;
		int value = position;
		// A page is at least 1 even when the viewport size is zero or less.
		largeChange = Math.Max(largeChange, 1);
		value = UiUtility.Clamp(minimum, value, maximum);
		// An empty or inverted range, where maximum is 0 or less, sets every setting to 1, so the
		// bar shows a fixed range.
		if (maximum <= minimum)
		{
			int one = 1;
			largeChange = one;
			smallChange = one;
			value = one;
			maximum = one;
			minimum = one;
		}
		ScrollBars().Configure(primary, vertical, minimum, maximum, smallChange, largeChange, value);
	}
	/// <summary>
	/// Runs the scroll at once and wraps the result in a completed task; job and animate are not
	/// read.
	/// </summary>
	internal override Task<bool> ScrollAsync(UiJob job, bool forward, RefreshMode mode, bool byPage, int amount, bool animate)
	{
		return AsyncBridge.FromResult(Scroll(forward, mode, byPage, amount));
	}
	/// <summary>
	/// Uses the same path as ScrollAsync, so isHorizontal, select, job and animate have no effect
	/// here; the axis is left to the view's Scroll.
	/// </summary>
	internal override Task<bool> ScrollByAsync(UiJob job, bool isHorizontal, bool forward, RefreshMode mode, bool byPage, int amount, bool animate, bool select)
	{
		return AsyncBridge.FromResult(Scroll(forward, mode, byPage, amount));
	}
	/// <summary>
	/// Only a scroll the view reports as done triggers OnScrolled and then a refresh of all four
	/// bars; otherwise the bars are not touched.
	/// </summary>
	private bool Scroll(bool forward, RefreshMode mode, bool byPage, int amount)
	{
		bool scrolled = ActiveWorksheetView().Scroll(forward, mode, byPage, amount);
		if (scrolled)
		{
			this.OnScrolled();
			base.UpdateScrollBars();
		}
		return scrolled;
	}
}
internal abstract partial class ScrollBarManager
{
	/// <summary>
	/// Root of the collaborator chain. Every accessor below walks from it on each call instead of
	/// caching, so a swapped command or active sheet is seen straight away.
	/// </summary>
	private ScrollLayoutHost context;
	[SpecialName]
	internal ScrollLayoutHost Context()
	{
		return context;
	}
	private bool isEnabled;
	[SpecialName]
	internal bool Enabled()
	{
		return isEnabled;
	}
	[SpecialName]
	internal void Enabled(bool value)
	{
		isEnabled = value;
	}
	private bool isDisposed;
	[SpecialName]
	internal bool IsDisposed()
	{
		return isDisposed;
	}
	/// <summary>
	/// The base always returns true, whatever the Enabled field holds; subclasses may override it.
	/// </summary>
	[SpecialName]
	internal virtual bool IsEnabled()
	{
		return true;
	}
	[SpecialName]
	internal WorkbookCloseState CloseState()
	{
		return this.Closer().GetCommandManager().ActiveValidator;
	}
	[SpecialName]
	internal ViewSettings Options()
	{
		return this.Command().GetOptions();
	}
	[SpecialName]
	internal WorkbookCloser Closer()
	{
		return ScrollBars().GetCloser();
	}
	[SpecialName]
	internal ScrollBarSet ScrollBars()
	{
		return this.Context().ScrollBars();
	}
	[SpecialName]
	internal SheetCommandBase Command()
	{
		return ScrollBars().GetCommand();
	}
	[SpecialName]
	internal SheetView ActiveSheet()
	{
		return this.Command().GetActiveTarget();
	}
	internal ScrollBarManager(ScrollLayoutHost context)
	{
		this.context = context;
		isEnabled = true;
	}
	internal abstract void LayoutScrollBars(double boxRatio, int verticalBarWidth, int horizontalBarHeight, bool showBox, bool showHorizontal, bool showVertical);
	internal abstract void UpdateScrollBar(bool primary, bool vertical);
	/// <summary>
	/// Refreshes the bars only when the options report a pending update, then clears just the
	/// ScrollBars flag, so any other pending flags stay set.
	/// </summary>
	internal void RefreshIfNeeded()
	{
		if (Options().HasPendingUpdate())
		{
			UpdateScrollBars();
			Options().ClearPending(RefreshFlags.ScrollBars);
		}
	}
	/// <summary>
	/// The base returns the index unchanged; subclasses may adjust it.
	/// </summary>
	internal virtual int AdjustScrollValue(bool primary, bool vertical, bool backward, int index)
	{
		return index;
	}
	internal void RunCommand(ScrollCommand command)
	{
		this.Command().Execute(command);
	}
	/// <summary>
	/// The fixed order covers both primary and secondary bars, first vertical, then horizontal.
	/// Once disposed, nothing is updated.
	/// </summary>
	internal void UpdateScrollBars()
	{
		if (!isDisposed)
		{
			UpdateScrollBar(true, true);
			UpdateScrollBar(false, true);
			UpdateScrollBar(true, false);
			UpdateScrollBar(false, false);
		}
	}
}
