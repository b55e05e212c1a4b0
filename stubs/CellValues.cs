// Stand-in for the workbook engine, which can't be had: cell values read, written and entered as text.
using System;
using System.Globalization;
using ClosedXML.Excel;
using SpreadsheetGear;
using SpreadsheetGear.Advanced.Cells;
using CellValueKind = SpreadsheetGear.Advanced.Cells.ValueType;

internal static class CellValues
{
    public static CellValueKind KindOf(XLCellValue v) =>
        v.IsBlank ? CellValueKind.Empty : v.IsBoolean ? CellValueKind.Logical : v.IsText ? CellValueKind.Text : v.IsError ? CellValueKind.Error : CellValueKind.Number;

    // Numbers (dates and times too) as double, text as string, logicals as bool, errors as their text, blank as null.
    public static object ToObject(XLCellValue v)
    {
        switch (KindOf(v))
        {
            case CellValueKind.Empty: return null;
            case CellValueKind.Logical: return v.GetBoolean();
            case CellValueKind.Text: return v.GetText();
            // Errors come back here as their text, where SpreadsheetGear's IRange.Value gives a
            // ValueError value.
            case CellValueKind.Error: return v.ToString();
            default: return v.IsDateTime ? v.GetDateTime().ToOADate() : v.IsTimeSpan ? v.GetTimeSpan().TotalDays : v.GetNumber();
        }
    }

    public static XLCellValue FromObject(object value)
    {
        switch (value)
        {
            case null: return Blank.Value;
            case string s: return s;
            case bool b: return b;
            case DateTime d: return d;
            case TimeSpan t: return t;
            case IConvertible c when !(value is char): return c.ToDouble(CultureInfo.InvariantCulture);
            default: return value.ToString();
        }
    }

    // The value a cell shows now: the cached one when the set does not recalculate.
    public static XLCellValue Read(IXLCell cell, bool neverRecalc) => neverRecalc && cell.HasFormula ? cell.CachedValue : cell.Value;

    // The cell's formula with '=', or its value as it would be typed.
    public static string FormulaText(IXLCell cell, CultureInfo culture)
    {
        if (cell.HasFormula) return "=" + cell.FormulaA1;
        XLCellValue v = cell.Value;
        switch (KindOf(v))
        {
            case CellValueKind.Empty: return "";
            case CellValueKind.Logical: return v.GetBoolean() ? "TRUE" : "FALSE";
            case CellValueKind.Text: return v.GetText();
            case CellValueKind.Error: return v.ToString();
            default:
                if (v.IsDateTime) return v.GetDateTime().ToString(v.GetDateTime().TimeOfDay == TimeSpan.Zero ? "d" : "g", culture);
                return ((double)ToObject(v)).ToString("R", culture);
        }
    }

    // Enters text as typed and returns what it was read as.
    public static CellValueKind Enter(IXLCell cell, string text, ReferenceStyle style, bool arrayFormula, CultureInfo culture)
    {
        text ??= "";
        if (text.Length > 1 && text[0] == '=')
        {
            string formula = text.Substring(1);
            if (arrayFormula) cell.AsRange().FormulaArrayA1 = formula;
            else if (style == ReferenceStyle.R1C1) cell.FormulaR1C1 = formula;
            else cell.FormulaA1 = formula;
            return CellValueKind.Number;
        }
        if (text.Length == 0) { cell.Clear(XLClearOptions.Contents); return CellValueKind.Empty; }
        if (text[0] == '\'') { cell.Value = text.Substring(1); cell.Style.IncludeQuotePrefix = true; return CellValueKind.Text; }
        string trimmed = text.Trim();
        if (string.Equals(trimmed, "TRUE", StringComparison.OrdinalIgnoreCase) || string.Equals(trimmed, "FALSE", StringComparison.OrdinalIgnoreCase))
        {
            cell.Value = string.Equals(trimmed, "TRUE", StringComparison.OrdinalIgnoreCase);
            return CellValueKind.Logical;
        }
        const NumberStyles number = NumberStyles.Float | NumberStyles.AllowThousands | NumberStyles.AllowCurrencySymbol;
        if (trimmed.EndsWith("%") && double.TryParse(trimmed.TrimEnd('%'), number, culture, out double percent))
        {
            cell.Value = percent / 100;
            if (cell.Style.NumberFormat.NumberFormatId == 0 && string.IsNullOrEmpty(cell.Style.NumberFormat.Format)) cell.Style.NumberFormat.NumberFormatId = 9;
            return CellValueKind.Number;
        }
        if (double.TryParse(trimmed, number, culture, out double d)) { cell.Value = d; return CellValueKind.Number; }
        if (DateTime.TryParse(trimmed, culture, DateTimeStyles.AllowWhiteSpaces, out DateTime date)) { cell.Value = date; return CellValueKind.Number; }
        cell.Value = text;
        return CellValueKind.Text;
    }
}
