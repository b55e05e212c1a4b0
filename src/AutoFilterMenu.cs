/*
 * Builds and drives the drop-down menu for one AutoFilter column. Attach binds the menu to a
 * filter button shape and has the host create the fixed top-level entries. Populate then reads the
 * column's stored filter, scans the column's cells, rebuilds the filter submenus and builds the
 * checkable value tree. HandleCommandAsync routes a clicked entry, the OK button, or a colour or
 * icon picker to a sort, a dialog or an AutoFilter command run through the workbook set's command
 * manager. Every entry, node, picker and dialog comes from the IAutoFilterMenuHost. The state that
 * ReadFilter and ScanColumn fill is kept in fields that the menu builders and dialogs read back,
 * so Populate must follow Attach, and ReleaseScratch must follow Populate.
 */
using System;
using System.Collections.Generic;
using ColorPicker = IItemPicker;
using FilterComparison = CustomFilterOperator;
using FilterTreeNode = ITreeNode;
using IconPicker = IIconPicker;
using MenuEntry = IMenuItem;
using ViewHelpers = UiUtility;

/// <summary>
/// Holds the state of one column's filter menu; each Attach call rebinds it to a filter button
/// shape, and each Populate call refills it from the current sheet contents.
/// </summary>
internal class AutoFilterMenu
{
	/// <summary>
	/// Factory and display callbacks supplied by the UI layer; the menu creates no controls of its
	/// own and goes through these for every entry, node, picker and dialog.
	/// </summary>
	internal interface IAutoFilterMenuHost
	{
		/// <summary>
		/// Called once by CreateMenuItems with the eleven top-level entries, in display order.
		/// </summary>
		void AddItems(MenuEntry[] items);

		/// <summary>
		/// Called by BuildValueTree with a one-element array that holds the (Select All) root node.
		/// </summary>
		void AddNodes(FilterTreeNode[] nodes);

		/// <summary>
		/// The name passed here is the key that HandleCommandAsync switches on; the text is the
		/// caption.
		/// </summary>
		MenuEntry CreateItem(MenuEntryKind kind, MenuEntryStyle style, string name, string text);

		MenuEntry CreateSeparator();

		/// <summary>
		/// May return null; BuildValueTree then stops without building or adding a tree.
		/// </summary>
		FilterTreeNode CreateNode(object value, string label, bool isChecked);

		/// <summary>
		/// Takes the total number of colours and reports how many of them fit inline; when the
		/// picker comes back null, AddColorItems adds no More entry.
		/// </summary>
		void CreatePicker(MenuEntry owner, int count, out int visibleCount, out ColorPicker picker);

		void CreatePicker(MenuEntry owner, int count, out int visibleCount, out IconPicker picker);

		/// <summary>
		/// Shows a dialog by name with no options; ShowSortExplorer uses this overload.
		/// </summary>
		DialogHandle ShowDialog(string name);

		/// <summary>
		/// Shows a named dialog with options; the filter dialogs pass this menu as the owner
		/// through these options.
		/// </summary>
		DialogHandle ShowDialog(string name, DialogOptions options);
	}

	/// <summary>
	/// Set once by the constructor and never replaced.
	/// </summary>
	private IAutoFilterMenuHost host;

	/// <summary>
	/// Obtained in Attach for the sheet's workbook set; supplies the command manager, the sort
	/// history and the workbook set used for the culture.
	/// </summary>
	private WorkbookCloser controller;

	private RangeAdapter sheet;

	/// <summary>
	/// Filter button shape; its top-left cell decides which column the menu filters.
	/// </summary>
	private SpreadsheetGear.Shapes.IShape shape;

	/// <summary>
	/// Captured in Attach; IsAttached compares it with the sheet's current AutoFilter to detect
	/// that the filter was replaced.
	/// </summary>
	private SpreadsheetGear.IAutoFilter autoFilter;

	/// <summary>
	/// Lazy cache filled by FilterRange and cleared only by ResetFilterRange.
	/// </summary>
	private SpreadsheetGear.IRange filterRange;

	private ValueStatistics valueStatistics;

	/// <summary>
	/// Operator of the column's stored filter as read by ReadFilter; UpdateMenuItems uses it to
	/// decide which preset entry to mark.
	/// </summary>
	private SpreadsheetGear.AutoFilterOperator filterOperator;

	/// <summary>
	/// Working operator for the Top 10 dialog, kept apart from filterOperator; ReadFilter resets it
	/// to And and ShowTop10Dialog overwrites it.
	/// </summary>
	private SpreadsheetGear.AutoFilterOperator dialogOperator;

	/// <summary>
	/// Comparisons parsed from Criteria1 and Criteria2 by ParseCriteria; None2 when a criterion is
	/// absent or the operator carries no comparison.
	/// </summary>
	private FilterComparison firstComparison;

	private FilterComparison secondComparison;

	/// <summary>
	/// Preset conditions handed to the custom filter dialog; ReadFilter resets both to None2 before
	/// each menu is shown.
	/// </summary>
	private FilterComparison dialogFirstCondition;

	private FilterComparison dialogSecondCondition;

	/// <summary>
	/// Meaningful only when filterOperator is Dynamic; otherwise it keeps the Today default that
	/// ReadFilter sets.
	/// </summary>
	private SpreadsheetGear.DynamicFilterCriteria dynamicCriteria;

	/// <summary>
	/// Values collected from the visible cells of the column; created on the first scan, then
	/// cleared and refilled by each ScanColumn.
	/// </summary>
	private FilterValue.ValueSet values;

	/// <summary>
	/// Colour and icon collections gathered by ScanColumn, with the same create-once,
	/// clear-per-scan lifetime as values.
	/// </summary>
	private ColorEntry.Collection cellColors;

	private ColorEntry.Collection fontColors;

	private IconEntry.Collection icons;

	/// <summary>
	/// Set only for a CellColor filter and null otherwise; AddColorItems matches swatches against
	/// it.
	/// </summary>
	private CellFill filterFill;

	/// <summary>
	/// Set only for a FontColor filter and Colors.Empty otherwise.
	/// </summary>
	private SpreadsheetGear.Color filterFontColor;

	/// <summary>
	/// Set only for an Icon filter and null otherwise.
	/// </summary>
	private IconCriteria filterIcon;

	/// <summary>
	/// Labels selected by the stored filter, each stored as both key and value; null means no label
	/// selection, which IsLabelSelected treats as nothing selected.
	/// </summary>
	private Dictionary<string, string> selectedLabels;

	/// <summary>
	/// Date groups selected by a value-list filter, keyed by the group item itself; null when there
	/// are none.
	/// </summary>
	private Dictionary<SpreadsheetGear.AutoFilterDateTimeGroupItem, SpreadsheetGear.AutoFilterDateTimeGroupItem> selectedDates;

	/// <summary>
	/// Created by LoadFilter in the workbook set's culture and closed by ReleaseScratch; its A1
	/// cell is the formatter for date and time labels in the tree.
	/// </summary>
	private SpreadsheetGear.IWorkbook scratchWorkbook;

	private SpreadsheetGear.IRange scratchCell;

	/// <summary>
	/// Count or percent of a Top or Bottom filter; 0 for any other operator.
	/// </summary>
	private int topItemCount;

	/// <summary>
	/// Count shown by the Top 10 dialog; ReadFilter resets it to 0 and ShowTop10Dialog sets it to
	/// 10.
	/// </summary>
	private int dialogTopCount;

	/// <summary>
	/// Criterion texts with the operator prefix and wildcards removed; null when the criterion is
	/// absent, not a string, empty, or has no recognised prefix.
	/// </summary>
	private string firstText;

	private string secondText;

	/// <summary>
	/// Caption for the header entry, at most 20 characters; ScanColumn falls back to the column
	/// name when the header cell is empty.
	/// </summary>
	private string headerText;

	/// <summary>
	/// True when the filter range has at least one row below the header; sorting is offered only
	/// then.
	/// </summary>
	private bool hasRows;

	private bool isFilterOn;

	/// <summary>
	/// Flag set by ShowCustomDialog: true only for Custom Filter, false for every other comparison
	/// preset.
	/// </summary>
	private bool skipRefresh;

	/// <summary>
	/// True only for the filter made of the single criterion "&lt;&gt;": operator None,
	/// DoesNotEqual with empty text and no second text.
	/// </summary>
	private bool isNonBlankFilter;

	private MenuEntry sortAscendingItem;

	private MenuEntry sortDescendingItem;

	private MenuEntry clearFilterItem;

	private MenuEntry headerItem;

	private MenuEntry customSortItem;

	private MenuEntry numberFiltersItem;

	private MenuEntry textFiltersItem;

	private MenuEntry dateFiltersItem;

	private MenuEntry colorFiltersItem;

	private MenuEntry iconFiltersItem;

	/// <summary>
	/// Root of the value tree; every value, year and the blanks node hang under it.
	/// </summary>
	private FilterTreeNode selectAllNode;

	/// <summary>
	/// Last child of the root when the column has blanks, otherwise null; CollectSelection
	/// recognises it by reference.
	/// </summary>
	private FilterTreeNode blanksNode;

	/// <summary>
	/// Per-level counts of tree nodes created by BuildValueTree; valueCount covers text values,
	/// years and the blanks node.
	/// </summary>
	private int valueCount;

	private int monthCount;

	private int dayCount;

	private int hourCount;

	private int minuteCount;

	private int secondCount;

	/// <summary>
	/// hasBlanks says the column contains empty cells; blanksSelected says the stored filter
	/// includes them.
	/// </summary>
	private bool hasBlanks;

	private bool blanksSelected;

	/// <summary>
	/// Only stores the host; Attach must run before any member that reads the shape, sheet or
	/// filter.
	/// </summary>
	internal AutoFilterMenu(IAutoFilterMenuHost menuHost)
	{
		host = menuHost;
	}

	internal SpreadsheetGear.IAutoFilter AutoFilter()
	{
		return autoFilter;
	}

	internal ColorEntry.Collection CellColors()
	{
		return cellColors;
	}

	internal ColorEntry.Collection FontColors()
	{
		return fontColors;
	}

	internal IconEntry.Collection Icons()
	{
		return icons;
	}

	internal RangeAdapter.AutoFilterNode AutoFilterCore()
	{
		return AutoFilter() as RangeAdapter.AutoFilterNode;
	}

	internal SpreadsheetGear.AutoFilterOperator Operator()
	{
		return filterOperator;
	}

	/// <summary>
	/// Asks the AutoFilter node for its range once and then reuses it; after the filter range
	/// changes, ResetFilterRange must be called or stale bounds are used.
	/// </summary>
	internal SpreadsheetGear.IRange FilterRange()
	{
		if (filterRange == null)
		{
			filterRange = AutoFilterCore().GetRange();
		}
		return filterRange;
	}

	internal FilterValue.ValueSet Values()
	{
		return values;
	}

	internal ValueStatistics Statistics()
	{
		return valueStatistics;
	}

	internal CellFill FilterFill()
	{
		return filterFill;
	}

	internal IconCriteria FilterIcon()
	{
		return filterIcon;
	}

	/// <summary>
	/// Uses the column of the shape's top-left cell as the filtered column.
	/// </summary>
	internal int Column()
	{
		return Shape().TopLeftCell.Column;
	}

	internal SpreadsheetGear.Commands.CommandManager CommandManager()
	{
		return Controller().GetCommandManager();
	}

	internal FilterComparison FirstComparison()
	{
		return firstComparison;
	}

	internal FilterComparison SecondComparison()
	{
		return secondComparison;
	}

	internal string FirstText()
	{
		return firstText;
	}

	internal string SecondText()
	{
		return secondText;
	}

	internal bool IsNonBlankFilter()
	{
		return isNonBlankFilter;
	}

