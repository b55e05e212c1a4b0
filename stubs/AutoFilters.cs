// Stand-in for the workbook engine, which can't be had: the criteria of each AutoFilter column (value lists with
// date groups and blanks, comparisons with wildcards, top and bottom items or percent, dynamic date and average
// criteria, cell and font colours, conditional-format icons), kept in memory on the sheet and applied by hiding the
// rows that fail them. ClosedXML keeps the filter's range and the hidden rows, not the criteria.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using ClosedXML.Excel;
using SpreadsheetGear;

namespace SpreadsheetGear
{
    public enum AutoFilterDateTimeGrouping { Year, Month, Day, Hour, Minute, Second }

    // A date group of a value-list filter: every date within the same year, month, day, ... as Date.
    public sealed class AutoFilterDateTimeGroupItem : IEquatable<AutoFilterDateTimeGroupItem>
    {
        public AutoFilterDateTimeGroupItem(AutoFilterDateTimeGrouping grouping, DateTime date)
        {
            DateTimeGrouping = grouping;
            Date = Truncate(date, grouping);
        }

        public AutoFilterDateTimeGrouping DateTimeGrouping { get; }
        public DateTime Date { get; }

        public bool Contains(DateTime date) => Truncate(date, DateTimeGrouping) == Date;
        public bool Equals(AutoFilterDateTimeGroupItem other) => other != null && other.DateTimeGrouping == DateTimeGrouping && other.Date == Date;
        public override bool Equals(object obj) => Equals(obj as AutoFilterDateTimeGroupItem);
        public override int GetHashCode() => HashCode.Combine(DateTimeGrouping, Date);

        static DateTime Truncate(DateTime d, AutoFilterDateTimeGrouping grouping)
        {
            switch (grouping)
            {
                case AutoFilterDateTimeGrouping.Year: return new DateTime(d.Year, 1, 1);
                case AutoFilterDateTimeGrouping.Month: return new DateTime(d.Year, d.Month, 1);
                case AutoFilterDateTimeGrouping.Day: return d.Date;
                case AutoFilterDateTimeGrouping.Hour: return d.Date.AddHours(d.Hour);
                case AutoFilterDateTimeGrouping.Minute: return d.Date.AddHours(d.Hour).AddMinutes(d.Minute);
                default: return d.Date.AddHours(d.Hour).AddMinutes(d.Minute).AddSeconds(d.Second);
            }
        }
    }

    public partial interface IFilter
    {
        AutoFilterOperator Operator { get; }
        object Criteria1 { get; }
        object Criteria2 { get; }
    }
}

public partial class RangeAdapter
{
    AutoFilterNode filterNode;
    // The drop-down buttons over the header cells of the AutoFilter's columns, and the range they were made for.
    List<ShapeImpl> filterButtons = new List<ShapeImpl>();
    CellRange filterButtonsArea;

    // Gives each column of the AutoFilter's range its drop-down button over the header cell, and takes them away
    // when the AutoFilter is off.
    internal void PlaceFilterButtons()
    {
        CellRange area = Xl.AutoFilter.IsEnabled ? ToArea(Xl.AutoFilter.Range) : null;
        if (Equals(area, filterButtonsArea)) return;
        if (filterButtons.Count > 0) new ShapeRangeImpl(filterButtons).Delete();
        filterButtons.Clear();
        filterButtonsArea = area;
        if (area == null) return;
        double top = PointsAt(area.GetRow1(), true), height = SizeInPoints(area.GetRow1(), true);
        for (int column = area.GetColumn1(); column <= area.GetColumn2(); column++)
        {
            double size = Math.Min(height, SizeInPoints(column, false));
            filterButtons.Add((ShapeImpl)Shapes.AddFormControl(SpreadsheetGear.Shapes.FormControlType.DropDown, PointsAt(column + 1, false) - size, top, size, size));
        }
    }

    public sealed partial class AutoFilterNode
    {
        // The criteria of the filtered columns, by field (0-based within the filter's range).
        Dictionary<int, FilterImpl> columns = new Dictionary<int, FilterImpl>();

        IFilter IFilters.this[int index] => columns.TryGetValue(index, out FilterImpl filter) ? filter : new FilterImpl(sheet, index, AutoFilterOperator.None, null, null);

        // Sets one column's criteria (none clears it) and applies every column's criteria again.
        internal void SetFilter(int field, object criteria1, AutoFilterOperator filterOperator, object criteria2)
        {
            var filter = new FilterImpl(sheet, field, filterOperator, criteria1, criteria2);
            if (filter.On) columns[field] = filter; else columns.Remove(field);
            Reapply();
        }

