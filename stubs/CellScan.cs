// Stand-in for the workbook engine, which can't be had: what a scan of cells reads (values, displayed text, number
// format kind, date system, cell fill and font colours, conditional-format icons), the icon sets' icons, and where a
// shape's top-left corner lies, read from the ClosedXML sheet and the in-memory conditional formats.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ClosedXML.Excel;
using SpreadsheetGear;
using SpreadsheetGear.Advanced.Cells;
using ValueType = SpreadsheetGear.Advanced.Cells.ValueType;

namespace SpreadsheetGear
{
    public enum ValueError { Null, Div0, Value, Ref, Name, Num, NA }
    public enum NumberFormatType { General, Number, Percent, Date, Time, DateTime, Text }

    public static class Colors
    {
        public static readonly Color Empty = default(Color);
    }

    public partial interface IRange
    {
        NumberFormatType NumberFormatType { get; }
    }

    public partial interface IWorkbook
    {
        bool Date1904 { get; }
        DateTime NumberToDateTime(double serial);
    }

    public partial interface IIconSets
    {
        IconCriteria Find(Icon icon);
    }
}

namespace SpreadsheetGear.Shapes
{
    public partial interface IShape
    {
        IRange TopLeftCell { get; }
        bool IsDisposed { get; }
    }
}

namespace SpreadsheetGear.Advanced.Cells
{
    // One cell's value as the engine holds it.
    public interface IValue
    {
        ValueType Type { get; }
        double Number { get; }
        bool Logical { get; }
        ValueError Error { get; }
        bool HasFormula { get; }
    }

    // The values of a sheet's cells, by row and column; null for an empty cell.
    public interface IValues
    {
        IValue this[int row, int column] { get; }
    }
}

// A cell's displayed text.
public struct CellText
{
    string text;
    internal CellText(string text) { this.text = text; }
    // Drops the spaces that a number format pads the text with.
    public void Normalize() => text = text.Trim();
    public override string ToString() => text;
}

// The solid fill colour of a cell, as a cell-colour filter holds it.
public sealed class CellFill : IEquatable<CellFill>
{
    public CellFill(Color color) { Color = color; }
    public Color Color { get; }
    public bool Equals(CellFill other) => other != null && other.Color.ToArgb() == Color.ToArgb();
    public override bool Equals(object obj) => Equals(obj as CellFill);
    public override int GetHashCode() => Color.ToArgb();
}

// One icon of an icon set, as an icon filter holds it.
public sealed class IconCriteria
{
    public IconCriteria(IconSet iconSet, int index, Icon icon) { IconSet = iconSet; Index = index; Icon = icon; }
    public IconSet IconSet { get; }
    public int Index { get; }
    public Icon Icon { get; }
}

public sealed partial class ShapeImpl
{
    public IRange TopLeftCell
    {
        get
        {
            var sheet = (RangeAdapter)Sheet;
            int row = sheet.IndexAtPoints(Top, true), column = sheet.IndexAtPoints(Left, false);
            return sheet.Cells[row, column];
        }
    }

    public bool IsDisposed => Parent != null ? Parent.IsDisposed : !Owner.List.Contains(this);
}

public partial class StreamingWorkbook
{
    public bool Date1904 => Xl.Use1904DateSystem;
    public DateTime NumberToDateTime(double serial) => DateTime.FromOADate(Date1904 ? serial + 1462 : serial);
}

public partial class RangeAdapter : IValues
{
    CellScan scan;

    public sealed partial class AreaCursor
    {
        public NumberFormatType NumberFormatType => sheet.FormatTypeAt(First.GetRow1(), First.GetColumn1());
    }

    public IWorkbook GetWorkbook() => book;

    // What a scan over a block of cells prepares: the AutoFilter's measures, and the numbers each icon set that
    // reaches the block is measured over.
    public sealed class CellScan
    {
        [Flags]
        public enum Options { None = 0, AutoFilter = 1, ConditionalFormats = 2 }

        internal readonly Options Facets;
        internal readonly Dictionary<ConditionModel, List<double>> IconValues = new Dictionary<ConditionModel, List<double>>();
        internal CellScan(Options facets) { Facets = facets; }
    }

    public void BeginScan(int row1, int column1, int row2, int column2, CellScan.Options options)
    {
        scan = new CellScan(options);
        var area = new CellRange(row1, column1, row2, column2);
        foreach (ConditionModel model in Conditions.Where(c => c.Type == FormatConditionType.IconSets && c.Ranges.Any(area.Intersects)))
            scan.IconValues[model] = IconValues(model);
        if (options.HasFlag(CellScan.Options.AutoFilter)) (AutoFilter as AutoFilterNode)?.Prepare();
    }