	/// <summary>
	/// Spans the filtered column over every row of the filter range, header included; for a range
	/// that starts at row 4 with RowCount 6 and a shape in column 2, it covers rows 4 through 9 of
	/// column 2.
	/// </summary>
	internal SpreadsheetGear.IRange ColumnRange()
	{
		SpreadsheetGear.IRange range = FilterRange();
		int column = Column();
		int row = range.Row;
		int lastRow = range.Row + range.RowCount - 1;
		return Sheet().Cells[row, column, lastRow, column];
	}

	/// <summary>
	/// Keeps every column of the filter range but drops its header row; with the range above it
	/// covers rows 5 through 9. SortAsync and ShowSortExplorer work on this range.
	/// </summary>
	internal SpreadsheetGear.IRange DataRange()
	{
		SpreadsheetGear.IRange range = FilterRange();
		int row = range.Row + 1;
		int column = range.Column;
		int lastRow = range.Row + range.RowCount - 1;
		int lastColumn = range.Column + range.ColumnCount - 1;
		return Sheet().Cells[row, column, lastRow, lastColumn];
	}

	internal Dictionary<SpreadsheetGear.AutoFilterDateTimeGroupItem, SpreadsheetGear.AutoFilterDateTimeGroupItem> SelectedDates()
	{
		return selectedDates;
	}

	internal SpreadsheetGear.DynamicFilterCriteria DynamicCriteria()
	{
		return dynamicCriteria;
	}

	/// <summary>
	/// Zero-based offset of the column inside the filter range; it indexes Filters and is the field
	/// given to the filter and sort commands. For a range that starts at column 1 with the shape in
	/// column 3, it is 2.
	/// </summary>
	internal int FieldIndex()
	{
		return Column() - FilterRange().Column;
	}

	internal SpreadsheetGear.IFilter CurrentFilter()
	{
		return AutoFilter().Filters[FieldIndex()];
	}

	internal SpreadsheetGear.Color FilterFontColor()
	{
		return filterFontColor;
	}

	internal bool HasRows()
	{
		return hasRows;
	}

	internal string HeaderText()
	{
		return headerText;
	}

	internal bool HasBlanks()
	{
		return hasBlanks;
	}

	/// <summary>
	/// True when the stored filter is a label selection, a date selection or the non-blank filter
	/// and none of the five filter submenus has IsChecked set; false whenever there is no such
	/// selection.
	/// </summary>
	internal bool ShowsFilterMenus()
	{
		if (SelectedLabels() != null || SelectedDates() != null || IsNonBlankFilter())
		{
			if (numberFiltersItem.IsChecked || textFiltersItem.IsChecked || dateFiltersItem.IsChecked || colorFiltersItem.IsChecked || iconFiltersItem.IsChecked)
			{
				return false;
			}
			return true;
		}
		return false;
	}

	internal bool SkipRefresh()
	{
		return skipRefresh;
	}

	internal void SkipRefresh(bool value)
	{
		skipRefresh = value;
	}

	internal bool IsFilterOn()
	{
		return isFilterOn;
	}

	internal bool IsCurrentFilterOn()
	{
		return CurrentFilter().On;
	}

	internal IAutoFilterMenuHost Host()
	{
		return host;
	}

	internal SpreadsheetGear.AutoFilterOperator DialogOperator()
	{
		return dialogOperator;
	}

	internal void DialogOperator(SpreadsheetGear.AutoFilterOperator value)
	{
		dialogOperator = value;
	}

	internal FilterComparison DialogFirstCondition()
	{
		return dialogFirstCondition;
	}

	internal void DialogFirstCondition(FilterComparison value)
	{
		dialogFirstCondition = value;
	}

	internal FilterComparison DialogSecondCondition()
	{
		return dialogSecondCondition;
	}

	internal void DialogSecondCondition(FilterComparison value)
	{
		dialogSecondCondition = value;
	}

	internal int DialogTopCount()
	{
		return dialogTopCount;
	}

	internal void DialogTopCount(int value)
	{
		dialogTopCount = value;
	}

	internal SpreadsheetGear.Shapes.IShape Shape()
	{
		return shape;
	}

	internal SpreadsheetGear.IRange ScratchCell()
	{
		return scratchCell;
	}

	internal SpreadsheetGear.IWorkbook ScratchWorkbook()
	{
		return scratchWorkbook;
	}

	internal int TopItemCount()
	{
		return topItemCount;
	}

	internal WorkbookCloser Controller()
	{
		return controller;
	}

	internal Dictionary<string, string> SelectedLabels()
	{
		return selectedLabels;
	}

	/// <summary>
	/// FilterByIconAsync resolves icon criteria against the IconSets of this book.
	/// </summary>
	internal StreamingWorkbook IconResources()
	{
		return Sheet().Book;
	}

	/// <summary>
	/// Casts the controller's workbook set; LoadFilter reads its Culture for the scratch workbook.
	/// </summary>
	internal WorkbookSetImpl CommandSource()
	{
		return (WorkbookSetImpl)Controller().WorkbookSet;
	}

	internal RangeAdapter Sheet()
	{
		return sheet;
	}

	internal void ResetFilterRange()
	{
		filterRange = null;
	}

	/// <summary>
	/// Drops the per-Populate selections and closes the scratch workbook; Close is called without a
	/// null check, so this must follow LoadFilter and run once per Populate.
	/// </summary>
	internal void ReleaseScratch()
	{
		selectedLabels = null;
		selectedDates = null;
		scratchCell = null;
		scratchWorkbook.Close();
		scratchWorkbook = null;
	}

	/// <summary>
	/// Binds the menu to the shape, its sheet and that sheet's AutoFilter, then creates the fixed
	/// top-level entries that Populate fills later.
	/// </summary>
	internal void Attach(SpreadsheetGear.Shapes.IShape filterShape)
	{
		shape = filterShape;
		sheet = filterShape.Sheet as RangeAdapter;
		controller = WorkbookCloser.Get(sheet.Workbook.WorkbookSet, true);
		autoFilter = ((SpreadsheetGear.IWorksheet)filterShape.Sheet).AutoFilter;
		CreateMenuItems();
	}

	/// <summary>
	/// False once the shape is missing or disposed, or when the sheet now holds a different
	/// AutoFilter object from the one captured in Attach.
	/// </summary>
	internal bool IsAttached()
	{
		if (Shape() != null && !Shape().IsDisposed)
		{
			return Sheet().AutoFilter == AutoFilter();
		}
		return false;
	}

	/// <summary>
	/// LoadFilter must run first: it creates the scratch cell and fills the filter state and value
	/// set that UpdateMenuItems and BuildValueTree read.
	/// </summary>
	internal void Populate()
	{
		LoadFilter();
		UpdateMenuItems();
		BuildValueTree();
	}

