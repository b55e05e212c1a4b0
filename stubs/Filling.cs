// Stand-in for the workbook engine, which can't be had: fill down/up/left/right, AutoFill and data series, over
// ClosedXML cells.
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;
using SpreadsheetGear;

namespace SpreadsheetGear
{
    public enum AutoFillType { FillDefault, FillCopy, FillSeries, FillFormats, FillValues }
    public enum DataSeriesType { Linear, Growth, Date, AutoFill }
    public enum DataSeriesDate { Day, Weekday, Month, Year }

    public partial interface IRange
    {
        void FillDown();
        void FillUp();
        void FillLeft();
        void FillRight();
        void AutoFill(IRange destination, AutoFillType type);
        void DataSeries(bool columns, DataSeriesType type, DataSeriesDate dateUnit, double step, double stop, bool trend);
    }
}

public partial class RangeAdapter
{
    public sealed partial class AreaCursor
    {
        public void FillDown() => Fill(true, false);
        public void FillUp() => Fill(true, true);
        public void FillRight() => Fill(false, false);
        public void FillLeft() => Fill(false, true);

        // Copies the first (or last) row or column of each area over the rest of it.
        void Fill(bool vertical, bool fromEnd)
        {
            CheckEditing();
            foreach (CellRange a in Areas)
                foreach (List<IXLCell> line in Lines(a, vertical, fromEnd))
                    for (int i = 1; i < line.Count; i++) CopyCell(line[0], line[i], true, true);
            Touch();
        }

        // The rows (or columns) of an area as lists of cells, from the end that the fill starts at.
        List<List<IXLCell>> Lines(CellRange a, bool vertical, bool fromEnd)
        {
            var lines = new List<List<IXLCell>>();
            int count = vertical ? a.ColumnCount : a.RowCount, length = vertical ? a.RowCount : a.ColumnCount;
            for (int n = 0; n < count; n++)
            {
                var line = new List<IXLCell>();
                for (int i = 0; i < length; i++)
                {
                    int k = fromEnd ? length - 1 - i : i;
                    line.Add(vertical ? sheet.XlCell(a.GetRow1() + k, a.GetColumn1() + n) : sheet.XlCell(a.GetRow1() + n, a.GetColumn1() + k));
                }
                lines.Add(line);
            }
            return lines;
        }

        // A formula keeps its relative references; the style goes along unless only values are asked for.
        static void CopyCell(IXLCell from, IXLCell to, bool values, bool formats)
        {
            if (values)
            {
                if (from.HasFormula) to.FormulaR1C1 = from.FormulaR1C1;
                else to.Value = from.Value;
            }
            if (formats) to.Style = from.Style;
        }

        // This range is the source; the destination holds it and reaches past it on one side.
        public void AutoFill(IRange destination, AutoFillType type)
        {
            CheckEditing();
            CellRange source = First, target = ((AreaCursor)destination).First;
            bool vertical = target.GetColumn1() == source.GetColumn1() && target.GetColumn2() == source.GetColumn2();
            bool fromEnd = vertical ? target.GetRow1() < source.GetRow1() : target.GetColumn1() < source.GetColumn1();
            bool inside = vertical
                ? (target.GetRow1() == source.GetRow1() && target.GetRow2() >= source.GetRow2()) || (target.GetRow2() == source.GetRow2() && target.GetRow1() <= source.GetRow1())
                : target.GetRow1() == source.GetRow1() && target.GetRow2() == source.GetRow2()
                    && ((target.GetColumn1() == source.GetColumn1() && target.GetColumn2() >= source.GetColumn2()) || (target.GetColumn2() == source.GetColumn2() && target.GetColumn1() <= source.GetColumn1()));
            if (!inside) throw new ArgumentException("The destination must hold the source and extend it in one direction.", nameof(destination));
            int size = vertical ? source.RowCount : source.ColumnCount;
            foreach (List<IXLCell> line in Lines(target, vertical, fromEnd))
                ExtendLine(line.Take(size).ToList(), line.Skip(size).ToList(), type);
            Touch();
        }

