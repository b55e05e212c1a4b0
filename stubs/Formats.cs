// Stand-in for the workbook engine, which can't be had: cell formats (alignment, borders, fonts, patterns,
// protection flags), row heights, column widths and hiding, over ClosedXML styles; fonts that are not a
// cell's (charts, shapes, conditional formats, edited text) are plain in-memory objects.
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;
using SpreadsheetGear;

namespace SpreadsheetGear
{
    public enum HAlign { General, Left, Center, Right, Fill, Justify, CenterAcrossSelection, Distributed }
    public enum VAlign { Top, Center, Bottom, Justify, Distributed }
    public enum UnderlineStyle { None, Single, Double, SingleAccounting, DoubleAccounting }
    public enum LineStyle { None, Continuous, Dash, DashDot, DashDotDot, Dot, Double, SlantDashDot }
    public enum BorderWeight { Hairline, Thin, Medium, Thick }
    public enum BordersIndex { DiagonalDown, DiagonalUp, EdgeLeft, EdgeTop, EdgeBottom, EdgeRight, InsideVertical, InsideHorizontal }
    /// <summary>
    /// This stub has only seven fill patterns. The engine's Pattern enumeration also names Excel's
    /// striped, grid and checker fills.
    /// </summary>
    public enum Pattern { None, Solid, Gray50, Gray75, Gray25, Gray125, Gray0625 }
    public enum TextOrientation { Horizontal, Upward, Downward, Vertical }

    public partial interface IRange
    {
        HAlign HorizontalAlignment { get; set; }
        bool HorizontalAlignmentDefined { get; }
        VAlign VerticalAlignment { get; set; }
        bool VerticalAlignmentDefined { get; }
        int Orientation { get; set; }
        bool OrientationDefined { get; }
        bool WrapText { get; set; }
        bool WrapTextDefined { get; }
        bool MergeCellsDefined { get; }
        bool NumberFormatDefined { get; }
        bool FormulaHidden { get; set; }
        IBorders Borders { get; }
        IAreas Areas { get; }
        double ColumnWidth { get; set; }
        double RowHeight { get; set; }
        IRange Rows { get; }
        IRange Columns { get; }
        IRange EntireRow { get; }
        IRange EntireColumn { get; }
        bool Hidden { get; set; }
        void AutoFit();
    }

    public partial interface IFont
    {
        bool Strikethrough { get; set; }
        bool Superscript { get; set; }
        bool Subscript { get; set; }
        UnderlineStyle Underline { get; set; }
        /// <summary>
        /// In this stub a font colour is an ARGB int. The engine's font colour is a colour
        /// structure, not an int.
        /// </summary>
        int Color { get; set; }
    }

    public partial interface IInterior
    {
        Pattern Pattern { get; set; }
    }

    public interface IAreas
    {
        int Count { get; }
        IRange this[int index] { get; }
    }

    public interface IBorders
    {
        IBorder this[BordersIndex index] { get; }
    }

    public interface IBorder
    {
        LineStyle LineStyle { get; set; }
        BorderWeight Weight { get; set; }
        /// <summary>
        /// In this stub a border colour is an ARGB int. The engine's border colour is a colour
        /// structure, not an int.
        /// </summary>
        int Color { get; set; }
    }
}

// Every engine font: a colour chosen in a dialog is set through it.
public abstract class FontImplBase
{
    public void SetColor(ColorValue color) => ((IFont)this).Color = color.ToArgb();
}

// Every engine border.
public abstract class BorderImpl
{
    public void SetColor(ColorValue color) => ((IBorder)this).Color = color.ToArgb();
}

// A font kept in memory.
public sealed class PlainFont : FontImplBase, IFont
{
    // Told of each change, when the font's owner asks to be.
    internal Action Changed;
    public string Name { get; set { field = value; Changed?.Invoke(); } } = "Calibri";
    public double Size { get; set { field = value; Changed?.Invoke(); } } = 11;
    public bool Bold { get; set { field = value; Changed?.Invoke(); } }
    public bool Italic { get; set { field = value; Changed?.Invoke(); } }
    public bool Strikethrough { get; set { field = value; Changed?.Invoke(); } }
    public bool Superscript { get; set { field = value; Changed?.Invoke(); } }
    public bool Subscript { get; set { field = value; Changed?.Invoke(); } }
    public UnderlineStyle Underline { get; set { field = value; Changed?.Invoke(); } }
    public int Color { get; set { field = value; Changed?.Invoke(); } }
    public PlainFont Clone() => (PlainFont)MemberwiseClone();
}