	/// <summary>
	/// Dispatches by source type and then by name. The OK button applies the tree selection, menu
	/// entries sort, filter or open a dialog, and pickers filter by the chosen colour or icon.
	/// Entries that only open a dialog fall through to a completed task, and an unknown name throws
	/// NotImplementedException.
	/// </summary>
	internal System.Threading.Tasks.Task HandleCommandAsync(UiJob job, object source)
	{
		if (source is DialogButton)
		{
			DialogButton button = source as DialogButton;
			if (button.Name == "buttonOK")
			{
				// With (Select All) checked, the filter is cleared rather than listing every
				// value.
				if (selectAllNode.IsChecked)
				{
					clearFilterItem.IsChecked = false;
					return ClearFilterAsync(job);
				}
				object criteria1 = null;
				object criteria2 = null;
				// allButBlanks comes back true only when every tree node except the blanks node is
				// checked and the blanks node is not.
				CollectSelection(out var labels, out var dates, out var allButBlanks);
				SpreadsheetGear.AutoFilterOperator filterOp;
				// Every value except the blanks is checked, so a single "<>" criterion is used.
				// ParseCriteria reads it back as DoesNotEqual with empty text, which ReadFilter
				// recognises as the non-blank filter.
				if (allButBlanks)
				{
					filterOp = SpreadsheetGear.AutoFilterOperator.None;
					criteria1 = "<>";
				}
				else
				{
					filterOp = SpreadsheetGear.AutoFilterOperator.Values;
					// A checked blanks node is sent as the extra label "="; criteria1 stays null
					// when no label is checked, and criteria2 stays null when no date group is.
					if (HasBlanks() && blanksNode.IsChecked)
					{
						labels.Add("=");
					}
					if (labels.Count > 0)
					{
						criteria1 = labels.ToArray();
					}
					if (dates.Count > 0)
					{
						criteria2 = dates;
					}
				}
				clearFilterItem.IsChecked = true;
				return ApplyFilterAsync(job, criteria1, criteria2, filterOp);
			}
			throw new NotImplementedException("Not Implemented Button: " + button.Name);
		}
		if (source is MenuEntry)
		{
			MenuEntry item = source as MenuEntry;
			switch (item.Name)
			{
			case "sortAscendingMenuItem":
				return SortAsync(job, SpreadsheetGear.SortOrder.Ascending);
			case "sortDescendingMenuItem":
				return SortAsync(job, SpreadsheetGear.SortOrder.Descending);
			case "sortCustomMenuItem":
				ShowSortExplorer();
				break;
			case "clearFilterMenuItem":
				return ClearFilterAsync(job);
			case "filterCustomMenuItem":
				// Custom Filter opens on EqualTo with no second condition and sets skipRefresh;
				// the single-comparison presets below leave skipRefresh false.
				ShowCustomDialog(FilterComparison.EqualTo, FilterComparison.None2, true);
				break;
			case "filterEqualMenuItem":
				ShowCustomDialog(FilterComparison.EqualTo);
				break;
			case "filterNotEqualMenuItem":
				ShowCustomDialog(FilterComparison.DoesNotEqual);
				break;
			case "filterGreaterThanMenuItem":
				ShowCustomDialog(FilterComparison.GreaterThan);
				break;
			case "filterGreaterThanOrEqualMenuItem":
				ShowCustomDialog(FilterComparison.GreaterThanOrEqualTo);
				break;
			case "filterLessThanMenuItem":
				ShowCustomDialog(FilterComparison.LessThan);
				break;
			case "filterLessThanOrEqualMenuItem":
				ShowCustomDialog(FilterComparison.LessThanOrEqualTo);
				break;
			case "filterBetweenMenuItem":
				// Between is sent as >= followed by <=, the same pair that UpdateMenuItems looks
				// for under the And operator to mark the Between entry.
				ShowCustomDialog(FilterComparison.GreaterThanOrEqualTo, FilterComparison.LessThanOrEqualTo);
				break;
			case "filterBeginsWithMenuItem":
				ShowCustomDialog(FilterComparison.BeginsWith);
				break;
			case "filterEndsWithMenuItem":
				ShowCustomDialog(FilterComparison.EndsWith);
				break;
			case "filterContainsMenuItem":
				ShowCustomDialog(FilterComparison.Contains);
				break;
			case "filterNotContainsMenuItem":
				ShowCustomDialog(FilterComparison.DoesNotContain);
				break;
			case "filterAboveAverageMenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.AboveAverage);
			case "filterBelowAverageMenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.BelowAverage);
			case "filterPeriodJanMenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodJanuary);
			case "filterPeriodFebMenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodFebruary);
			case "filterPeriodMarMenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodMarch);
			case "filterPeriodAprMenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodApril);
			case "filterPeriodMayMenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodMay);
			case "filterPeriodJunMenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodJune);
			case "filterPeriodJulMenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodJuly);
			case "filterPeriodAugMenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodAugust);
			case "filterPeriodSepMenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodSeptember);
			case "filterPeriodOctMenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodOctober);
			case "filterPeriodNovMenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodNovember);
			case "filterPeriodDecMenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodDecember);
			case "filterPeriodQ1MenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodQuarter1);
			case "filterPeriodQ2MenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodQuarter2);
			case "filterPeriodQ3MenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodQuarter3);
			case "filterPeriodQ4MenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodQuarter4);
			case "filterTomorrowMenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.Tomorrow);
			case "filterTodayMenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.Today);
			case "filterYesterdayMenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.Yesterday);
			case "filterNextWeekMenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.NextWeek);
			case "filterThisWeekMenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.ThisWeek);
			case "filterLastWeekMenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.LastWeek);
			case "filterNextMonthMenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.NextMonth);
			case "filterThisMonthMenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.ThisMonth);
			case "filterLastMonthMenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.LastMonth);
			case "filterNextQuarterMenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.NextQuarter);
			case "filterThisQuarterMenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.ThisQuarter);
			case "filterLastQuarterMenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.LastQuarter);
			case "filterNextYearMenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.NextYear);
			case "filterThisYearMenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.ThisYear);
			case "filterLastYearMenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.LastYear);
			case "filterYearToDateMenuItem":
				return FilterDynamicAsync(job, item, SpreadsheetGear.DynamicFilterCriteria.YearToDate);
			case "filterDateMenuItem":
				ShowDateDialog();
				break;
			case "filterTop10MenuItem":
			{
				// Reopens the dialog on the current Top or Bottom operator, falls back to
				// Top10Items for any other filter, and always starts with a count of 10.
				SpreadsheetGear.AutoFilterOperator topOperator = Operator();
				if (topOperator != SpreadsheetGear.AutoFilterOperator.Bottom10Items && topOperator != SpreadsheetGear.AutoFilterOperator.Bottom10Percent && topOperator != SpreadsheetGear.AutoFilterOperator.Top10Items && topOperator != SpreadsheetGear.AutoFilterOperator.Top10Percent)
				{
					topOperator = SpreadsheetGear.AutoFilterOperator.Top10Items;
				}
				ShowTop10Dialog(topOperator, 10);
				break;
			}
			case "filterTopItems1MenuItem":
				return FilterTopItemsAsync(job, item, 1);
			case "filterTopItems5MenuItem":
				return FilterTopItemsAsync(job, item, 5);
			case "filterTopItems10MenuItem":
				return FilterTopItemsAsync(job, item, 10);
			case "filterTopItems100MenuItem":
				return FilterTopItemsAsync(job, item, 100);
			case "filterTopItemsCustomMenuItem":
				ShowTop10Dialog(SpreadsheetGear.AutoFilterOperator.Top10Items, 10);
				break;
			case "filterTopPercent1MenuItem":
				return FilterTopPercentAsync(job, item, 1);
			case "filterTopPercent5MenuItem":
				return FilterTopPercentAsync(job, item, 5);
			case "filterTopPercent10MenuItem":
				return FilterTopPercentAsync(job, item, 10);
			case "filterTopPercent50MenuItem":
				return FilterTopPercentAsync(job, item, 50);
			case "filterTopPercentCustomMenuItem":
				ShowTop10Dialog(SpreadsheetGear.AutoFilterOperator.Top10Percent, 10);
				break;
			case "filterBottomItems1MenuItem":
				return FilterBottomItemsAsync(job, item, 1);
			case "filterBottomItems5MenuItem":
				return FilterBottomItemsAsync(job, item, 5);
			case "filterBottomItems10MenuItem":
				return FilterBottomItemsAsync(job, item, 10);
			case "filterBottomItems100MenuItem":
				return FilterBottomItemsAsync(job, item, 100);
			case "filterBottomItemsCustomMenuItem":
				ShowTop10Dialog(SpreadsheetGear.AutoFilterOperator.Bottom10Items, 10);
				break;
			case "filterBottomPercent1MenuItem":
				return FilterBottomPercentAsync(job, item, 1);
			case "filterBottomPercent5MenuItem":
				return FilterBottomPercentAsync(job, item, 5);
			case "filterBottomPercent10MenuItem":
				return FilterBottomPercentAsync(job, item, 10);
			case "filterBottomPercent50MenuItem":
				return FilterBottomPercentAsync(job, item, 50);
			case "filterBottomPercentCustomMenuItem":
				ShowTop10Dialog(SpreadsheetGear.AutoFilterOperator.Bottom10Percent, 10);
				break;
			case "filterCellColorMenuItem":
				return FilterByColorAsync(job, item, (ColorEntry)item.Parent, SpreadsheetGear.AutoFilterOperator.CellColor);
			case "filterCellColorDefaultMenuItem":
				return FilterDefaultColorAsync(job, item, SpreadsheetGear.AutoFilterOperator.NoFill);
			case "filterFontColorMenuItem":
				return FilterByColorAsync(job, item, (ColorEntry)item.Parent, SpreadsheetGear.AutoFilterOperator.FontColor);
			case "filterFontColorDefaultMenuItem":
				return FilterDefaultColorAsync(job, item, SpreadsheetGear.AutoFilterOperator.AutomaticFontColor);
			case "filterCellIconMenuItem":
				return FilterByIconAsync(job, item, (IconEntry)item.Parent, SpreadsheetGear.AutoFilterOperator.Icon);
			case "filterCellIconDefaultMenuItem":
				return FilterNoIconAsync(job, item, SpreadsheetGear.AutoFilterOperator.NoIcon);
			default:
				throw new NotImplementedException("Not Implemented Menu: " + item.Name);
			}
		}
		else
		{
			// Colour pickers are told apart by the Text that AddColorItems gave them; any
			// IconPicker filters by its selected icon.
			if (source is ColorPicker)
			{
				ColorPicker colorPicker = source as ColorPicker;
				switch (colorPicker.Text)
				{
				case "fillPickerCellColor":
					return FilterByColorAsync(job, colorPicker.SelectedItem, SpreadsheetGear.AutoFilterOperator.CellColor);
				case "fillPickerFontColor":
					return FilterByColorAsync(job, colorPicker.SelectedItem, SpreadsheetGear.AutoFilterOperator.FontColor);
				default:
					throw new NotImplementedException("Not Implemented FillPicker: " + colorPicker.Text);
				}
			}
			if (source is IconPicker)
			{
				IconPicker iconPicker = source as IconPicker;
				return FilterByIconAsync(job, iconPicker.SelectedIcon, SpreadsheetGear.AutoFilterOperator.Icon);
			}
			throw new NotImplementedException("AutoFilter: Command Not Implemented!");
		}
		// Reached only by entries that open a dialog or the sort explorer.
		return AsyncBridge.CompletedTask;
	}

	/// <summary>
	/// Dictionary.Add throws on a duplicate group item, unlike AddSelectedLabel, which skips
	/// repeats; selectedDates must already exist.
	/// </summary>
	private void AddSelectedDate(SpreadsheetGear.AutoFilterDateTimeGroupItem item)
	{
		selectedDates.Add(item, item);
	}

	/// <summary>
	/// Skips repeats, so two equality criteria with the same text add one label; selectedLabels
	/// must already be allocated.
	/// </summary>
	private void AddSelectedLabel(string label)
	{
		if (!selectedLabels.ContainsKey(label))
		{
			selectedLabels.Add(label, label);
		}
	}

	/// <summary>
	/// A null selection set counts as nothing selected.
	/// </summary>
	private bool IsLabelSelected(string label)
	{
		if (SelectedLabels() != null)
		{
			return SelectedLabels().ContainsKey(label);
		}
		return false;
	}

	private bool IsDateSelected(SpreadsheetGear.AutoFilterDateTimeGroupItem item)
	{
		if (SelectedDates() != null)
		{
			return SelectedDates().ContainsKey(item);
		}
		return false;
	}

	/// <summary>
	/// Creates the eleven fixed top-level entries and hands them to the host in display order. The
	/// five filter submenus stay empty until UpdateMenuItems adds their children, and the header
	/// caption is a placeholder that UpdateMenuItems replaces with HeaderText.
	/// </summary>
	private void CreateMenuItems()
	{
		headerItem = CreateItem(MenuEntryKind.Header, MenuEntryStyle.Plain, "filterHeaderLabelMenuItem", "Header Text");
		sortAscendingItem = CreateCommandItem("sortAscendingMenuItem", "&Sort Ascending");
		sortDescendingItem = CreateCommandItem("sortDescendingMenuItem", "S&ort Descending");
		customSortItem = CreateCommandItem("sortCustomMenuItem", "Custo&m Sort...");
		numberFiltersItem = CreateItem(MenuEntryKind.Submenu, MenuEntryStyle.Plain, "filterByNumberMenuItem", "&Number Filters");
		textFiltersItem = CreateItem(MenuEntryKind.Submenu, MenuEntryStyle.Plain, "filterByTextMenuItem", "&Text Filters");
		dateFiltersItem = CreateItem(MenuEntryKind.Submenu, MenuEntryStyle.Plain, "filterByDateMenuItem", "&Date Filters");
		colorFiltersItem = CreateItem(MenuEntryKind.Submenu, MenuEntryStyle.Plain, "filterByColorMenuItem", "&Color Filters");
		iconFiltersItem = CreateItem(MenuEntryKind.Submenu, MenuEntryStyle.Plain, "filterByIconMenuItem", "&Icon Filters");
		clearFilterItem = CreateCommandItem("clearFilterMenuItem", "C&lear Filter");
		Host().AddItems(new MenuEntry[11] { headerItem, sortAscendingItem, sortDescendingItem, customSortItem, CreateSeparator(), numberFiltersItem, textFiltersItem, dateFiltersItem, colorFiltersItem, iconFiltersItem, clearFilterItem });
	}