        internal Dictionary<int, FilterImpl> SaveColumns() => new Dictionary<int, FilterImpl>(columns);

        internal void RestoreColumns(Dictionary<int, FilterImpl> saved)
        {
            columns = new Dictionary<int, FilterImpl>(saved);
            Reapply();
        }

        // Shows the data rows that pass every column's criteria and hides the others, with the notice of rows hidden by hand.
        internal void Reapply()
        {
            CellRange area = ToArea(sheet.Xl.AutoFilter.Range);
            Prepare();
            for (int row = area.GetRow1() + 1; row <= area.GetRow2(); row++)
            {
                IXLRow xlRow = sheet.Xl.Row(row + 1);
                if (columns.Values.All(f => f.Passes(row))) xlRow.Unhide(); else xlRow.Hide();
            }
            Release();
            ((AreaCursor)sheet.Cursor(area).EntireRow).Touch();
        }

        // Whether a row passes the criteria of every column but the given one (a sheet column).
        public bool PassesOtherFilters(int row, int column) => columns.Values.All(f => f.Column == column || f.Passes(row));

        internal bool HasCriteria => columns.Count > 0;

        // Measures what the top, bottom and average criteria compare with, once for a run over many rows.
        internal void Prepare() { foreach (FilterImpl f in columns.Values) f.Prepare(); }

        internal void Release() { foreach (FilterImpl f in columns.Values) f.Release(); }

        // One column's criteria as they were given: a colour comes back as the cell fill or the font colour it
        // stands for.
        public sealed class FilterImpl : IFilter
        {
            readonly RangeAdapter sheet;
            readonly int fieldIndex;
            readonly object criteria;
            double? threshold;

            internal FilterImpl(RangeAdapter sheet, int field, AutoFilterOperator filterOperator, object criteria1, object criteria2)
            {
                this.sheet = sheet;
                fieldIndex = field;
                Operator = filterOperator;
                Criteria2 = criteria2;
                switch (filterOperator)
                {
                    case AutoFilterOperator.CellColor: Criteria1 = criteria1 is ColorValue fill ? new CellFill(Color.FromArgb(fill.ToArgb())) : criteria1; break;
                    case AutoFilterOperator.FontColor: Criteria1 = criteria1 is ColorValue font ? Color.FromArgb(font.ToArgb()) : criteria1; break;
                    default: Criteria1 = criteria1; break;
                }
                if (filterOperator == AutoFilterOperator.Values) criteria = new ValueListCriteria(criteria1 as string[], criteria2 as IEnumerable<AutoFilterDateTimeGroupItem>);
                else if (IsTop(filterOperator)) criteria = new TopCriteria(Convert.ToInt32(criteria1, CultureInfo.InvariantCulture));
            }

            public AutoFilterOperator Operator { get; }
            public object Criteria1 { get; }
            public object Criteria2 { get; }
            public bool On => Operator > AutoFilterOperator.Or || Criteria1 != null || Criteria2 != null;
            // The parsed criteria of a value list or a top/bottom filter; null for the others.
            public object Criteria() => criteria;
            internal int Column => ToArea(sheet.Xl.AutoFilter.Range).GetColumn1() + fieldIndex;

            static bool IsTop(AutoFilterOperator op) => op >= AutoFilterOperator.Top10Items && op <= AutoFilterOperator.Bottom10Percent;

            internal void Prepare()
            {
                if (IsTop(Operator)) threshold = TopThreshold();
                else if (Operator == AutoFilterOperator.Dynamic && Criteria1 is DynamicFilterCriteria d && d >= DynamicFilterCriteria.AboveAverage)
                    threshold = Numbers().DefaultIfEmpty(double.NaN).Average();
            }

            internal void Release() => threshold = null;

            List<double> Numbers()
            {
                CellRange area = ToArea(sheet.Xl.AutoFilter.Range);
                var numbers = new List<double>();
                for (int row = area.GetRow1() + 1; row <= area.GetRow2(); row++)
                    if (sheet.NumberAt(row, Column) is double n) numbers.Add(n);
                return numbers;
            }