// A font over ClosedXML fonts (a cell's, or runs of its rich text): read from the first, written to all.
public sealed class XlFont : FontImplBase, IFont
{
    readonly Func<IEnumerable<IXLFontBase>> fonts;
    readonly RangeAdapter.AreaCursor range;

    internal XlFont(Func<IEnumerable<IXLFontBase>> fonts, RangeAdapter.AreaCursor range) { this.fonts = fonts; this.range = range; }

    IXLFontBase Top => fonts().First();
    void Set(Action<IXLFontBase> set) { foreach (IXLFontBase f in fonts()) set(f); range.Touch(); }

    public bool Bold { get => Top.Bold; set => Set(f => f.Bold = value); }
    public bool Italic { get => Top.Italic; set => Set(f => f.Italic = value); }
    public double Size { get => Top.FontSize; set => Set(f => f.FontSize = value); }
    public string Name { get => Top.FontName; set => Set(f => f.FontName = value); }
    public bool Strikethrough { get => Top.Strikethrough; set => Set(f => f.Strikethrough = value); }
    public bool Superscript { get => Top.VerticalAlignment == XLFontVerticalTextAlignmentValues.Superscript; set => Set(f => f.VerticalAlignment = value ? XLFontVerticalTextAlignmentValues.Superscript : XLFontVerticalTextAlignmentValues.Baseline); }
    public bool Subscript { get => Top.VerticalAlignment == XLFontVerticalTextAlignmentValues.Subscript; set => Set(f => f.VerticalAlignment = value ? XLFontVerticalTextAlignmentValues.Subscript : XLFontVerticalTextAlignmentValues.Baseline); }
    public int Color { get => range.GetAdapter().Argb(Top.FontColor); set => Set(f => f.FontColor = XLColor.FromArgb(value)); }

    public UnderlineStyle Underline
    {
        get => (UnderlineStyle)Array.IndexOf(Underlines, Top.Underline);
        set => Set(f => f.Underline = Underlines[(int)value]);
    }

    static readonly XLFontUnderlineValues[] Underlines = { XLFontUnderlineValues.None, XLFontUnderlineValues.Single, XLFontUnderlineValues.Double, XLFontUnderlineValues.SingleAccounting, XLFontUnderlineValues.DoubleAccounting };
}

public partial class RangeAdapter
{
    public sealed partial class AreaCursor
    {
        enum Axis { Cells, Rows, Columns }
        Axis axis;

        // True when every cell of the range has the value the top-left cell has (cells without a style take the sheet's).
        bool Uniform<T>(Func<IXLStyle, T> get)
        {
            T first = get(TopLeft.Style);
            long used = 0, total = 0;
            foreach (IXLRange r in XlAreas)
            {
                total += (long)r.RowCount() * r.ColumnCount();
                foreach (IXLCell c in r.CellsUsed(XLCellsUsedOptions.All))
                {
                    used++;
                    if (!EqualityComparer<T>.Default.Equals(get(c.Style), first)) return false;
                }
            }
            return used == total || EqualityComparer<T>.Default.Equals(get(sheet.Xl.Style), first);
        }

        void Style(Action<IXLStyle> set) { foreach (IXLRange r in XlAreas) set(r.Style); Touch(); }

        static readonly XLAlignmentHorizontalValues[] HAligns = { XLAlignmentHorizontalValues.General, XLAlignmentHorizontalValues.Left, XLAlignmentHorizontalValues.Center, XLAlignmentHorizontalValues.Right, XLAlignmentHorizontalValues.Fill, XLAlignmentHorizontalValues.Justify, XLAlignmentHorizontalValues.CenterContinuous, XLAlignmentHorizontalValues.Distributed };
        static readonly XLAlignmentVerticalValues[] VAligns = { XLAlignmentVerticalValues.Top, XLAlignmentVerticalValues.Center, XLAlignmentVerticalValues.Bottom, XLAlignmentVerticalValues.Justify, XLAlignmentVerticalValues.Distributed };

        public HAlign HorizontalAlignment
        {
            get => (HAlign)Array.IndexOf(HAligns, TopLeft.Style.Alignment.Horizontal);
            set => Style(s => s.Alignment.Horizontal = HAligns[(int)value]);
        }
        public bool HorizontalAlignmentDefined => Uniform(s => s.Alignment.Horizontal);