	/// <summary>
	/// Rebuilds the children of each filter submenu from the scanned values and the stored filter,
	/// then sets up the sort, custom sort and clear entries. Each section creates fresh entries,
	/// sets Visible on the preset that matches the current filter, and appends the list with
	/// SetSubItems. A submenu's IsExpanded records whether its value kind occurs, and its children
	/// are built only then.
	/// </summary>
	private void UpdateMenuItems()
	{
		bool hasFirst = FirstText() != null;
		bool hasSecond = SecondText() != null;
		bool hasCriteria = hasFirst || hasSecond;
		// Returns early when CreateMenuItems has not run yet.
		if (numberFiltersItem == null)
		{
			return;
		}
		// Both flags look only at whether criterion text exists; for example ">=1" with "<=9"
		// gives twoCriteria.
		bool singleCriterion = hasFirst && !hasSecond;
		bool twoCriteria = hasFirst && hasSecond;
		bool on;
		dateFiltersItem.IsExpanded = on = Values().HasDates();
		if (on)
		{
			MenuEntry equalItem = CreateCommandItem("filterEqualMenuItem", "&Equals...");
			CreateCommandItem("filterNotEqualMenuItem", "Does &Not Equal...");
			MenuEntry customItem = CreateCommandItem("filterCustomMenuItem", "Custom &Filter...");
			MenuEntry greaterItem = CreateCommandItem("filterGreaterThanMenuItem", "&Greater Than...");
			MenuEntry lessItem = CreateCommandItem("filterLessThanMenuItem", "Less Th&an...");
			MenuEntry betweenItem = CreateCommandItem("filterBetweenMenuItem", "Bet&ween...");
			MenuEntry periodItem = CreateItem(MenuEntryKind.Submenu, MenuEntryStyle.Plain, "filterPeriodMenuItem", "Dates in &Period");
			MenuEntry januaryItem = CreateCommandItem("filterPeriodJanMenuItem", "&January");
			MenuEntry februaryItem = CreateCommandItem("filterPeriodFebMenuItem", "&February");
			MenuEntry marchItem = CreateCommandItem("filterPeriodMarMenuItem", "&March");
			MenuEntry aprilItem = CreateCommandItem("filterPeriodAprMenuItem", "&April");
			MenuEntry mayItem = CreateCommandItem("filterPeriodMayMenuItem", "Ma&y");
			MenuEntry juneItem = CreateCommandItem("filterPeriodJunMenuItem", "J&une");
			MenuEntry julyItem = CreateCommandItem("filterPeriodJulMenuItem", "Ju&ly");
			MenuEntry augustItem = CreateCommandItem("filterPeriodAugMenuItem", "Augus&t");
			MenuEntry septemberItem = CreateCommandItem("filterPeriodSepMenuItem", "&September");
			MenuEntry octoberItem = CreateCommandItem("filterPeriodOctMenuItem", "&October");
			MenuEntry novemberItem = CreateCommandItem("filterPeriodNovMenuItem", "&November");
			MenuEntry decemberItem = CreateCommandItem("filterPeriodDecMenuItem", "&December");
			MenuEntry quarter1Item = CreateCommandItem("filterPeriodQ1MenuItem", "Quarter &1");
			MenuEntry quarter2Item = CreateCommandItem("filterPeriodQ2MenuItem", "Quarter &2");
			MenuEntry quarter3Item = CreateCommandItem("filterPeriodQ3MenuItem", "Quarter &3");
			MenuEntry quarter4Item = CreateCommandItem("filterPeriodQ4MenuItem", "Quarter &4");
			MenuEntry tomorrowItem = CreateCommandItem("filterTomorrowMenuItem", "&Tomorrow");
			MenuEntry todayItem = CreateCommandItem("filterTodayMenuItem", "T&oday");
			MenuEntry yesterdayItem = CreateCommandItem("filterYesterdayMenuItem", "Yester&day");
			MenuEntry nextWeekItem = CreateCommandItem("filterNextWeekMenuItem", "Next Wee&k");
			MenuEntry thisWeekItem = CreateCommandItem("filterThisWeekMenuItem", "T&his Week");
			MenuEntry lastWeekItem = CreateCommandItem("filterLastWeekMenuItem", "&Last Week");
			MenuEntry nextMonthItem = CreateCommandItem("filterNextMonthMenuItem", "Next &Month");
			MenuEntry thisMonthItem = CreateCommandItem("filterThisMonthMenuItem", "Thi&s Month");
			MenuEntry lastMonthItem = CreateCommandItem("filterLastMonthMenuItem", "Last Mo&nth");
			MenuEntry nextQuarterItem = CreateCommandItem("filterNextQuarterMenuItem", "Next &Quarter");
			MenuEntry thisQuarterItem = CreateCommandItem("filterThisQuarterMenuItem", "This Q&uarter");
			MenuEntry lastQuarterItem = CreateCommandItem("filterLastQuarterMenuItem", "Last Qua&rter");
			MenuEntry nextYearItem = CreateCommandItem("filterNextYearMenuItem", "Ne&xt Year");
			MenuEntry thisYearItem = CreateCommandItem("filterThisYearMenuItem", "Th&is Year");
			MenuEntry lastYearItem = CreateCommandItem("filterLastYearMenuItem", "Last &Year");
			MenuEntry yearToDateItem = CreateCommandItem("filterYearToDateMenuItem", "Year to D&ate");
			// Marks the date entry for the stored filter. And counts only as Between (>= then <=),
			// None only as a single EqualTo, GreaterThan or LessThan, and Dynamic marks the
			// matching period or relative-date entry.
			switch (Operator())
			{
			case SpreadsheetGear.AutoFilterOperator.And:
				if (twoCriteria && FirstComparison() == FilterComparison.GreaterThanOrEqualTo && SecondComparison() == FilterComparison.LessThanOrEqualTo)
				{
					betweenItem.Visible = true;
				}
				break;
			case SpreadsheetGear.AutoFilterOperator.None:
				if (!singleCriterion)
				{
					break;
				}
				switch (FirstComparison())
				{
				case FilterComparison.EqualTo:
					equalItem.Visible = true;
					break;
				case FilterComparison.GreaterThan:
					greaterItem.Visible = true;
					break;
				case FilterComparison.LessThan:
					lessItem.Visible = true;
					break;
				}
				break;
			case SpreadsheetGear.AutoFilterOperator.Dynamic:
				switch (DynamicCriteria())
				{
				case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodJanuary:
					januaryItem.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodFebruary:
					februaryItem.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodMarch:
					marchItem.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodApril:
					aprilItem.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodMay:
					mayItem.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodJune:
					juneItem.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodJuly:
					julyItem.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodAugust:
					augustItem.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodSeptember:
					septemberItem.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodOctober:
					octoberItem.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodNovember:
					novemberItem.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodDecember:
					decemberItem.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodQuarter1:
					quarter1Item.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodQuarter2:
					quarter2Item.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodQuarter3:
					quarter3Item.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.AllDatesInPeriodQuarter4:
					quarter4Item.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.Tomorrow:
					tomorrowItem.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.Today:
					todayItem.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.Yesterday:
					yesterdayItem.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.LastWeek:
					lastWeekItem.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.LastMonth:
					lastMonthItem.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.LastQuarter:
					lastQuarterItem.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.LastYear:
					lastYearItem.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.NextWeek:
					nextWeekItem.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.NextMonth:
					nextMonthItem.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.NextQuarter:
					nextQuarterItem.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.NextYear:
					nextYearItem.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.ThisWeek:
					thisWeekItem.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.ThisMonth:
					thisMonthItem.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.ThisQuarter:
					thisQuarterItem.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.ThisYear:
					thisYearItem.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.YearToDate:
					yearToDateItem.Visible = true;
					break;
				}
				break;
			}
			// Seventeen entries: twelve months, a separator and four quarters.
			MenuEntry[] periodItems = new MenuEntry[17]
			{
				januaryItem, februaryItem, marchItem, aprilItem, mayItem, juneItem, julyItem, augustItem, septemberItem, octoberItem,
				novemberItem, decemberItem, CreateSeparator(), quarter1Item, quarter2Item, quarter3Item, quarter4Item
			};
			SetSubItems(periodItem, periodItems);
			MenuEntry[] dateItems = new MenuEntry[30]
			{
				equalItem, CreateSeparator(), greaterItem, lessItem, betweenItem, CreateSeparator(), periodItem, CreateSeparator(), tomorrowItem, todayItem,
				yesterdayItem, CreateSeparator(), nextWeekItem, thisWeekItem, lastWeekItem, CreateSeparator(), nextMonthItem, thisMonthItem, lastMonthItem, CreateSeparator(),
				nextQuarterItem, thisQuarterItem, lastQuarterItem, CreateSeparator(), nextYearItem, thisYearItem, lastYearItem, yearToDateItem, CreateSeparator(), customItem
			};
			// Custom Filter is marked when criterion text exists, ViewHelpers.AnyChecked reports
			// nothing in the list, and the filter is not the non-blank filter.
			if (hasCriteria && !ViewHelpers.AnyChecked(dateItems) && !IsNonBlankFilter())
			{
				customItem.Visible = true;
			}
			SetSubItems(dateFiltersItem, dateItems);
		}
		numberFiltersItem.IsExpanded = on = Values().HasNumbers();
		if (on)
		{
			MenuEntry equalItem = CreateCommandItem("filterEqualMenuItem", "&Equals...");
			MenuEntry notEqualItem = CreateCommandItem("filterNotEqualMenuItem", "Does &Not Equal...");
			MenuEntry customItem = CreateCommandItem("filterCustomMenuItem", "Custom &Filter...");
			MenuEntry greaterItem = CreateCommandItem("filterGreaterThanMenuItem", "&Greater Than...");
			MenuEntry greaterOrEqualItem = CreateCommandItem("filterGreaterThanOrEqualMenuItem", "Greater Than &Or Equal...");
			MenuEntry lessItem = CreateCommandItem("filterLessThanMenuItem", "&Less Than...");
			MenuEntry lessOrEqualItem = CreateCommandItem("filterLessThanOrEqualMenuItem", "Less Than Or E&qual...");
			MenuEntry betweenItem = CreateCommandItem("filterBetweenMenuItem", "Bet&ween...");
			MenuEntry topItemsItem = CreateItem(MenuEntryKind.Submenu, MenuEntryStyle.Plain, "filterTopItemsMenuItem", "&Top Items");
			MenuEntry topItems1 = CreateCommandItem("filterTopItems1MenuItem", "&1");
			MenuEntry topItems5 = CreateCommandItem("filterTopItems5MenuItem", "&5");
			MenuEntry topItems10 = CreateCommandItem("filterTopItems10MenuItem", "&10");
			MenuEntry topItems100 = CreateCommandItem("filterTopItems100MenuItem", "&100");
			MenuEntry topItemsCustom = CreateCommandItem("filterTopItemsCustomMenuItem", "&Custom...");
			MenuEntry topPercentItem = CreateItem(MenuEntryKind.Submenu, MenuEntryStyle.Plain, "filterTopPercentMenuItem", "Top &Percent");
			MenuEntry topPercent1 = CreateCommandItem("filterTopPercent1MenuItem", "&1");
			MenuEntry topPercent5 = CreateCommandItem("filterTopPercent5MenuItem", "&5");
			MenuEntry topPercent10 = CreateCommandItem("filterTopPercent10MenuItem", "&10");
			MenuEntry topPercent50 = CreateCommandItem("filterTopPercent50MenuItem", "&50");
			MenuEntry topPercentCustom = CreateCommandItem("filterTopPercentCustomMenuItem", "&Custom...");
			MenuEntry aboveAverageItem = CreateCommandItem("filterAboveAverageMenuItem", "&Above Average");
			MenuEntry bottomItemsItem = CreateItem(MenuEntryKind.Submenu, MenuEntryStyle.Plain, "filterBottomItemsMenuItem", "Bottom &Items");
			MenuEntry bottomItems1 = CreateCommandItem("filterBottomItems1MenuItem", "&1");
			MenuEntry bottomItems5 = CreateCommandItem("filterBottomItems5MenuItem", "&5");
			MenuEntry bottomItems10 = CreateCommandItem("filterBottomItems10MenuItem", "&10");
			MenuEntry bottomItems100 = CreateCommandItem("filterBottomItems100MenuItem", "&100");
			MenuEntry bottomItemsCustom = CreateCommandItem("filterBottomItemsCustomMenuItem", "&Custom...");
			MenuEntry bottomPercentItem = CreateItem(MenuEntryKind.Submenu, MenuEntryStyle.Plain, "filterBottomPercentMenuItem", "Botto&m Percent");
			MenuEntry bottomPercent1 = CreateCommandItem("filterBottomPercent1MenuItem", "&1");
			MenuEntry bottomPercent5 = CreateCommandItem("filterBottomPercent5MenuItem", "&5");
			MenuEntry bottomPercent10 = CreateCommandItem("filterBottomPercent10MenuItem", "&10");
			MenuEntry bottomPercent50 = CreateCommandItem("filterBottomPercent50MenuItem", "&50");
			MenuEntry bottomPercentCustom = CreateCommandItem("filterBottomPercentCustomMenuItem", "&Custom...");
			MenuEntry belowAverageItem = CreateCommandItem("filterBelowAverageMenuItem", "Bel&ow Average");
			// Same marking rules as the date section, plus the >=, <= and top/bottom presets. The
			// non-blank filter leaves Does Not Equal unmarked, and BuildValueTree shows it instead
			// by checking every value.
			switch (Operator())
			{
			case SpreadsheetGear.AutoFilterOperator.And:
				if (twoCriteria && FirstComparison() == FilterComparison.GreaterThanOrEqualTo && SecondComparison() == FilterComparison.LessThanOrEqualTo)
				{
					betweenItem.Visible = true;
				}
				break;
			case SpreadsheetGear.AutoFilterOperator.None:
				if (!singleCriterion)
				{
					break;
				}
				switch (FirstComparison())
				{
				case FilterComparison.EqualTo:
					equalItem.Visible = true;
					break;
				case FilterComparison.DoesNotEqual:
					if (!IsNonBlankFilter())
					{
						notEqualItem.Visible = true;
					}
					break;
				case FilterComparison.GreaterThan:
					greaterItem.Visible = true;
					break;
				case FilterComparison.GreaterThanOrEqualTo:
					greaterOrEqualItem.Visible = true;
					break;
				case FilterComparison.LessThan:
					lessItem.Visible = true;
					break;
				case FilterComparison.LessThanOrEqualTo:
					lessOrEqualItem.Visible = true;
					break;
				}
				break;
			case SpreadsheetGear.AutoFilterOperator.Dynamic:
				switch (DynamicCriteria())
				{
				case SpreadsheetGear.DynamicFilterCriteria.AboveAverage:
					aboveAverageItem.Visible = true;
					break;
				case SpreadsheetGear.DynamicFilterCriteria.BelowAverage:
					belowAverageItem.Visible = true;
					break;
				}
				break;
			// The counts 1, 5, 10 and 100 mark their preset, and any other count, for example 7,
			// marks Custom; the percent sections use 1, 5, 10 and 50.
			case SpreadsheetGear.AutoFilterOperator.Top10Items:
				switch (TopItemCount())
				{
				case 1:
					topItems1.Visible = true;
					break;
				case 5:
					topItems5.Visible = true;
					break;
				case 10:
					topItems10.Visible = true;
					break;
				case 100:
					topItems100.Visible = true;
					break;
				default:
					topItemsCustom.Visible = true;
					break;
				}
				break;
			case SpreadsheetGear.AutoFilterOperator.Top10Percent:
				switch (TopItemCount())
				{
				case 1:
					topPercent1.Visible = true;
					break;
				case 5:
					topPercent5.Visible = true;
					break;
				case 10:
					topPercent10.Visible = true;
					break;
				case 50:
					topPercent50.Visible = true;
					break;
				default:
					topPercentCustom.Visible = true;
					break;
				}
				break;
			case SpreadsheetGear.AutoFilterOperator.Bottom10Items:
				switch (TopItemCount())
				{
				case 1:
					bottomItems1.Visible = true;
					break;
				case 5:
					bottomItems5.Visible = true;
					break;
				case 10:
					bottomItems10.Visible = true;
					break;
				case 100:
					bottomItems100.Visible = true;
					break;
				default:
					bottomItemsCustom.Visible = true;
					break;
				}
				break;
			case SpreadsheetGear.AutoFilterOperator.Bottom10Percent:
				switch (TopItemCount())
				{
				case 1:
					bottomPercent1.Visible = true;
					break;
				case 5:
					bottomPercent5.Visible = true;
					break;
				case 10:
					bottomPercent10.Visible = true;
					break;
				case 50:
					bottomPercent50.Visible = true;
					break;
				default:
					bottomPercentCustom.Visible = true;
					break;
				}
				break;
			}
			MenuEntry[] topItemsItems = new MenuEntry[6] { topItems1, topItems5, topItems10, topItems100, CreateSeparator(), topItemsCustom };
			MenuEntry[] topPercentItems = new MenuEntry[6] { topPercent1, topPercent5, topPercent10, topPercent50, CreateSeparator(), topPercentCustom };
			MenuEntry[] bottomItemsItems = new MenuEntry[6] { bottomItems1, bottomItems5, bottomItems10, bottomItems100, CreateSeparator(), bottomItemsCustom };
			MenuEntry[] bottomPercentItems = new MenuEntry[6] { bottomPercent1, bottomPercent5, bottomPercent10, bottomPercent50, CreateSeparator(), bottomPercentCustom };
			SetSubItems(topItemsItem, topItemsItems);
			SetSubItems(topPercentItem, topPercentItems);
			SetSubItems(bottomItemsItem, bottomItemsItems);
			SetSubItems(bottomPercentItem, bottomPercentItems);
			MenuEntry[] numberItems = new MenuEntry[18]
			{
				equalItem, notEqualItem, CreateSeparator(), greaterItem, greaterOrEqualItem, lessItem, lessOrEqualItem, betweenItem, CreateSeparator(), topItemsItem,
				topPercentItem, aboveAverageItem, CreateSeparator(), bottomItemsItem, bottomPercentItem, belowAverageItem, CreateSeparator(), customItem
			};
			if (hasCriteria && !ViewHelpers.AnyChecked(numberItems) && !IsNonBlankFilter())
			{
				customItem.Visible = true;
			}
			SetSubItems(numberFiltersItem, numberItems);
		}
		textFiltersItem.IsExpanded = on = Values().HasTexts();
		if (on)
		{
			MenuEntry equalItem = CreateCommandItem("filterEqualMenuItem", "&Equals...");
			MenuEntry notEqualItem = CreateCommandItem("filterNotEqualMenuItem", "Does &Not Equal...");
			MenuEntry customItem = CreateCommandItem("filterCustomMenuItem", "Custom &Filter...");
			MenuEntry beginsWithItem = CreateCommandItem("filterBeginsWithMenuItem", "Begins W&ith...");
			MenuEntry endsWithItem = CreateCommandItem("filterEndsWithMenuItem", "Ends Wi&th...");
			MenuEntry containsItem = CreateCommandItem("filterContainsMenuItem", "Cont&ains...");
			MenuEntry notContainsItem = CreateCommandItem("filterNotContainsMenuItem", "&Does Not Contain...");
			// Text presets are marked only for operator None with a single criterion; a pair of
			// text criteria can only end up under Custom Filter.
			if (Operator() == SpreadsheetGear.AutoFilterOperator.None && singleCriterion)
			{
				switch (FirstComparison())
				{
				case FilterComparison.EqualTo:
					equalItem.Visible = true;
					break;
				case FilterComparison.DoesNotEqual:
					if (!IsNonBlankFilter())
					{
						notEqualItem.Visible = true;
					}
					break;
				case FilterComparison.BeginsWith:
					beginsWithItem.Visible = true;
					break;
				case FilterComparison.EndsWith:
					endsWithItem.Visible = true;
					break;
				case FilterComparison.Contains:
					containsItem.Visible = true;
					break;
				case FilterComparison.DoesNotContain:
					notContainsItem.Visible = true;
					break;
				}
			}
			MenuEntry[] textItems = new MenuEntry[9] { equalItem, notEqualItem, CreateSeparator(), beginsWithItem, endsWithItem, containsItem, notContainsItem, CreateSeparator(), customItem };
			if (hasCriteria && !ViewHelpers.AnyChecked(textItems) && !IsNonBlankFilter())
			{
				customItem.Visible = true;
			}
			SetSubItems(textFiltersItem, textItems);
		}
		// Cell colours and then font colours go into one list, so Color Filters shows both groups,
		// each under its own header.
		List<MenuEntry> list = new List<MenuEntry>(16);
		AddColorItems(list, SpreadsheetGear.AutoFilterOperator.CellColor);
		AddColorItems(list, SpreadsheetGear.AutoFilterOperator.FontColor);
		colorFiltersItem.IsExpanded = on = list.Count > 0;
		if (on)
		{
			MenuEntry[] colorItems = list.ToArray();
			SetSubItems(colorFiltersItem, colorItems);
		}
		list.Clear();
		AddIconItems(list);
		iconFiltersItem.IsExpanded = on = list.Count > 0;
		if (on)
		{
			MenuEntry[] iconItems = list.ToArray();
			SetSubItems(iconFiltersItem, iconItems);
		}
		// Sorting needs at least one data row and either an unprotected sheet or protection that
		// allows sorting on an unlocked column.
		bool canSort = HasRows() && (!Sheet().ProtectContents || (Sheet().Protection.AllowSorting && !ColumnRange().Locked));
		// The same canSort value sets IsChecked on Custom Sort and on both sort entries.
		customSortItem.IsChecked = canSort;
		// The clear entry's IsExpanded and IsChecked flags both follow whether the column's filter
		// is on.
		clearFilterItem.IsExpanded = on = IsFilterOn();
		clearFilterItem.IsChecked = on;
		headerItem.Text = HeaderText();
		string ascendingText;
		string descendingText;
		// Caption wording follows the value kind: First to Last when the value set reports it, A
		// to Z for text, and the numeric wording otherwise; text values give "&Sort A to Z".
		if (Values().UsesFirstToLast())
		{
			ascendingText = "First to Last";
			descendingText = "Last to First";
		}
		else if (Values().IsText())
		{
			ascendingText = "A to Z";
			descendingText = "Z to A";
		}
		else
		{
			ascendingText = "Least to Greatest";
			descendingText = "Greatest to Least";
		}
		sortAscendingItem.IsChecked = canSort;
		sortDescendingItem.IsChecked = canSort;
		sortAscendingItem.Text = "&Sort " + ascendingText;
		sortDescendingItem.Text = "S&ort " + descendingText;
	}

