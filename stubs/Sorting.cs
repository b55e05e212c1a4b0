// Stand-in for the workbook engine, which can't be had: sorting a range by keys, and applying or clearing the
// AutoFilter's criteria, over ClosedXML.
using System;
using System.Collections.Generic;
using CultureInfo = System.Globalization.CultureInfo;
using NumberStyles = System.Globalization.NumberStyles;
using System.Linq;
using ClosedXML.Excel;
using SpreadsheetGear;

namespace SpreadsheetGear
{
    public enum SortOrientation { Rows, Columns }
    public enum SortOrder { Ascending, Descending }
    public enum SortDataOption { Normal, TextAsNumbers }

    // A sort key: the column (or row) of the range to sort by, counted from its first one.
    public sealed class SortKey
    {
        public SortKey(int key, SortOrder order, SortDataOption dataOption) { Key = key; Order = order; DataOption = dataOption; }
        public int Key { get; set; }
        public SortOrder Order { get; set; }
        public SortDataOption DataOption { get; set; }
    }

    public partial interface IRange
    {
        void Sort(SortOrientation orientation, bool hasHeader, params SortKey[] keys);
    }

    public partial interface IAutoFilter
    {
        void ApplyFilter();
        void ShowAllData();
    }
}

public partial class RangeAdapter
{
    public sealed partial class AreaCursor
    {
        // Rows sorts the rows of the range (keys are columns), Columns its columns (keys are rows). Blank keys go
        // last either way; numbers come before text, text before logicals and errors.
        public void Sort(SortOrientation orientation, bool hasHeader, params SortKey[] keys)
        {
            CheckEditing();
            CellRange a = First;
            bool rows = orientation == SortOrientation.Rows;
            List<List<IXLCell>> records = Lines(a, !rows, false).Skip(hasHeader ? 1 : 0).ToList();
            if (records.Count < 2) return;
            using (var scratch = new XLWorkbook())
            {
                IXLWorksheet copy = scratch.AddWorksheet("Sort");
                var saved = records.Select((cells, index) => cells.Select((c, j) =>
                {
                    copy.Cell(index + 1, j + 1).Style = c.Style;
                    return (Formula: c.HasFormula ? c.FormulaR1C1 : null, Value: c.Value);
                }).ToList()).ToList();
                List<int> order = Enumerable.Range(0, records.Count).ToList();
                order.Sort((x, y) =>
                {
                    foreach (SortKey key in keys)
                    {
                        int result = Compare(saved[x][key.Key], saved[y][key.Key], key);
                        if (result != 0) return result;
                    }
                    return x.CompareTo(y);
                });
                for (int i = 0; i < records.Count; i++)
                    for (int j = 0; j < records[i].Count; j++)
                    {
                        var cell = saved[order[i]][j];
                        IXLCell target = records[i][j];
                        if (cell.Formula != null) target.FormulaR1C1 = cell.Formula; else target.Value = cell.Value;
                        target.Style = copy.Cell(order[i] + 1, j + 1).Style;
                    }
            }
            Touch();
        }

        static int Compare((string Formula, XLCellValue Value) x, (string Formula, XLCellValue Value) y, SortKey key)
        {
            XLCellValue a = x.Value, b = y.Value;
            if (a.IsBlank || b.IsBlank) return a.IsBlank == b.IsBlank ? 0 : a.IsBlank ? 1 : -1;
            int rankA = Rank(a, key, out object va), rankB = Rank(b, key, out object vb);
            int result = rankA != rankB ? rankA.CompareTo(rankB)
                : va is string sa ? string.Compare(sa, (string)vb, StringComparison.CurrentCultureIgnoreCase) : Comparer<object>.Default.Compare(va, vb);
            return key.Order == SortOrder.Descending ? -result : result;
        }

        static int Rank(XLCellValue v, SortKey key, out object value)
        {
            value = CellValues.ToObject(v);
            if (v.IsText && key.DataOption == SortDataOption.TextAsNumbers && double.TryParse(v.GetText(), NumberStyles.Float, CultureInfo.CurrentCulture, out double d)) value = d;
            return value is double ? 0 : v.IsText ? 1 : v.IsBoolean ? 2 : 3;
        }
    }

    public sealed partial class AutoFilterNode
    {
        // Hides the rows that fail the criteria as the cells now stand.
        public void ApplyFilter() => Reapply();

        // Drops every criterion and shows every row; the drop-downs stay.
        public void ShowAllData()
        {
            columns.Clear();
            Reapply();
        }
    }
}