        public VAlign VerticalAlignment
        {
            get => (VAlign)Array.IndexOf(VAligns, TopLeft.Style.Alignment.Vertical);
            set => Style(s => s.Alignment.Vertical = VAligns[(int)value]);
        }
        public bool VerticalAlignmentDefined => Uniform(s => s.Alignment.Vertical);

        public int Orientation { get => TopLeft.Style.Alignment.TextRotation; set => Style(s => s.Alignment.TextRotation = value); }
        public bool OrientationDefined => Uniform(s => s.Alignment.TextRotation);
        public bool WrapText { get => TopLeft.Style.Alignment.WrapText; set => Style(s => s.Alignment.WrapText = value); }
        public bool WrapTextDefined => Uniform(s => s.Alignment.WrapText);
        public bool NumberFormatDefined => Uniform(s => s.NumberFormat.Format + "#" + s.NumberFormat.NumberFormatId);
        public bool FormulaHidden { get => TopLeft.Style.Protection.Hidden; set => Style(s => s.Protection.Hidden = value); }

        // Every cell merged, or none.
        public bool MergeCellsDefined
        {
            get
            {
                List<CellRange> merged = sheet.Xl.MergedRanges.Select(ToArea).ToList();
                long total = Areas.Sum(a => (long)a.RowCount * a.ColumnCount);
                long covered = Areas.Sum(a => merged.Where(m => m.Intersects(a)).Sum(m =>
                    (long)(Math.Min(m.GetRow2(), a.GetRow2()) - Math.Max(m.GetRow1(), a.GetRow1()) + 1) * (Math.Min(m.GetColumn2(), a.GetColumn2()) - Math.Max(m.GetColumn1(), a.GetColumn1()) + 1)));
                return covered == 0 || covered == total;
            }
        }

        public IBorders Borders => new BordersImpl(this);
        IAreas IRange.Areas => new AreasImpl(this);

        public double ColumnWidth
        {
            get => sheet.Xl.Column(Column + 1).Width;
            set { foreach (CellRange a in Areas) sheet.Xl.Columns(a.GetColumn1() + 1, a.GetColumn2() + 1).Width = value; Touch(); }
        }

        public double RowHeight
        {
            get => sheet.Xl.Row(Row + 1).Height;
            set { foreach (CellRange a in Areas) sheet.Xl.Rows(a.GetRow1() + 1, a.GetRow2() + 1).Height = value; Touch(); }
        }

        public IRange Rows => new AreaCursor(sheet, Areas) { axis = Axis.Rows };
        public IRange Columns => new AreaCursor(sheet, Areas) { axis = Axis.Columns };
        public IRange EntireRow => new AreaCursor(sheet, Areas.Select(a => new CellRange(a.GetRow1(), 0, a.GetRow2(), CellRange.MaxColumn)).ToList());
        public IRange EntireColumn => new AreaCursor(sheet, Areas.Select(a => new CellRange(0, a.GetColumn1(), CellRange.MaxRow, a.GetColumn2())).ToList());

        bool ByColumns => axis == Axis.Columns || (axis == Axis.Cells && IsEntireColumns && !IsEntireRows);

        // Entire columns (or Columns) hide columns; anything else hides its rows.
        public bool Hidden
        {
            get => ByColumns ? sheet.Xl.Column(Column + 1).IsHidden : sheet.Xl.Row(Row + 1).IsHidden;
            set
            {
                foreach (CellRange a in Areas)
                    if (ByColumns) { if (value) sheet.Xl.Columns(a.GetColumn1() + 1, a.GetColumn2() + 1).Hide(); else sheet.Xl.Columns(a.GetColumn1() + 1, a.GetColumn2() + 1).Unhide(); }
                    else if (value) sheet.Xl.Rows(a.GetRow1() + 1, a.GetRow2() + 1).Hide();
                    else sheet.Xl.Rows(a.GetRow1() + 1, a.GetRow2() + 1).Unhide();
                Touch();
            }
        }

        // Fits the heights of the rows (or the widths of the columns) to what the cells show.
        public void AutoFit()
        {
            foreach (CellRange a in Areas)
                if (ByColumns) sheet.Xl.Columns(a.GetColumn1() + 1, a.GetColumn2() + 1).AdjustToContents();
                else sheet.Xl.Rows(a.GetRow1() + 1, Math.Min(a.GetRow2(), sheet.GetUsedCellRange().GetRow2()) + 1).AdjustToContents();
            Touch();
        }

