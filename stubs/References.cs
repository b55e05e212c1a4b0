// Stand-in for the workbook engine, which can't be had: A1 and R1C1 reference text, read and written.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using SpreadsheetGear;

internal static class References
{
    static readonly Regex Part = new Regex(@"^(\$?)([A-Za-z]{1,3})?(\$?)(\d{1,7})?$", RegexOptions.CultureInvariant);

    public static string ColumnName(int col)
    {
        var sb = new StringBuilder();
        for (int c = col + 1; c > 0; c = (c - 1) / 26) sb.Insert(0, (char)('A' + (c - 1) % 26));
        return sb.ToString();
    }

    // Splits "Sheet1!A1:B2" into the sheet name (or null) and the address.
    public static string SplitSheet(string reference, out string address)
    {
        int bang = reference.LastIndexOf('!');
        if (bang < 0) { address = reference; return null; }
        address = reference.Substring(bang + 1);
        string sheet = reference.Substring(0, bang);
        if (sheet.Length >= 2 && sheet[0] == '\'' && sheet[sheet.Length - 1] == '\'')
            sheet = sheet.Substring(1, sheet.Length - 2).Replace("''", "'");
        int close = sheet.IndexOf(']');
        return close >= 0 ? sheet.Substring(close + 1) : sheet;
    }

    // Parses one area ("A1", "$A$1:$B$2", "A:C", "3:5"); null if it is not a valid A1 area (a bare "A" or "3" is not).
    public static CellRange ParseArea(string text)
    {
        string[] ends = text.Trim().Split(':');
        if (ends.Length > 2) return null;
        if (!ParseEnd(ends[0], out int r1, out int c1)) return null;
        int r2 = r1, c2 = c1;
        if (ends.Length == 2 && !ParseEnd(ends[1], out r2, out c2)) return null;
        if ((r1 < 0) != (r2 < 0) || (c1 < 0) != (c2 < 0) || (ends.Length == 1 && (r1 < 0 || c1 < 0))) return null;
        if (r1 < 0) { r1 = 0; r2 = CellRange.MaxRow; }
        if (c1 < 0) { c1 = 0; c2 = CellRange.MaxColumn; }
        return new CellRange(r1, c1, r2, c2);
    }

    static bool ParseEnd(string text, out int row, out int col)
    {
        row = col = -1;
        Match m = Part.Match(text);
        if (!m.Success || (!m.Groups[2].Success && !m.Groups[4].Success)) return false;
        if (m.Groups[2].Success)
        {
            int c = 0;
            foreach (char ch in m.Groups[2].Value.ToUpperInvariant()) c = c * 26 + (ch - 'A' + 1);
            col = c - 1;
            if (col > CellRange.MaxColumn) return false;
        }
        if (m.Groups[4].Success)
        {
            row = int.Parse(m.Groups[4].Value, CultureInfo.InvariantCulture) - 1;
            if (row < 0 || row > CellRange.MaxRow) return false;
        }
        return true;
    }

    // Parses "A1,C3:D4" (areas separated by ',' or the list separator); null if any area is invalid.
    public static List<CellRange> ParseAreas(string text, char listSeparator)
    {
        var areas = new List<CellRange>();
        foreach (string part in text.Split(',', listSeparator))
        {
            CellRange area = ParseArea(part);
            if (area == null) return null;
            areas.Add(area);
        }
        return areas.Count > 0 ? areas : null;
    }

    public static string QuoteSheet(string name) =>
        Regex.IsMatch(name, @"^[A-Za-z_][A-Za-z0-9_.]*$") && ParseArea(name) == null ? name : "'" + name.Replace("'", "''") + "'";

    public static string Format(CellRange a, bool rowAbs, bool colAbs, ReferenceStyle style, CellRange relativeTo)
    {
        if (style == ReferenceStyle.R1C1)
        {
            int baseRow = relativeTo?.GetRow1() ?? 0, baseCol = relativeTo?.GetColumn1() ?? 0;
            string R(int r) => rowAbs ? "R" + (r + 1) : (r == baseRow ? "R" : "R[" + (r - baseRow) + "]");
            string C(int c) => colAbs ? "C" + (c + 1) : (c == baseCol ? "C" : "C[" + (c - baseCol) + "]");
            if (a.IsEntireRows) return a.RowCount == 1 ? R(a.GetRow1()) : R(a.GetRow1()) + ":" + R(a.GetRow2());
            if (a.IsEntireColumns) return a.ColumnCount == 1 ? C(a.GetColumn1()) : C(a.GetColumn1()) + ":" + C(a.GetColumn2());
            string first = R(a.GetRow1()) + C(a.GetColumn1());
            return a.RowCount == 1 && a.ColumnCount == 1 ? first : first + ":" + R(a.GetRow2()) + C(a.GetColumn2());
        }
        string rp = rowAbs ? "$" : "", cp = colAbs ? "$" : "";
        if (a.IsEntireRows && !a.IsEntireColumns) return rp + (a.GetRow1() + 1) + ":" + rp + (a.GetRow2() + 1);
        if (a.IsEntireColumns && !a.IsEntireRows) return cp + ColumnName(a.GetColumn1()) + ":" + cp + ColumnName(a.GetColumn2());
        string one = cp + ColumnName(a.GetColumn1()) + rp + (a.GetRow1() + 1);
        return a.RowCount == 1 && a.ColumnCount == 1 ? one : one + ":" + cp + ColumnName(a.GetColumn2()) + rp + (a.GetRow2() + 1);
    }
}