	/// <summary>
	/// Appends a Cell Icons header, up to visibleCount icon swatches, a More Icons entry that holds
	/// a picker with every icon, and a No Icon entry when the collection HasDefault. Nothing is
	/// added when the collection should not show.
	/// </summary>
	private void AddIconItems(List<MenuEntry> items)
	{
		IconEntry.Collection iconEntries = Icons();
		if (!iconEntries.ShouldShow())
		{
			return;
		}
		IconEntry selected;
		if (Operator() == SpreadsheetGear.AutoFilterOperator.Icon)
		{
			// This IconEntry is built from the filter's icon only so that swatches can be compared
			// with Matches.
			selected = new IconEntry(null);
			selected.Set(FilterIcon());
		}
		else
		{
			selected = null;
		}
		bool noIconSelected = Operator() == SpreadsheetGear.AutoFilterOperator.NoIcon;
		string headerText = "Cell Icons";
		string itemName = "filterCellIconMenuItem";
		string defaultItemName = "filterCellIconDefaultMenuItem";
		string defaultText = "&No Icon";
		string pickerName = "iconPickerCellIcon";
		bool found = false;
		bool hasDefault = iconEntries.HasDefault();
		MenuEntry moreItem = CreateItem(MenuEntryKind.Submenu, MenuEntryStyle.Plain, "filterIconMoreMenuItem", "&More Icons");
		int total = iconEntries.Count();
		Host().CreatePicker(moreItem, total, out int visibleCount, out IconPicker picker);
		// With 20 icons and room for 8, eight swatches go inline and all 20 go to the picker.
		int shown = Math.Min(total, visibleCount);
		MenuEntry header = CreateItem(MenuEntryKind.Header, MenuEntryStyle.Plain, "filterHeaderLabelMenuItem", headerText);
		items.Add(header);
		for (int i = 0; i < shown; i++)
		{
			IconEntry icon = iconEntries.At(i);
			MenuEntry item = CreateItem(MenuEntryKind.Icon, MenuEntryStyle.Checkable, itemName, "");
			item.Data = icon;
			items.Add(item);
			// Only the first matching swatch is marked; found also tells the picker block whether
			// More Icons has to be marked instead.
			if (selected != null && !found && selected.Matches(icon))
			{
				item.Visible = true;
				found = true;
			}
		}
		if (picker != null)
		{
			items.Add(moreItem);
			List<SpreadsheetGear.Icon> pickerIcons = new List<SpreadsheetGear.Icon>(total);
			for (int j = 0; j < total; j++)
			{
				IconEntry icon = iconEntries.At(j);
				pickerIcons.Add(icon.Icon());
			}
			picker.Text = pickerName;
			picker.Icons = pickerIcons;
			if (selected != null)
			{
				picker.SelectedIcon = selected.Icon();
				if (!found)
				{
					moreItem.Visible = true;
				}
			}
		}
		if (hasDefault)
		{
			MenuEntry defaultItem = CreateCommandItem(defaultItemName, defaultText);
			items.Add(defaultItem);
			if (noIconSelected)
			{
				defaultItem.Visible = true;
			}
		}
	}