        sealed partial class InteriorImpl
        {
            static readonly XLFillPatternValues[] Patterns = { XLFillPatternValues.None, XLFillPatternValues.Solid, XLFillPatternValues.MediumGray, XLFillPatternValues.DarkGray, XLFillPatternValues.LightGray, XLFillPatternValues.Gray125, XLFillPatternValues.Gray0625 };

            public Pattern Pattern
            {
                // Here a ClosedXML fill that is not in Patterns, such as a stripe or a grid, reads
                // as None. The engine reports the pattern the cell actually has.
                get => (Pattern)Math.Max(0, Array.IndexOf(Patterns, range.TopLeft.Style.Fill.PatternType));
                set { foreach (IXLRange r in range.XlAreas) r.Style.Fill.PatternType = Patterns[(int)value]; range.Touch(); }
            }
        }

        sealed class AreasImpl : IAreas
        {
            readonly AreaCursor range;
            internal AreasImpl(AreaCursor range) { this.range = range; }
            public int Count => range.AreaCount;
            public IRange this[int index] => range.GetArea(index);
        }

        // The borders of a range: an edge is the outer side of the block, inside lines the sides between its cells.
        sealed class BordersImpl : IBorders
        {
            readonly AreaCursor range;
            internal BordersImpl(AreaCursor range) { this.range = range; }
            public IBorder this[BordersIndex index] => new CellBorder(range, index);
        }

        sealed class CellBorder : BorderImpl, IBorder
        {
            static readonly XLBorderStyleValues[] Styles = { XLBorderStyleValues.None, XLBorderStyleValues.Thin, XLBorderStyleValues.Dashed, XLBorderStyleValues.DashDot, XLBorderStyleValues.DashDotDot, XLBorderStyleValues.Dotted, XLBorderStyleValues.Double, XLBorderStyleValues.SlantDashDot };
            // The same lines at medium weight and above: a dash pattern has a medium form, other lines one form.
            static readonly XLBorderStyleValues[] MediumStyles = { XLBorderStyleValues.None, XLBorderStyleValues.Medium, XLBorderStyleValues.MediumDashed, XLBorderStyleValues.MediumDashDot, XLBorderStyleValues.MediumDashDotDot, XLBorderStyleValues.Dotted, XLBorderStyleValues.Double, XLBorderStyleValues.SlantDashDot };
            readonly AreaCursor range;
            readonly BordersIndex index;
            internal CellBorder(AreaCursor range, BordersIndex index) { this.range = range; this.index = index; }

            // The cells whose side makes up this border, and which side.
            IEnumerable<(IXLBorder Border, BordersIndex Side)> Sides()
            {
                foreach (IXLRange r in range.XlAreas)
                {
                    int lastRow = r.RangeAddress.LastAddress.RowNumber, lastColumn = r.RangeAddress.LastAddress.ColumnNumber;
                    switch (index)
                    {
                        case BordersIndex.EdgeTop: foreach (IXLCell c in r.FirstRow().Cells()) yield return (c.Style.Border, index); break;
                        case BordersIndex.EdgeBottom: foreach (IXLCell c in r.LastRow().Cells()) yield return (c.Style.Border, index); break;
                        case BordersIndex.EdgeLeft: foreach (IXLCell c in r.FirstColumn().Cells()) yield return (c.Style.Border, index); break;
                        case BordersIndex.EdgeRight: foreach (IXLCell c in r.LastColumn().Cells()) yield return (c.Style.Border, index); break;
                        case BordersIndex.InsideHorizontal: foreach (IXLCell c in r.Cells(false).Where(c => c.Address.RowNumber < lastRow)) yield return (c.Style.Border, BordersIndex.EdgeBottom); break;
                        case BordersIndex.InsideVertical: foreach (IXLCell c in r.Cells(false).Where(c => c.Address.ColumnNumber < lastColumn)) yield return (c.Style.Border, BordersIndex.EdgeRight); break;
                        default: foreach (IXLCell c in r.Cells(false)) yield return (c.Style.Border, index); break;
                    }
                }
            }

            // A range without such a line (inside lines of one cell) reads as no line.
            (IXLBorder Border, BordersIndex Side)? First => Sides().Select(s => ((IXLBorder, BordersIndex)?)s).FirstOrDefault();

            XLBorderStyleValues FirstStyle { get { var f = First; return f == null ? XLBorderStyleValues.None : GetStyle(f.Value.Border, f.Value.Side); } }

            void Set(Action<IXLBorder, BordersIndex> set) { foreach (var s in Sides().ToList()) set(s.Border, s.Side); range.Touch(); }