            // The smallest top value (or largest bottom value) that still passes.
            double TopThreshold()
            {
                bool bottom = Operator == AutoFilterOperator.Bottom10Items || Operator == AutoFilterOperator.Bottom10Percent;
                List<double> numbers = Numbers();
                numbers.Sort();
                if (!bottom) numbers.Reverse();
                int count = ((TopCriteria)criteria).Count();
                if (Operator == AutoFilterOperator.Top10Percent || Operator == AutoFilterOperator.Bottom10Percent)
                    count = Math.Max(1, numbers.Count * count / 100);
                return numbers.Count == 0 ? double.NaN : numbers[Math.Min(count, numbers.Count) - 1];
            }

            internal bool Passes(int row)
            {
                int column = Column;
                switch (Operator)
                {
                    case AutoFilterOperator.Values: return ((ValueListCriteria)criteria).Passes(sheet, row, column);
                    case AutoFilterOperator.Top10Items:
                    case AutoFilterOperator.Top10Percent:
                        return sheet.NumberAt(row, column) is double top && top >= (threshold ?? TopThreshold());
                    case AutoFilterOperator.Bottom10Items:
                    case AutoFilterOperator.Bottom10Percent:
                        return sheet.NumberAt(row, column) is double bottom && bottom <= (threshold ?? TopThreshold());
                    case AutoFilterOperator.Dynamic: return PassesDynamic(row, column);
                    case AutoFilterOperator.CellColor: return Equals(sheet.GetCellFill(row, column), Criteria1);
                    case AutoFilterOperator.NoFill: return sheet.GetCellFill(row, column) == null;
                    case AutoFilterOperator.FontColor: return !sheet.IsAutomaticFont(row, column, out Color color) && color.Equals(Criteria1);
                    case AutoFilterOperator.AutomaticFontColor: return sheet.IsAutomaticFont(row, column, out _);
                    case AutoFilterOperator.Icon: return Criteria1 is IconCriteria icon && sheet.GetCellIcon(row, column) == icon.Icon;
                    case AutoFilterOperator.NoIcon: return sheet.GetCellIcon(row, column) == SpreadsheetGear.Icon.NoIcon;
                    case AutoFilterOperator.Or:
                        return Criteria1 == null && Criteria2 == null || Compare(Criteria1, row, column) == true || Compare(Criteria2, row, column) == true;
                    default:
                        return Compare(Criteria1, row, column) != false && Compare(Criteria2, row, column) != false;
                }
            }