	/// <summary>
	/// Adds the colour group for one operator: FontColor selects font colours, and any other
	/// operator selects cell colours. The layout is a header, up to visibleCount swatches, a More
	/// Colors picker with every colour, and a default entry.
	/// </summary>
	private void AddColorItems(List<MenuEntry> items, SpreadsheetGear.AutoFilterOperator colorOperator)
	{
		ColorEntry.Collection colors;
		ColorEntry selected = null;
		string headerText;
		string itemName;
		string defaultItemName;
		string defaultText;
		string pickerName;
		bool defaultSelected;
		if (colorOperator == SpreadsheetGear.AutoFilterOperator.FontColor)
		{
			colors = FontColors();
			headerText = "Font Colors";
			itemName = "filterFontColorMenuItem";
			defaultItemName = "filterFontColorDefaultMenuItem";
			defaultText = "&Automatic";
			pickerName = "fillPickerFontColor";
			defaultSelected = Operator() == SpreadsheetGear.AutoFilterOperator.AutomaticFontColor;
			if (Operator() == SpreadsheetGear.AutoFilterOperator.FontColor)
			{
				selected = new ColorEntry(null);
				selected.Set(null, FilterFontColor(), Operator() == SpreadsheetGear.AutoFilterOperator.AutomaticFontColor, -1, -1, false);
			}
		}
		else
		{
			colors = CellColors();
			headerText = "Cell Colors";
			itemName = "filterCellColorMenuItem";
			defaultItemName = "filterCellColorDefaultMenuItem";
			defaultText = "&No Color";
			pickerName = "fillPickerCellColor";
			defaultSelected = Operator() == SpreadsheetGear.AutoFilterOperator.NoFill;
			if (Operator() == SpreadsheetGear.AutoFilterOperator.CellColor)
			{
				selected = new ColorEntry(null);
				selected.Set(null, FilterFill(), -1, -1, false);
			}
		}
		// The checks before this only pick names; nothing, not even the header, is added when the
		// collection should not show.
		if (!colors.ShouldShow())
		{
			return;
		}
		bool found = false;
		bool hasDefault = colors.HasDefault();
		MenuEntry moreItem = CreateItem(MenuEntryKind.Submenu, MenuEntryStyle.Plain, "filterColorMoreMenuItem", "&More Colors");
		int total = colors.Count();
		Host().CreatePicker(moreItem, total, out int visibleCount, out ColorPicker picker);
		// With 20 colours and room for 8, eight swatches go inline and all 20 go to the picker; a
		// selected colour among the last 12 marks More Colors.
		int shown = Math.Min(total, visibleCount);
		MenuEntry header = CreateItem(MenuEntryKind.Header, MenuEntryStyle.Plain, "filterHeaderLabelMenuItem", headerText);
		items.Add(header);
		for (int i = 0; i < shown; i++)
		{
			ColorEntry color = colors.At(i);
			MenuEntry item = CreateItem(MenuEntryKind.Color, MenuEntryStyle.Checkable, itemName, "");
			item.Data = color;
			items.Add(item);
			if (selected != null && !found && selected.Matches(color))
			{
				item.Visible = true;
				found = true;
			}
		}
		if (picker != null)
		{
			items.Add(moreItem);
			List<ColorValue> pickerColors = new List<ColorValue>(total);
			for (int j = 0; j < total; j++)
			{
				ColorValue value = colors.At(j).Value();
				pickerColors.Add(value);
			}
			// HandleCommandAsync switches on this Text to tell cell colours from font colours.
			picker.Text = pickerName;
			picker.Items = pickerColors;
			if (selected != null)
			{
				picker.SelectedItem = selected.Value();
				if (!found)
				{
					moreItem.Visible = true;
				}
			}
		}
		// The No Color or Automatic entry is added only when the collection HasDefault, and it is
		// marked when the stored operator is NoFill or AutomaticFontColor.
		if (hasDefault)
		{
			MenuEntry defaultItem = CreateCommandItem(defaultItemName, defaultText);
			items.Add(defaultItem);
			if (defaultSelected)
			{
				defaultItem.Visible = true;
			}
		}
	}

	/// <summary>
	/// A null parent is ignored.
	/// </summary>
	private void SetSubItems(MenuEntry parent, MenuEntry[] items)
	{
		if (parent != null)
		{
			parent.AddRange(items);
		}
	}

	/// <summary>
	/// Every command entry is created checkable; headers and submenus use the Plain style.
	/// </summary>
	private MenuEntry CreateCommandItem(string name, string text)
	{
		return CreateItem(MenuEntryKind.Command, MenuEntryStyle.Checkable, name, text);
	}

	private MenuEntry CreateItem(MenuEntryKind kind, MenuEntryStyle style, string name, string text)
	{
		return Host().CreateItem(kind, style, name, text);
	}

	private MenuEntry CreateSeparator()
	{
		return Host().CreateSeparator();
	}

	/// <summary>
	/// Builds the (Select All) tree. Text values become leaves, dates become a year, month and day
	/// chain (extended to hour, minute and second when any value has a time), and the blanks node
	/// comes last. Check states follow the stored filter, and MarkLevels then sets IsHidden on the
	/// levels that stay within fixed size limits. The finished root is handed to the host.
	/// </summary>
	private void BuildValueTree()
	{
		// Everything starts checked when the filter is off, or when it is the non-blank filter and
		// the column has no blanks.
		bool selectAll = !IsFilterOn() || (IsNonBlankFilter() && !HasBlanks());
		selectAllNode = CreateNode("SelectAll", "(Select All)", selectAll);
		if (selectAllNode == null)
		{
			return;
		}
		// The counters are reset here because GetOrAddDateNode increments them while the tree is
		// built.
		valueCount = monthCount = dayCount = hourCount = minuteCount = secondCount = 0;
		int count = Values().GetCount();
		bool hasTimes = Values().HasTimes();
		for (int i = 0; i < count; i++)
		{
			FilterValue value = Values().GetItem(i);
			if (value.GetKind() == ValueKind.Date)
			{
				DateTime date = value.GetDateTime();
				value.FormatDate(ScratchCell(), out string yearLabel, out string monthLabel, out string dayLabel);
				// Date nodes start checked for Select All or the non-blank filter; otherwise
				// GetOrAddDateNode decides each node from its parent and from selectedDates.
				bool isChecked = selectAll || IsNonBlankFilter();
				FilterTreeNode yearNode = GetOrAddDateNode(selectAllNode, yearLabel, date, SpreadsheetGear.AutoFilterDateTimeGrouping.Year, isChecked);
				FilterTreeNode monthNode = GetOrAddDateNode(yearNode, monthLabel, date, SpreadsheetGear.AutoFilterDateTimeGrouping.Month, isChecked);
				FilterTreeNode dayNode = GetOrAddDateNode(monthNode, dayLabel, date, SpreadsheetGear.AutoFilterDateTimeGrouping.Day, isChecked);
				if (hasTimes)
				{
					value.FormatTime(ScratchCell(), out string hourLabel, out string minuteLabel, out string secondLabel);
					FilterTreeNode hourNode = GetOrAddDateNode(dayNode, hourLabel, date, SpreadsheetGear.AutoFilterDateTimeGrouping.Hour, isChecked);
					FilterTreeNode minuteNode = GetOrAddDateNode(hourNode, minuteLabel, date, SpreadsheetGear.AutoFilterDateTimeGrouping.Minute, isChecked);
					GetOrAddDateNode(minuteNode, secondLabel, date, SpreadsheetGear.AutoFilterDateTimeGrouping.Second, isChecked);
				}
			}
			else
			{
				string label = value.GetText();
				// A text leaf is checked under Select All, when its label was selected by the
				// stored filter, or for the non-blank filter.
				bool isChecked = selectAll || IsLabelSelected(label) || IsNonBlankFilter();
				FilterTreeNode node = CreateNode(label, label, isChecked);
				selectAllNode.AddChild(node);
				valueCount++;
			}
		}
		if (HasBlanks())
		{
			// The blanks node is checked under Select All or when the stored filter selected
			// blanks.
			blanksNode = CreateNode("Blanks", "(Blanks)", selectAll || blanksSelected);
			selectAllNode.AddChild(blanksNode);
			valueCount++;
		}
		else
		{
			blanksNode = null;
		}
		// Group states only need updating when some nodes may be unchecked.
		if (!selectAll)
		{
			ViewHelpers.UpdateGroupStates(selectAllNode);
		}
		// The limits are cumulative. For example, 3 values, 3 months and 10 days give totals of 3,
		// 6 and 16, so values, months and days are marked; with no times the total stays 16, which
		// is over 12, so the hour, minute and second levels are not.
		int total = valueCount;
		bool markValues = total <= 256;
		total += monthCount;
		bool markMonths = total <= 39;
		total += dayCount;
		bool markDays = total <= 33;
		total += hourCount;
		bool markHours = total <= 12;
		total += minuteCount;
		bool markMinutes = total <= 12;
		total += secondCount;
		bool markSeconds = total <= 12;
		MarkLevels(selectAllNode, markValues, markMonths, markDays, markHours, markMinutes, markSeconds);
		Host().AddNodes(new FilterTreeNode[1] { selectAllNode });
	}

	private FilterTreeNode CreateNode(object value, string label, bool isChecked)
	{
		return Host().CreateNode(value, label, isChecked);
	}

	/// <summary>
	/// Returns the parent's last child when its label equals the new one, and otherwise creates a
	/// node for the group item and counts it at its level; years count into valueCount.
	/// </summary>
	private FilterTreeNode GetOrAddDateNode(FilterTreeNode parent, string label, DateTime date, SpreadsheetGear.AutoFilterDateTimeGrouping grouping, bool isChecked)
	{
		FilterTreeNode node = null;
		// Depth is used here as the child count, since the last child is fetched at Depth - 1.
		int childCount = parent.Depth;
		if (childCount > 0)
		{
			FilterTreeNode last = parent.GetChild(childCount - 1);
			// Only the last child is compared, so equal labels merge only when they arrive one
			// after another.
			if (string.Equals(last.Label, label))
			{
				node = last;
			}
		}
		if (node == null)
		{
			SpreadsheetGear.AutoFilterDateTimeGroupItem item = new SpreadsheetGear.AutoFilterDateTimeGroupItem(grouping, date);
			if (!isChecked)
			{
				// An unchecked node becomes checked when its parent is checked or its group item
				// is in selectedDates; an existing node keeps its state.
				isChecked = parent.IsChecked || IsDateSelected(item);
			}
			node = CreateNode(item, label, isChecked);
			parent.AddChild(node);
			switch (grouping)
			{
			case SpreadsheetGear.AutoFilterDateTimeGrouping.Year:
				valueCount++;
				break;
			case SpreadsheetGear.AutoFilterDateTimeGrouping.Month:
				monthCount++;
				break;
			case SpreadsheetGear.AutoFilterDateTimeGrouping.Day:
				dayCount++;
				break;
			case SpreadsheetGear.AutoFilterDateTimeGrouping.Hour:
				hourCount++;
				break;
			case SpreadsheetGear.AutoFilterDateTimeGrouping.Minute:
				minuteCount++;
				break;
			case SpreadsheetGear.AutoFilterDateTimeGrouping.Second:
				secondCount++;
				break;
			}
		}
		return node;
	}

	/// <summary>
	/// Sets IsHidden on a node when the flag for its children's level is true, then recurses into
	/// each child. It stops at the first level whose flag is false, so deeper levels are never
	/// reached.
	/// </summary>
	private void MarkLevels(FilterTreeNode node, bool values, bool months, bool days, bool hours, bool minutes, bool seconds)
	{
		int childCount = node.Depth;
		if (childCount <= 0)
		{
			return;
		}
		SpreadsheetGear.AutoFilterDateTimeGroupItem firstItem = node.GetChild(0).Value as SpreadsheetGear.AutoFilterDateTimeGroupItem;
		// The first child decides the level: its date grouping picks the month to second flags,
		// and a year, a text value or the blanks node picks values.
		bool mark = ((firstItem != null) ? (firstItem.DateTimeGrouping switch
		{
			SpreadsheetGear.AutoFilterDateTimeGrouping.Month => months, 
			SpreadsheetGear.AutoFilterDateTimeGrouping.Day => days, 
			SpreadsheetGear.AutoFilterDateTimeGrouping.Hour => hours, 
			SpreadsheetGear.AutoFilterDateTimeGrouping.Minute => minutes, 
			SpreadsheetGear.AutoFilterDateTimeGrouping.Second => seconds, 
			_ => values, 
		}) : values);
		if (!mark)
		{
			return;
		}
		node.IsHidden = true;
		for (int i = 0; i < childCount; i++)
		{
			FilterTreeNode child = node.GetChild(i);
			MarkLevels(child, values, months, days, hours, minutes, seconds);
		}
	}