    public void EndScan()
    {
        if (scan != null && scan.Facets.HasFlag(CellScan.Options.AutoFilter)) (AutoFilter as AutoFilterNode)?.Release();
        scan = null;
    }

    public bool HasAny(CellScan.Options options) =>
        (options.HasFlag(CellScan.Options.AutoFilter) && AutoFilter is AutoFilterNode node && node.HasCriteria) ||
        (options.HasFlag(CellScan.Options.ConditionalFormats) && Conditions.Count > 0);

    IValue IValues.this[int row, int column]
    {
        get
        {
            IXLCell cell = XlCell(row, column);
            return cell.Value.IsBlank ? null : new CellValue(cell.Value, cell.HasFormula);
        }
    }

    sealed class CellValue : IValue
    {
        readonly XLCellValue value;
        internal CellValue(XLCellValue value, bool hasFormula) { this.value = value; HasFormula = hasFormula; }
        public bool HasFormula { get; }
        public ValueType Type => CellValues.KindOf(value);
        public double Number => (double)CellValues.ToObject(value);
        public bool Logical => value.GetBoolean();
        public ValueError Error => (ValueError)Array.IndexOf(Enum.GetValues<XLError>(), value.GetError());
    }

    public void GetCellText(int row, int column, out CellText text) => text = new CellText(XlCell(row, column).GetFormattedString(Culture));

    internal string DisplayedText(int row, int column)
    {
        GetCellText(row, column, out CellText text);
        text.Normalize();
        return text.ToString();
    }

    // A number, date or time in the cell; null for anything else.
    internal double? NumberAt(int row, int column)
    {
        XLCellValue v = XlCell(row, column).Value;
        return v.IsNumber || v.IsDateTime || v.IsTimeSpan ? (double)CellValues.ToObject(v) : (double?)null;
    }

    // The cell's date, when it holds a number shown as a date.
    internal DateTime? DateAt(int row, int column)
    {
        NumberFormatType type = FormatTypeAt(row, column);
        return NumberAt(row, column) is double n && (type == NumberFormatType.Date || type == NumberFormatType.DateTime) && DateValidator.IsValidSerial(n, book.Date1904)
            ? book.NumberToDateTime(n) : (DateTime?)null;
    }

    // What kind of value the cell's number format shows: built-in formats by their id, others by their codes.
    internal NumberFormatType FormatTypeAt(int row, int column)
    {
        IXLNumberFormat format = XlCell(row, column).Style.NumberFormat;
        int id = format.NumberFormatId;
        if (string.IsNullOrEmpty(format.Format))
            return id == 0 ? NumberFormatType.General : id == 9 || id == 10 ? NumberFormatType.Percent : id >= 14 && id <= 17 ? NumberFormatType.Date
                : id == 22 ? NumberFormatType.DateTime : id >= 18 && id <= 21 || id >= 45 && id <= 47 ? NumberFormatType.Time : id == 49 ? NumberFormatType.Text : NumberFormatType.Number;
        string code = Regex.Replace(format.Format.Split(';')[0], "\"[^\"]*\"|\\[(?![hms]+\\])[^\\]]*\\]|\\\\.|_.|\\*.|AM/PM|A/P", "", RegexOptions.IgnoreCase);
        if (code.Equals("General", StringComparison.OrdinalIgnoreCase)) return NumberFormatType.General;
        if (code.Contains('@')) return NumberFormatType.Text;
        bool time = code.IndexOfAny("hHsS".ToCharArray()) >= 0;
        bool date = code.IndexOfAny("yYdD".ToCharArray()) >= 0 || !time && code.IndexOfAny("mM".ToCharArray()) >= 0;
        return date && time ? NumberFormatType.DateTime : date ? NumberFormatType.Date : time ? NumberFormatType.Time
            : code.Contains('%') ? NumberFormatType.Percent : NumberFormatType.Number;
    }

    // The cell's fill colour; null when it has no fill.
    internal CellFill GetCellFill(int row, int column)
    {
        IXLFill fill = XlCell(row, column).Style.Fill;
        return fill.PatternType == XLFillPatternValues.None ? null : new CellFill(ToColor(fill.BackgroundColor));
    }

