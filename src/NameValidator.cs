using System.IO;
using SpreadsheetGear;

/// <summary>
/// Helpers for references, defined names and file names typed by the user.
/// </summary>
internal static class NameValidator
{
    /// <summary>
    /// The range a reference or defined name stands for on the sheet, or null.
    /// </summary>
    internal static IRange ResolveRange(ISheet sheet, string reference)
    {
        IWorksheet worksheet = sheet as IWorksheet;
        return worksheet == null || string.IsNullOrWhiteSpace(reference) ? null : worksheet.EvaluateRange(reference.Trim());
    }

    /// <summary>
    /// True for a name that belongs to one sheet ("Sheet1!Total") rather than to the workbook.
    /// </summary>
    internal static bool IsRangeName(IName name)
    {
        return name.Name.IndexOf('!') >= 0;
    }

    internal static bool RefersToSheet(IName name, ISheet sheet)
    {
        string sheetName = name.Name.Substring(0, name.Name.LastIndexOf('!')).Trim('\'');
        return string.Equals(sheetName, sheet.Name, System.StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// The name as it is typed on its own sheet, without the sheet.
    /// </summary>
    internal static string GetReference(IName name)
    {
        return name.Name.Substring(name.Name.LastIndexOf('!') + 1);
    }

    /// <summary>
    /// The hyperlink on the cell, or null.
    /// </summary>
    internal static IHyperlink FindPrimary(IRange cell)
    {
        IHyperlinks links = cell.Hyperlinks;
        return links.Count > 0 ? links[0] : null;
    }

    /// <summary>
    /// The cell's HYPERLINK formula, or null.
    /// </summary>
    internal static string FindSecondary(IRange cell)
    {
        string formula = cell.Formula;
        return formula != null && formula.StartsWith("=HYPERLINK(", System.StringComparison.OrdinalIgnoreCase) ? formula : null;
    }

    /// <summary>
    /// True for the path of an existing file.
    /// </summary>
    internal static bool IsValidFileName(string path)
    {
        return !string.IsNullOrWhiteSpace(path) && path.IndexOfAny(Path.GetInvalidPathChars()) < 0 && File.Exists(path);
    }

    /// <summary>
    /// The block of cells of the range's first area.
    /// </summary>
    internal static CellRange GetCellBlock(IRange range)
    {
        return new CellRange(range.Row, range.Column, range.Row + range.RowCount - 1, range.Column + range.ColumnCount - 1);
    }

    /// <summary>
    /// The cells of the block on the sheet.
    /// </summary>
    internal static IRange RangeFor(IWorksheet sheet, CellRange block)
    {
        return sheet.Cells[block.GetRow1(), block.GetColumn1(), block.GetRow2(), block.GetColumn2()];
    }

    /// <summary>
    /// Names the range's cells in the workbook set, so settings kept for a range are found again.
    /// </summary>
    internal static string GetRangeKey(IRange range)
    {
        return range.Worksheet.Workbook.Name + "!" + range.Worksheet.Name + "!" + range.Address;
    }

    /// <summary>
    /// The address as the headings show it, without dollar signs.
    /// </summary>
    internal static string AddressWithHeadings(IRange range)
    {
        return range.GetAddress(false, false, ReferenceStyle.A1, false, null);
    }

    /// <summary>
    /// The value of the range's first cell as the engine holds it; null for an empty cell.
    /// </summary>
    internal static SpreadsheetGear.Advanced.Cells.IValue GetValue(IRange range)
    {
        return ((SpreadsheetGear.Advanced.Cells.IValues)range.Worksheet)[range.Row, range.Column];
    }
}