	/// <summary>
	/// Starts with allButBlanks true, so any unchecked non-blank node or a checked blanks node
	/// turns it false.
	/// </summary>
	private void CollectSelection(out List<string> labels, out List<SpreadsheetGear.AutoFilterDateTimeGroupItem> dates, out bool allButBlanks)
	{
		allButBlanks = true;
		labels = new List<string>();
		dates = new List<SpreadsheetGear.AutoFilterDateTimeGroupItem>();
		CollectSelection(selectAllNode, labels, dates, ref allButBlanks);
	}

	/// <summary>
	/// A checked date node is taken as a whole group and its children are skipped; an unchecked one
	/// is searched recursively for checked descendants.
	/// </summary>
	private void CollectSelection(FilterTreeNode parent, List<string> labels, List<SpreadsheetGear.AutoFilterDateTimeGroupItem> dates, ref bool allButBlanks)
	{
		int childCount = parent.Depth;
		for (int i = 0; i < childCount; i++)
		{
			FilterTreeNode child = parent.GetChild(i);
			bool isChecked = child.IsChecked;
			// Blanks do not add to either list; a checked blanks node only clears allButBlanks.
			if (child == blanksNode)
			{
				if (isChecked)
				{
					allButBlanks = false;
				}
				continue;
			}
			if (!isChecked)
			{
				allButBlanks = false;
			}
			if (child.Value is string label)
			{
				if (isChecked)
				{
					// A label that starts with =, < or > gets an extra "=", so the text is read as
					// an equality value: ParseCriteria reads "=>5" as EqualTo with text ">5".
					if (label.Length > 0)
					{
						char first = label[0];
						if (first == '=' || first == '<' || first == '>')
						{
							label = "=" + label;
						}
					}
					labels.Add(label);
				}
			}
			else if (child.Value is SpreadsheetGear.AutoFilterDateTimeGroupItem item)
			{
				if (isChecked)
				{
					dates.Add(item);
				}
				else
				{
					CollectSelection(child, labels, dates, ref allButBlanks);
				}
			}
		}
	}

	/// <summary>
	/// Callers pass the bool result on only as a plain Task.
	/// </summary>
	private System.Threading.Tasks.Task<bool> RunCommandAsync(UiJob job, SpreadsheetGear.Commands.Command command)
	{
		return CommandManager().ExecuteAsync(job, command);
	}

	/// <summary>
	/// Null criteria with operator None is the request that clears the column's filter.
	/// </summary>
	internal System.Threading.Tasks.Task ClearFilterAsync(UiJob job)
	{
		return ApplyFilterAsync(job, null, null, SpreadsheetGear.AutoFilterOperator.None);
	}

	/// <summary>
	/// Choosing an entry whose IsChecked is set clears the filter instead of applying it again; the
	/// other toggle methods below follow the same rule.
	/// </summary>
	private System.Threading.Tasks.Task FilterByColorAsync(UiJob job, MenuEntry item, ColorEntry color, SpreadsheetGear.AutoFilterOperator colorOperator)
	{
		if (item.IsChecked)
		{
			return ClearFilterAsync(job);
		}
		return FilterByColorAsync(job, color.Value(), colorOperator);
	}

	private System.Threading.Tasks.Task FilterByColorAsync(UiJob job, ColorValue color, SpreadsheetGear.AutoFilterOperator colorOperator)
	{
		return ApplyFilterAsync(job, color, null, colorOperator);
	}

	private System.Threading.Tasks.Task FilterDefaultColorAsync(UiJob job, MenuEntry item, SpreadsheetGear.AutoFilterOperator colorOperator)
	{
		if (item.IsChecked)
		{
			return ClearFilterAsync(job);
		}
		return ApplyFilterAsync(job, null, null, colorOperator);
	}

	private System.Threading.Tasks.Task FilterByIconAsync(UiJob job, MenuEntry item, IconEntry icon, SpreadsheetGear.AutoFilterOperator iconOperator)
	{
		if (item.IsChecked)
		{
			return ClearFilterAsync(job);
		}
		return FilterByIconAsync(job, icon.Icon(), iconOperator);
	}

	private System.Threading.Tasks.Task FilterByIconAsync(UiJob job, SpreadsheetGear.Icon icon, SpreadsheetGear.AutoFilterOperator iconOperator)
	{
		// The icon is turned into criteria through the IconSets of the sheet's book before it is
		// applied.
		IconCriteria criteria = IconResources().IconSets.Find(icon);
		return ApplyFilterAsync(job, criteria, null, iconOperator);
	}

	private System.Threading.Tasks.Task FilterNoIconAsync(UiJob job, MenuEntry item, SpreadsheetGear.AutoFilterOperator iconOperator)
	{
		if (item.IsChecked)
		{
			return ClearFilterAsync(job);
		}
		return ApplyFilterAsync(job, null, null, iconOperator);
	}

	private System.Threading.Tasks.Task FilterDynamicAsync(UiJob job, MenuEntry item, SpreadsheetGear.DynamicFilterCriteria criteria)
	{
		if (item.IsChecked)
		{
			return ClearFilterAsync(job);
		}
		// criteria1 carries the DynamicFilterCriteria value, which ReadFilter later casts back
		// from Criteria1.
		return ApplyFilterAsync(job, criteria, null, SpreadsheetGear.AutoFilterOperator.Dynamic);
	}

	private System.Threading.Tasks.Task FilterTopItemsAsync(UiJob job, MenuEntry item, int count)
	{
		if (item.IsChecked)
		{
			return ClearFilterAsync(job);
		}
		// The count or percent travels in criteria1; ReadFilter recovers it from the TopCriteria.
		return ApplyFilterAsync(job, count, null, SpreadsheetGear.AutoFilterOperator.Top10Items);
	}

	private System.Threading.Tasks.Task FilterTopPercentAsync(UiJob job, MenuEntry item, int percent)
	{
		if (item.IsChecked)
		{
			return ClearFilterAsync(job);
		}
		return ApplyFilterAsync(job, percent, null, SpreadsheetGear.AutoFilterOperator.Top10Percent);
	}

	private System.Threading.Tasks.Task FilterBottomItemsAsync(UiJob job, MenuEntry item, int count)
	{
		if (item.IsChecked)
		{
			return ClearFilterAsync(job);
		}
		return ApplyFilterAsync(job, count, null, SpreadsheetGear.AutoFilterOperator.Bottom10Items);
	}

	private System.Threading.Tasks.Task FilterBottomPercentAsync(UiJob job, MenuEntry item, int percent)
	{
		if (item.IsChecked)
		{
			return ClearFilterAsync(job);
		}
		return ApplyFilterAsync(job, percent, null, SpreadsheetGear.AutoFilterOperator.Bottom10Percent);
	}

	private System.Threading.Tasks.Task ApplyFilterAsync(UiJob job, object criteria1, object criteria2, SpreadsheetGear.AutoFilterOperator filterOp)
	{
		// Range and field index are read at call time, so a stale FilterRange cache would send the
		// command to the old bounds.
		return RunCommandAsync(job, new RangeCommand.AutoFilter(FilterRange(), FieldIndex(), criteria1, criteria2, filterOp));
	}

	/// <summary>
	/// Sorts the data rows of the whole filter range by this column, reading text as numbers; the
	/// sort is recorded in the controller's history before the command runs.
	/// </summary>
	private System.Threading.Tasks.Task SortAsync(UiJob job, SpreadsheetGear.SortOrder order)
	{
		SpreadsheetGear.IRange dataRange = DataRange();
		// FieldIndex fits this key because DataRange starts at the filter range's first column.
		SpreadsheetGear.SortKey sortKey = new SpreadsheetGear.SortKey(FieldIndex(), order, SpreadsheetGear.SortDataOption.TextAsNumbers);
		SortOperation sort = SortOperation.Create(dataRange, SpreadsheetGear.SortOrientation.Rows, false, sortKey);
		Controller().SortHistory().Add(sort);
		return RunCommandAsync(job, new RangeCommand.Sort(dataRange, sort));
	}

	/// <summary>
	/// Order matters: the scratch cell must exist before BuildValueTree formats date labels, and
	/// ReadFilter's selections must be set before the tree checks them.
	/// </summary>
	private void LoadFilter()
	{
		scratchWorkbook = SpreadsheetGear.Factory.GetWorkbook(CommandSource().Culture);
		scratchCell = scratchWorkbook.Worksheets[0].Cells["A1"];
		ReadFilter(CurrentFilter());
		ScanColumn(ColumnRange());
	}

	/// <summary>
	/// Resets every piece of per-column filter state and then fills it from the stored filter. A
	/// value-list filter supplies the blanks, label and date selections directly; any other filter
	/// is decoded according to its operator. Equality criteria under None or Or are then turned
	/// into a label selection.
	/// </summary>
	private void ReadFilter(SpreadsheetGear.IFilter filter)
	{
		filterOperator = filter.Operator;
		dialogOperator = SpreadsheetGear.AutoFilterOperator.And;
		isFilterOn = filter.On;
		dialogFirstCondition = FilterComparison.None2;
		dialogSecondCondition = FilterComparison.None2;
		firstComparison = FilterComparison.None2;
		secondComparison = FilterComparison.None2;
		firstText = null;
		secondText = null;
		dynamicCriteria = SpreadsheetGear.DynamicFilterCriteria.Today;
		filterFill = null;
		filterFontColor = SpreadsheetGear.Colors.Empty;
		filterIcon = null;
		topItemCount = 0;
		dialogTopCount = 0;
		selectedLabels = null;
		selectedDates = null;
		skipRefresh = false;
		blanksSelected = false;
		RangeAdapter.AutoFilterNode.FilterImpl filterImpl = (RangeAdapter.AutoFilterNode.FilterImpl)filter;
		// A value-list filter supplies the blanks flag and the label and date selections in one
		// call.
		if (filterImpl.Criteria() is RangeAdapter.AutoFilterNode.FilterImpl.ValueListCriteria valueList)
		{
			valueList.GetSelection(out blanksSelected, out selectedLabels, out selectedDates);
		}
		else
		{
			object criteria1 = filter.Criteria1;
			object criteria2 = filter.Criteria2;
			switch (filterOperator)
			{
			case SpreadsheetGear.AutoFilterOperator.None:
			case SpreadsheetGear.AutoFilterOperator.And:
			case SpreadsheetGear.AutoFilterOperator.Or:
				ParseCriteria(criteria1, out firstComparison, out firstText);
				ParseCriteria(criteria2, out secondComparison, out secondText);
				break;
			case SpreadsheetGear.AutoFilterOperator.Dynamic:
				// Criteria1 holds the dynamic criteria value here; a different type would make
				// this cast throw.
				dynamicCriteria = (SpreadsheetGear.DynamicFilterCriteria)criteria1;
				break;
			case SpreadsheetGear.AutoFilterOperator.Bottom10Items:
			case SpreadsheetGear.AutoFilterOperator.Bottom10Percent:
			case SpreadsheetGear.AutoFilterOperator.Top10Items:
			case SpreadsheetGear.AutoFilterOperator.Top10Percent:
				// The count is read from the TopCriteria object rather than from Criteria1.
				topItemCount = ((RangeAdapter.AutoFilterNode.FilterImpl.TopCriteria)filterImpl.Criteria()).Count();
				break;
			case SpreadsheetGear.AutoFilterOperator.CellColor:
				filterFill = criteria1 as CellFill;
				break;
			case SpreadsheetGear.AutoFilterOperator.FontColor:
				filterFontColor = (SpreadsheetGear.Color)criteria1;
				break;
			case SpreadsheetGear.AutoFilterOperator.Icon:
				filterIcon = criteria1 as IconCriteria;
				break;
			}
			// And is excluded because two equalities joined by And do not form a list of selected
			// values.
			if (filterOperator == SpreadsheetGear.AutoFilterOperator.None || filterOperator == SpreadsheetGear.AutoFilterOperator.Or)
			{
				int selectedCount = 0;
				// Counts equality labels: "=a" or "=b" gives 2; "=a" with no Criteria2 gives 1;
				// "=a" with ">5", or with a Criteria2 that parses to None2, gives 0 and no
				// selection. An empty first text also marks blanks as selected.
				if (firstComparison == FilterComparison.EqualTo)
				{
					if (firstText != null && firstText.Length == 0)
					{
						blanksSelected = true;
					}
					selectedCount++;
					switch (secondComparison)
					{
					case FilterComparison.EqualTo:
						selectedCount++;
						break;
					case FilterComparison.None2:
						if (criteria2 != null)
						{
							selectedCount = 0;
						}
						break;
					default:
						selectedCount = 0;
						break;
					}
				}
				if (selectedCount > 0)
				{
					selectedLabels = new Dictionary<string, string>(selectedCount);
					AddSelectedLabel(firstText);
					if (selectedCount > 1)
					{
						AddSelectedLabel(secondText);
					}
				}
			}
		}
		// Computed after either branch; the value-list branch leaves firstComparison at None2, so
		// it is false there.
		isNonBlankFilter = filterOperator == SpreadsheetGear.AutoFilterOperator.None && firstComparison == FilterComparison.DoesNotEqual && firstText == "" && secondText == null;
	}