            static XLBorderStyleValues GetStyle(IXLBorder b, BordersIndex side) =>
                side == BordersIndex.EdgeTop ? b.TopBorder : side == BordersIndex.EdgeBottom ? b.BottomBorder : side == BordersIndex.EdgeLeft ? b.LeftBorder : side == BordersIndex.EdgeRight ? b.RightBorder : b.DiagonalBorder;

            static void SetStyle(IXLBorder b, BordersIndex side, XLBorderStyleValues value)
            {
                switch (side)
                {
                    case BordersIndex.EdgeTop: b.TopBorder = value; break;
                    case BordersIndex.EdgeBottom: b.BottomBorder = value; break;
                    case BordersIndex.EdgeLeft: b.LeftBorder = value; break;
                    case BordersIndex.EdgeRight: b.RightBorder = value; break;
                    default:
                        b.DiagonalBorder = value;
                        if (side == BordersIndex.DiagonalDown) b.DiagonalDown = value != XLBorderStyleValues.None; else b.DiagonalUp = value != XLBorderStyleValues.None;
                        break;
                }
            }

            static void SetColor(IXLBorder b, BordersIndex side, XLColor value)
            {
                switch (side)
                {
                    case BordersIndex.EdgeTop: b.TopBorderColor = value; break;
                    case BordersIndex.EdgeBottom: b.BottomBorderColor = value; break;
                    case BordersIndex.EdgeLeft: b.LeftBorderColor = value; break;
                    case BordersIndex.EdgeRight: b.RightBorderColor = value; break;
                    default: b.DiagonalBorderColor = value; break;
                }
            }

            // Hairline, medium and thick lines are continuous lines of another weight; medium dashes are dashes.
            public LineStyle LineStyle
            {
                get => LineStyleOf(FirstStyle);
                set => Set((b, side) => SetStyle(b, side, Styles[(int)value]));
            }

            static LineStyle LineStyleOf(XLBorderStyleValues style) =>
                style == XLBorderStyleValues.Hair || style == XLBorderStyleValues.Thick ? LineStyle.Continuous : (LineStyle)Math.Max(0, Math.Max(Array.IndexOf(Styles, style), Array.IndexOf(MediumStyles, style)));

            public BorderWeight Weight
            {
                get
                {
                    XLBorderStyleValues style = FirstStyle;
                    return style == XLBorderStyleValues.Hair ? BorderWeight.Hairline : style == XLBorderStyleValues.Thick ? BorderWeight.Thick : Array.IndexOf(Styles, style) < 0 ? BorderWeight.Medium : BorderWeight.Thin;
                }
                set => Set((b, side) =>
                {
                    LineStyle line = LineStyleOf(GetStyle(b, side));
                    if (line == LineStyle.None) return;
                    if (line != LineStyle.Continuous) SetStyle(b, side, (value >= BorderWeight.Medium ? MediumStyles : Styles)[(int)line]);
                    else SetStyle(b, side, value == BorderWeight.Hairline ? XLBorderStyleValues.Hair : value == BorderWeight.Medium ? XLBorderStyleValues.Medium : value == BorderWeight.Thick ? XLBorderStyleValues.Thick : XLBorderStyleValues.Thin);
                });
            }

            public int Color
            {
                get
                {
                    if (First == null) return 0;
                    var f = First.Value;
                    XLColor c = f.Side == BordersIndex.EdgeTop ? f.Border.TopBorderColor : f.Side == BordersIndex.EdgeBottom ? f.Border.BottomBorderColor : f.Side == BordersIndex.EdgeLeft ? f.Border.LeftBorderColor : f.Side == BordersIndex.EdgeRight ? f.Border.RightBorderColor : f.Border.DiagonalBorderColor;
                    return range.sheet.Argb(c);
                }
                set => Set((b, side) => SetColor(b, side, XLColor.FromArgb(value)));
            }
        }
    }

    // Sheet protection lifted for the engine's own changes, then put back as it was.
    public sealed partial class ProtectionImpl
    {
        static readonly IXLSheetProtection Unprotected = new XLWorkbook().AddWorksheet().Protection;
        IXLSheetProtection saved;
        int permits;

        public void PermitUnprotect()
        {
            if (permits++ > 0) return;
            saved = (IXLSheetProtection)sheet.Xl.Protection.Clone();
            sheet.Xl.Protection.CopyFrom(Unprotected);
        }

        public void PermitReprotect()
        {
            if (--permits > 0) return;
            sheet.Xl.Protection.CopyFrom(saved);
            saved = null;
        }
    }
}