    // Whether the cell's font has the automatic (default) colour; the colour when it has another.
    internal bool IsAutomaticFont(int row, int column, out Color color)
    {
        XLColor font = XlCell(row, column).Style.Font.FontColor;
        bool automatic = font.ColorType == XLColorType.Indexed && font.Indexed == 64 || font.ColorType == XLColorType.Theme && font.ThemeColor == XLThemeColor.Text1
            || font.Equals(book.Xl.Style.Font.FontColor);
        color = automatic ? Colors.Empty : ToColor(font);
        return automatic;
    }

    Color ToColor(XLColor color) => Color.FromArgb(Argb(color));

    // The icon that the first icon-set conditional format over the cell shows for its number.
    internal Icon GetCellIcon(int row, int column)
    {
        ConditionModel model = Conditions.FirstOrDefault(c => c.Type == FormatConditionType.IconSets && c.Ranges.Any(r => r.Contains(row, column)));
        if (model == null || !(NumberAt(row, column) is double value)) return Icon.NoIcon;
        List<double> values = scan != null && scan.IconValues.TryGetValue(model, out List<double> measured) ? measured : IconValues(model);
        int chosen = 0;
        for (int i = 1; i < model.Icons.Count; i++)
        {
            ConditionValue criterion = model.Icons[i];
            double limit = Threshold(criterion, values);
            if (criterion.Operator == FormatConditionOperator.Greater ? value > limit : value >= limit) chosen = i;
        }
        return model.Icons[model.ReverseOrder ? model.Icons.Count - 1 - chosen : chosen].Icon;
    }

    // The numbers of the cells a conditional format applies to, in ascending order.
    List<double> IconValues(ConditionModel model)
    {
        var values = new List<double>();
        foreach (CellRange r in model.Ranges)
            foreach (IXLCell cell in XlRange(r).CellsUsed())
                if (NumberAt(cell.Address.RowNumber - 1, cell.Address.ColumnNumber - 1) is double n) values.Add(n);
        values.Sort();
        return values;
    }

    static double Threshold(ConditionValue criterion, List<double> values)
    {
        double min = values.FirstOrDefault(), max = values.LastOrDefault();
        double.TryParse(Convert.ToString(criterion.Value, System.Globalization.CultureInfo.InvariantCulture), System.Globalization.NumberStyles.Float,
            System.Globalization.CultureInfo.InvariantCulture, out double v);
        switch (criterion.Type)
        {
            case ConditionValueTypes.Percent: return min + (max - min) * v / 100;
            case ConditionValueTypes.Percentile:
                if (values.Count == 0) return 0;
                double at = (values.Count - 1) * v / 100;
                int low = (int)Math.Floor(at);
                return values[low] + (values[Math.Min(low + 1, values.Count - 1)] - values[low]) * (at - low);
            case ConditionValueTypes.LowestValue: return min;
            case ConditionValueTypes.HighestValue: return max;
            default: return v;
        }
    }

    // The row (or column) under a distance in points from the sheet's top (or left) edge.
    internal int IndexAtPoints(double offset, bool rows)
    {
        int index = 0, last = rows ? CellRange.MaxRow : CellRange.MaxColumn;
        for (double end = SizeInPoints(0, rows); end <= offset && index < last; end += SizeInPoints(++index, rows)) { }
        return index;
    }

    // The distance in points from the sheet's top (or left) edge to a row (or column).
    internal double PointsAt(int index, bool rows) => Enumerable.Range(0, index).Sum(i => SizeInPoints(i, rows));

    double SizeInPoints(int index, bool rows) =>
        rows ? (IsRowShown(index) ? GetRowHeight(index) : 0) : (IsColumnShown(index) ? (GetColumnWidth(index) * 7 + 5) * 0.75 : 0);

    internal sealed partial class IconSetsImpl
    {
        // The icon sets whose three icons are, in turn, the arrows, the flags and the circles.
        static readonly IconSet[] Families = { IconSet.ThreeArrows, IconSet.ThreeFlags, IconSet.ThreeTrafficLights };

        public IconCriteria Find(Icon icon) =>
            icon == Icon.NoIcon ? null : new IconCriteria(Families[((int)icon - 1) / 3], ((int)icon - 1) % 3, icon);
    }
}

// Whether a number is a date serial of a workbook's date system: from its first day to the last day of 9999.
public static class DateValidator
{
    public static bool IsValidSerial(double serial, bool date1904) => serial >= 0 && serial < (date1904 ? 2957004 : 2958466);
}