	/// <summary>
	/// Splits a criterion string into a comparison and its text. The two-character prefixes are
	/// tested before "&gt;" and "&lt;", so "&gt;=10" gives GreaterThanOrEqualTo with "10".
	/// Wildcards on an = or &lt;&gt; criterion then refine the comparison, and anything that is not
	/// a string, is empty, or has no prefix yields None2 and null.
	/// </summary>
	private void ParseCriteria(object criteria, out FilterComparison comparison, out string text)
	{
		comparison = FilterComparison.None2;
		text = null;
		if (criteria == null || !(criteria is string criteriaText))
		{
			return;
		}
		string value = criteriaText;
		if (string.IsNullOrEmpty(value))
		{
			return;
		}
		int prefixLength = 0;
		if (value.StartsWith("="))
		{
			comparison = FilterComparison.EqualTo;
			prefixLength = 1;
		}
		else if (value.StartsWith(">="))
		{
			comparison = FilterComparison.GreaterThanOrEqualTo;
			prefixLength = 2;
		}
		else if (value.StartsWith("<="))
		{
			comparison = FilterComparison.LessThanOrEqualTo;
			prefixLength = 2;
		}
		else if (value.StartsWith("<>"))
		{
			comparison = FilterComparison.DoesNotEqual;
			prefixLength = 2;
		}
		else if (value.StartsWith(">"))
		{
			comparison = FilterComparison.GreaterThan;
			prefixLength = 1;
		}
		else
		{
			if (!value.StartsWith("<"))
			{
				return;
			}
			comparison = FilterComparison.LessThan;
			prefixLength = 1;
		}
		// After the prefix is removed, "=" alone leaves empty text with EqualTo; ReadFilter reads
		// that as blanks selected.
		value = value.Remove(0, prefixLength);
		bool leadingWildcard = value.StartsWith("*");
		// The length test keeps a lone "*" from being both leading and trailing, so "=*" becomes
		// EndsWith with empty text.
		bool trailingWildcard = value.Length > 1 && value.EndsWith("*");
		// "=*abc*" gives Contains, "=*abc" gives EndsWith and "=abc*" gives BeginsWith; the <>
		// forms map to the negated comparisons in the same way.
		switch (comparison)
		{
		case FilterComparison.EqualTo:
			if (leadingWildcard)
			{
				comparison = (trailingWildcard ? FilterComparison.Contains : FilterComparison.EndsWith);
			}
			else if (trailingWildcard)
			{
				comparison = FilterComparison.BeginsWith;
			}
			break;
		case FilterComparison.DoesNotEqual:
			if (leadingWildcard)
			{
				comparison = (trailingWildcard ? FilterComparison.DoesNotContain : FilterComparison.DoesNotEndWith);
			}
			else if (trailingWildcard)
			{
				comparison = FilterComparison.DoesNotBeginWith;
			}
			break;
		}
		// Wildcards are stripped for every comparison, so ">*5" becomes GreaterThan with text "5".
		if (leadingWildcard)
		{
			value = value.Remove(0, 1);
		}
		if (trailingWildcard)
		{
			value = value.Remove(value.Length - 1, 1);
		}
		text = value;
	}

	/// <summary>
	/// Reads the header caption and collects values, cell colours, font colours and, when the sheet
	/// has conditional formats, icons from the rows under the header. Rows hidden by other columns'
	/// filters are skipped, and each collection stops growing at its own cap. The collections are
	/// then finalised, and statistics and the blanks flag are taken from the values.
	/// </summary>
	private void ScanColumn(SpreadsheetGear.IRange columnRange)
	{
		// The workbook set and sheet adapter are taken from the cursor returned for the column
		// range.
		RangeAdapter.AreaCursor cursor = EscWorksheetEventsSuppress.Get(columnRange);
		WorkbookSetImpl workbookSet = cursor.GetWorkbookSet();
		RangeAdapter worksheet = cursor.GetAdapter();
		SpreadsheetGear.Advanced.Cells.IValues cellValues = worksheet;
		RangeAdapter.AutoFilterNode autoFilterImpl = (RangeAdapter.AutoFilterNode)worksheet.AutoFilter;
		int column = columnRange.Column;
		int headerRow = columnRange.Row;
		int firstRow = columnRange.Row + 1;
		int lastRow = columnRange.Row + columnRange.RowCount - 1;
		int rowCount = lastRow - firstRow + 1;
		hasRows = rowCount > 0;
		SpreadsheetGear.IRange headerCell = worksheet.Cells[headerRow, column];
		headerText = headerCell.Text;
		if (string.IsNullOrEmpty(headerText))
		{
			// An empty header falls back to "Column " plus the column name.
			headerText = "Column " + References.ColumnName(column);
		}
		// Headers longer than 20 characters are cut to 17 characters plus "...", which makes
		// exactly 20.
		if (headerText.Length > 20)
		{
			headerText = headerText.Substring(0, 17) + "...";
		}
		if (hasRows)
		{
			// BeginScan runs only when there are data rows, matching the EndScan call at the end.
			worksheet.BeginScan(firstRow, column, lastRow, column, RangeAdapter.CellScan.Options.AutoFilter);
		}
		// The collections are created once and reused, so references handed out by the accessors
		// stay valid across scans.
		if (values == null)
		{
			values = new FilterValue.ValueSet();
		}
		if (cellColors == null)
		{
			cellColors = new ColorEntry.Collection();
		}
		if (fontColors == null)
		{
			fontColors = new ColorEntry.Collection();
		}
		if (icons == null)
		{
			icons = new IconEntry.Collection();
		}
		bool scanCellColors = true;
		bool scanFontColors = true;
		// Icons are scanned only when the sheet has conditional formats.
		bool scanIcons = worksheet.HasAny(RangeAdapter.CellScan.Options.ConditionalFormats);
		values.Clear();
		cellColors.Clear();
		fontColors.Clear();
		icons.Clear();
		for (int row = firstRow; row <= lastRow; row++)
		{
			// Only rows that pass the other columns' filters contribute, so the menu lists just
			// the values still visible.
			if (!autoFilterImpl.PassesOtherFilters(row, column))
			{
				continue;
			}
			SpreadsheetGear.IRange cell = worksheet.Cells[row, column];
			if (scanCellColors)
			{
				cellColors.AddCellColor(worksheet, cell);
				// Scanning of each colour group stops once it holds 64 distinct colours, and icon
				// scanning stops at 52 distinct icons; values keep being read.
				if (cellColors.DistinctCount() == 64)
				{
					scanCellColors = false;
				}
			}
			if (scanFontColors)
			{
				fontColors.AddFontColor(worksheet, cell);
				if (fontColors.DistinctCount() == 64)
				{
					scanFontColors = false;
				}
			}
			if (scanIcons)
			{
				icons.Add(worksheet, cell);
				if (icons.DistinctCount() == 52)
				{
					scanIcons = false;
				}
			}
			SpreadsheetGear.Advanced.Cells.IValue cellValue = cellValues[row, column];
			values.Add(cell, cellValue);
			// The whole scan ends once the value set holds 10000 values, even though later rows
			// are not read.
			if (values.GetCount() == 10000)
			{
				break;
			}
		}
		values.Sort();
		cellColors.Complete();
		fontColors.Complete();
		icons.Complete();
		valueStatistics = values.Statistics();
		hasBlanks = values.HasBlanks();
		if (hasRows)
		{
			worksheet.EndScan();
		}
	}

	private void ShowCustomDialog(FilterComparison first)
	{
		ShowCustomDialog(first, FilterComparison.None2);
	}

	private void ShowCustomDialog(FilterComparison first, FilterComparison second)
	{
		ShowCustomDialog(first, second, false);
	}

	/// <summary>
	/// Stores the preset conditions and the refresh flag before the dialog opens, because the
	/// dialog reads them back from this menu, which is passed as the owner.
	/// </summary>
	private void ShowCustomDialog(FilterComparison first, FilterComparison second, bool skip)
	{
		DialogFirstCondition(first);
		DialogSecondCondition(second);
		SkipRefresh(skip);
		ShowDialog(UiUtility.AutoFilterCustomDialogName, this);
	}

	/// <summary>
	/// The dialog reads its operator and count back through DialogOperator and DialogTopCount.
	/// </summary>
	private void ShowTop10Dialog(SpreadsheetGear.AutoFilterOperator topOperator, int count)
	{
		DialogOperator(topOperator);
		DialogTopCount(count);
		ShowDialog(UiUtility.AutoFilterTop10DialogName, this);
	}

	private void ShowDateDialog()
	{
		ShowDialog(UiUtility.AutoFilterDateDialogName, this);
	}

	private DialogHandle ShowDialog(string name)
	{
		return Host().ShowDialog(name);
	}

	/// <summary>
	/// Wraps the menu as owner in the dialog options so that dialogs can reach this menu's state.
	/// </summary>
	private DialogHandle ShowDialog(string name, object owner)
	{
		DialogOptions options = DialogOptions.Create(owner, null, false, false, false, true);
		return Host().ShowDialog(name, options);
	}

	/// <summary>
	/// Selects the data rows first, so the sort dialog opens on the filter range without its
	/// header.
	/// </summary>
	private void ShowSortExplorer()
	{
		DataRange().Select();
		ShowDialog(UiUtility.SortExplorerName);
	}
}

/// <summary>
/// What an AutoFilter menu entry is: a caption, a command, a submenu, or a colour or icon swatch.
/// </summary>
internal enum MenuEntryKind
{
	/// <summary>
	/// Caption-only entries, such as the column header and the colour and icon group headers.
	/// </summary>
	Header,
	Command,
	Submenu,
	/// <summary>
	/// Swatch kinds; AddColorItems and AddIconItems store the ColorEntry or IconEntry in the
	/// entry's Data.
	/// </summary>
	Color,
	Icon
}

/// <summary>
/// Whether a menu entry can show a check mark.
/// </summary>
internal enum MenuEntryStyle
{
	/// <summary>
	/// Used for headers and submenus.
	/// </summary>
	Plain,
	/// <summary>
	/// Used for commands and swatches; the filter methods test IsChecked on these entries to decide
	/// whether to clear the filter.
	/// </summary>
	Checkable
}