        // The source cells and the cells to fill, in the order the fill goes. Numbers continue their straight line
        // (two or more of them, or one when a series is asked for); anything else is repeated.
        static void ExtendLine(List<IXLCell> from, List<IXLCell> to, AutoFillType type)
        {
            bool numbers = from.All(c => !c.HasFormula && c.Value.IsNumber);
            bool series = numbers && type != AutoFillType.FillCopy && type != AutoFillType.FillFormats && (from.Count > 1 || type == AutoFillType.FillSeries);
            double start = 0, step = 0;
            if (series)
            {
                Fit(from.Select(c => c.Value.GetNumber()).ToList(), out start, out step);
                if (from.Count == 1) step = 1;
            }
            for (int i = 0; i < to.Count; i++)
            {
                IXLCell model = from[i % from.Count];
                CopyCell(model, to[i], type != AutoFillType.FillFormats && !series, type != AutoFillType.FillValues);
                if (series) to[i].Value = start + step * (from.Count + i);
            }
        }

        // The least-squares straight line through the values at 0, 1, 2, ...
        static void Fit(List<double> values, out double start, out double step)
        {
            int n = values.Count;
            double meanX = (n - 1) / 2.0, meanY = values.Average(), sxy = 0, sxx = 0;
            for (int i = 0; i < n; i++) { sxy += (i - meanX) * (values[i] - meanY); sxx += (i - meanX) * (i - meanX); }
            step = sxx == 0 ? 0 : sxy / sxx;
            start = meanY - step * meanX;
        }

        // Each column (or row) of the first area continues from its first cell; with trend, from the line through its numbers.
        public void DataSeries(bool columns, DataSeriesType type, DataSeriesDate dateUnit, double step, double stop, bool trend)
        {
            CheckEditing();
            foreach (List<IXLCell> line in Lines(First, columns, false))
            {
                int known = trend ? Math.Max(1, line.TakeWhile(c => c.Value.IsNumber).Count()) : 1;
                if (!line[0].Value.IsNumber && !line[0].Value.IsDateTime) continue;
                if (type == DataSeriesType.AutoFill) { ExtendLine(line.Take(known).ToList(), line.Skip(known).ToList(), AutoFillType.FillSeries); continue; }
                List<double> values = line.Take(known).Select(c => (double)CellValues.ToObject(c.Value)).ToList();
                double start = values[0];
                if (trend && known > 1)
                {
                    if (type == DataSeriesType.Growth) { step = Math.Pow(values[known - 1] / values[0], 1.0 / (known - 1)); }
                    else { Fit(values, out start, out step); }
                }
                double v = start;
                for (int i = 1; i < line.Count; i++)
                {
                    v = type == DataSeriesType.Growth ? start * Math.Pow(step, i) : type == DataSeriesType.Date ? NextDate(start, v, dateUnit, step, i) : start + step * i;
                    if (step >= 0 ? v > stop : v < stop) break;
                    line[i].Value = v;
                    line[i].Style.NumberFormat = line[0].Style.NumberFormat;
                }
            }
            Touch();
        }

        // The date count steps after the start: months and years count from the start date (a month's end stays one), days
        // and weekdays from the previous date.
        static double NextDate(double start, double previous, DataSeriesDate unit, double step, int count)
        {
            DateTime d = DateTime.FromOADate(previous);
            int n = (int)step;
            switch (unit)
            {
                case DataSeriesDate.Month: return DateTime.FromOADate(start).AddMonths(n * count).ToOADate();
                case DataSeriesDate.Year: return DateTime.FromOADate(start).AddYears(n * count).ToOADate();
                case DataSeriesDate.Weekday:
                    for (int i = 0; i < Math.Abs(n); i++)
                        do d = d.AddDays(Math.Sign(n)); while (d.DayOfWeek == DayOfWeek.Saturday || d.DayOfWeek == DayOfWeek.Sunday);
                    return d.ToOADate();
                default: return d.AddDays(step).ToOADate();
            }
        }
    }
}