            // Whether the cell meets one criterion such as ">=5", "<>", "=ab*" or "x"; null when there is none.
            bool? Compare(object criterion, int row, int column)
            {
                if (criterion == null) return null;
                string text = Convert.ToString(criterion, CultureInfo.InvariantCulture);
                string op = new[] { ">=", "<=", "<>", "=", ">", "<" }.FirstOrDefault(text.StartsWith) ?? "";
                string operand = text.Substring(op.Length);
                string cellText = sheet.DisplayedText(row, column);
                if (op == "" || op == "=" || op == "<>")
                {
                    bool equal;
                    if (operand.Length == 0) equal = cellText.Length == 0;
                    else if (operand.IndexOfAny(new[] { '*', '?' }) >= 0)
                        equal = Regex.IsMatch(cellText, "^" + Regex.Escape(operand).Replace(@"\*", ".*").Replace(@"\?", ".") + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                    else equal = double.TryParse(operand, NumberStyles.Float, sheet.Culture, out double n) && sheet.NumberAt(row, column) is double v
                        ? v == n : string.Equals(cellText, operand, StringComparison.CurrentCultureIgnoreCase);
                    return op == "<>" ? !equal : equal;
                }
                int order;
                if (double.TryParse(operand, NumberStyles.Float, sheet.Culture, out double number) || TryDate(operand, out number))
                {
                    if (!(sheet.NumberAt(row, column) is double value)) return false;
                    order = value.CompareTo(number);
                }
                else
                {
                    if (sheet.NumberAt(row, column) != null || cellText.Length == 0) return false;
                    order = string.Compare(cellText, operand, StringComparison.CurrentCultureIgnoreCase);
                }
                return op == ">" ? order > 0 : op == "<" ? order < 0 : op == ">=" ? order >= 0 : order <= 0;
            }

            bool TryDate(string text, out double serial)
            {
                bool parsed = DateTime.TryParse(text, sheet.Culture, DateTimeStyles.AllowWhiteSpaces, out DateTime date);
                serial = parsed ? date.ToOADate() : 0;
                return parsed;
            }

            bool PassesDynamic(int row, int column)
            {
                var criterion = (DynamicFilterCriteria)Criteria1;
                if (criterion >= DynamicFilterCriteria.AboveAverage)
                {
                    double average = threshold ?? Numbers().DefaultIfEmpty(double.NaN).Average();
                    return sheet.NumberAt(row, column) is double n && (criterion == DynamicFilterCriteria.AboveAverage ? n > average : n < average);
                }
                if (!(sheet.DateAt(row, column) is DateTime date)) return false;
                date = date.Date;
                DateTime today = DateTime.Today;
                DateTime week = today.AddDays(-(int)today.DayOfWeek);
                DateTime month = new DateTime(today.Year, today.Month, 1);
                DateTime quarter = new DateTime(today.Year, (today.Month - 1) / 3 * 3 + 1, 1);
                DateTime year = new DateTime(today.Year, 1, 1);
                bool In(DateTime start, DateTime end) => date >= start && date < end;
                switch (criterion)
                {
                    case DynamicFilterCriteria.Today: return date == today;
                    case DynamicFilterCriteria.Yesterday: return date == today.AddDays(-1);
                    case DynamicFilterCriteria.Tomorrow: return date == today.AddDays(1);
                    case DynamicFilterCriteria.ThisWeek: return In(week, week.AddDays(7));
                    case DynamicFilterCriteria.LastWeek: return In(week.AddDays(-7), week);
                    case DynamicFilterCriteria.NextWeek: return In(week.AddDays(7), week.AddDays(14));
                    case DynamicFilterCriteria.ThisMonth: return In(month, month.AddMonths(1));
                    case DynamicFilterCriteria.LastMonth: return In(month.AddMonths(-1), month);
                    case DynamicFilterCriteria.NextMonth: return In(month.AddMonths(1), month.AddMonths(2));
                    case DynamicFilterCriteria.ThisQuarter: return In(quarter, quarter.AddMonths(3));
                    case DynamicFilterCriteria.LastQuarter: return In(quarter.AddMonths(-3), quarter);
                    case DynamicFilterCriteria.NextQuarter: return In(quarter.AddMonths(3), quarter.AddMonths(6));
                    case DynamicFilterCriteria.ThisYear: return date.Year == today.Year;
                    case DynamicFilterCriteria.LastYear: return date.Year == today.Year - 1;
                    case DynamicFilterCriteria.NextYear: return date.Year == today.Year + 1;
                    case DynamicFilterCriteria.YearToDate: return In(year, today.AddDays(1));
                    default:
                        // The months of any year, then its quarters.
                        int period = criterion - DynamicFilterCriteria.AllDatesInPeriodJanuary;
                        return period < 12 ? date.Month == period + 1 : (date.Month - 1) / 3 == period - 12;
                }
            }

            // A value list: the displayed texts that pass ("=" stands for blanks, and a leading "=" before "=", "<"
            // or ">" keeps the text literal), and the date groups that pass.
            public sealed class ValueListCriteria
            {
                readonly HashSet<string> labels = new HashSet<string>(StringComparer.CurrentCultureIgnoreCase);
                readonly List<AutoFilterDateTimeGroupItem> dates;
                readonly bool blanks;

                internal ValueListCriteria(string[] labels, IEnumerable<AutoFilterDateTimeGroupItem> dates)
                {
                    foreach (string label in labels ?? new string[0])
                    {
                        if (label == "=") blanks = true;
                        else this.labels.Add(label.Length > 1 && label[0] == '=' && "=<>".IndexOf(label[1]) >= 0 ? label.Substring(1) : label);
                    }
                    this.dates = dates?.ToList() ?? new List<AutoFilterDateTimeGroupItem>();
                }

                public void GetSelection(out bool blanksSelected, out Dictionary<string, string> selectedLabels,
                    out Dictionary<AutoFilterDateTimeGroupItem, AutoFilterDateTimeGroupItem> selectedDates)
                {
                    blanksSelected = blanks;
                    selectedLabels = labels.ToDictionary(l => l, l => l);
                    selectedDates = dates.Distinct().ToDictionary(d => d, d => d);
                }

                internal bool Passes(RangeAdapter sheet, int row, int column)
                {
                    string text = sheet.DisplayedText(row, column);
                    if (text.Length == 0) return blanks;
                    if (sheet.DateAt(row, column) is DateTime date) return dates.Any(d => d.Contains(date));
                    return labels.Contains(text);
                }
            }

            // How many items, or what percent of them, a top or bottom filter keeps.
            public sealed class TopCriteria
            {
                readonly int count;
                internal TopCriteria(int count) { this.count = count; }
                public int Count() => count;
            }
        }
    }
}
