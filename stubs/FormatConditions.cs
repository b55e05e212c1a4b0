// Stand-in for the workbook engine, which can't be had: conditional formats of a sheet, as plain in-memory objects
// (ClosedXML's conditional formats cannot be changed once made), kept in priority order and saved for undo.
using System;
using System.Collections.Generic;
using System.Linq;
using SpreadsheetGear;

namespace SpreadsheetGear
{
    public enum FormatConditionType { CellValue, Expression, ColorScale, Databar, Top10, UniqueValues, IconSets, TextString, TimePeriod, AboveAverageCondition, BlanksCondition, NoBlanksCondition, ErrorsCondition, NoErrorsCondition }
    public enum FormatConditionOperator { None, Between, NotBetween, Equal, NotEqual, Greater, Less, GreaterEqual, LessEqual }
    public enum ContainsOperator { Contains, DoesNotContain, BeginsWith, EndsWith }
    public enum TimePeriods { Today, Yesterday, Tomorrow, LastSevenDays, ThisWeek, LastWeek, NextWeek, ThisMonth, LastMonth, NextMonth }
    public enum AboveBelow { AboveAverage, BelowAverage, EqualAboveAverage, EqualBelowAverage, AboveStdDev, BelowStdDev }
    public enum TopBottom { Top, Bottom }
    public enum DupeUnique { Duplicate, Unique }
    public enum IconSet { ThreeArrows, ThreeArrowsGray, ThreeFlags, ThreeTrafficLights, ThreeSymbols, FourArrows, FourRating, FiveArrows, FiveRating }
    public enum Icon { NoIcon, GreenUpArrow, YellowSideArrow, RedDownArrow, GreenFlag, YellowFlag, RedFlag, GreenCircle, YellowCircle, RedCircle }
    public enum ConditionValueTypes { None, Number, LowestValue, HighestValue, Percent, Formula, Percentile, AutomaticMin, AutomaticMax }
    public enum DataBarAxisPosition { Automatic, Midpoint, None }
    public enum DataBarFillType { Solid, Gradient }
    public enum DataBarBorderType { None, Solid }
    public enum DataBarNegativeColorType { Color, SameAsPositive }

    public partial interface IRange
    {
        IFormatConditions FormatConditions { get; }
    }

    public partial interface IWorkbook
    {
        IIconSets IconSets { get; }
    }

    // The conditional formats that apply to cells of a range, highest priority first.
    public interface IFormatConditions
    {
        int Count { get; }
        IFormatCondition this[int index] { get; }
        IFormatCondition Add(FormatConditionType type, FormatConditionOperator conditionOperator, string formula1, string formula2);
    }

    public interface IFormatCondition
    {
        FormatConditionType Type { get; }
        FormatConditionOperator Operator { get; }
        string Formula1 { get; }
        IRange AppliesTo { get; }
        bool StopIfTrue { get; set; }
        IFont Font { get; }
        IInterior Interior { get; }
        IBorders Borders { get; }
        string NumberFormat { get; set; }
        IAboveAverage AboveAverage { get; }
        ITop10 Top10 { get; }
        IUniqueValues UniqueValues { get; }
        IIconSetCondition IconSetCondition { get; }
        IDatabar Databar { get; }
        IColorScale ColorScale { get; }
        void Delete();
        void ModifyAppliesToRange(IRange range);
        void Modify(FormatConditionType type, FormatConditionOperator conditionOperator, string formula1, string formula2);
        void Modify(FormatConditionType type, ContainsOperator containsOperator, string text);
        void Modify(FormatConditionType type, TimePeriods timePeriod);
        void Modify(FormatConditionType type);
    }

    public interface IAboveAverage { AboveBelow AboveBelow { get; set; } int NumStdDev { get; set; } }
    public interface ITop10 { TopBottom TopBottom { get; set; } bool Percent { get; set; } int Rank { get; set; } }
    public interface IUniqueValues { DupeUnique DupeUnique { get; set; } }
    public partial interface IIconSets { IIconSet this[IconSet iconSet] { get; } }
    public interface IIconSet { IconSet ID { get; } }
    public interface IIconSetCondition { IIconSet IconSet { get; set; } bool ReverseOrder { get; set; } bool ShowIconOnly { get; set; } IIconCriteria IconCriteria { get; } }
    public interface IIconCriteria { IIconCriterion this[int index] { get; } }
    public interface IIconCriterion { Icon Icon { get; set; } FormatConditionOperator Operator { get; set; } ConditionValueTypes Type { get; set; } object Value { get; set; } }
    public interface IFormatColor { int Color { get; set; } }
    public interface IConditionValue { void Modify(ConditionValueTypes type, object value); }
    public interface IDataBarBorder { DataBarBorderType Type { get; set; } IFormatColor Color { get; } }
    public interface INegativeBarFormat { DataBarNegativeColorType ColorType { get; set; } DataBarNegativeColorType BorderColorType { get; set; } IFormatColor Color { get; } IFormatColor BorderColor { get; } }
    public interface IDatabar
    {
        DataBarAxisPosition AxisPosition { get; set; }
        DataBarFillType BarFillType { get; set; }
        IDataBarBorder BarBorder { get; }
        INegativeBarFormat NegativeBarFormat { get; }
        IFormatColor AxisColor { get; }
        IFormatColor BarColor { get; }
        IConditionValue MinPoint { get; }
        IConditionValue MaxPoint { get; }
    }
    public interface IColorScale { IColorScaleCriteria ColorScaleCriteria { get; } }
    public interface IColorScaleCriteria { IColorScaleCriterion this[int index] { get; } }
    public interface IColorScaleCriterion { IFormatColor FormatColor { get; } ConditionValueTypes Type { get; set; } object Value { get; set; } }
}

// A colour of a conditional format's parts.
public sealed class FormatColor : IFormatColor
{
    public int Color { get; set; }
    public void SetColor(ColorValue color) => Color = color.ToArgb();
}

// A value that a scale or a data bar point is measured by.
public sealed class ConditionValue : IConditionValue, IIconCriterion, IColorScaleCriterion
{
    public ConditionValueTypes Type { get; set; }
    public object Value { get; set; }
    public Icon Icon { get; set; }
    public FormatConditionOperator Operator { get; set; } = FormatConditionOperator.GreaterEqual;
    public FormatColor FormatColor { get; private set; } = new FormatColor();
    IFormatColor IColorScaleCriterion.FormatColor => FormatColor;
    public void Modify(ConditionValueTypes type, object value) { Type = type; Value = value; }
    internal ConditionValue Clone() { var c = (ConditionValue)MemberwiseClone(); c.FormatColor = new FormatColor { Color = FormatColor.Color }; return c; }
}

// The interior of a conditional format.
public sealed class PlainInterior : IInterior
{
    public int Color { get; set; }
    public Pattern Pattern { get; set; }
}

// The four edges of a conditional format's cells.
public sealed class PlainBorders : IBorders
{
    readonly Dictionary<BordersIndex, PlainBorder> edges = new Dictionary<BordersIndex, PlainBorder>();
    public IBorder this[BordersIndex index] => edges.TryGetValue(index, out PlainBorder b) ? b : edges[index] = new PlainBorder();
    internal PlainBorders Clone()
    {
        var c = new PlainBorders();
        foreach (var e in edges) c.edges[e.Key] = (PlainBorder)e.Value.Clone();
        return c;
    }

    sealed class PlainBorder : BorderImpl, IBorder
    {
        public LineStyle LineStyle { get; set; }
        public BorderWeight Weight { get; set; } = BorderWeight.Thin;
        public int Color { get; set; }
        internal object Clone() => MemberwiseClone();
    }
}

// The formats a conditional format shows its cells with.
public class FormatConditionFormats
{
    internal RangeAdapter.ConditionModel Model;

    // Takes over the other condition's font, interior, borders and number format.
    public void CopyFormats(IFormatCondition other)
    {
        RangeAdapter.ConditionModel from = ((FormatConditionFormats)other).Model;
        Model.Font = from.Font.Clone();
        Model.Interior = new PlainInterior { Color = from.Interior.Color, Pattern = from.Interior.Pattern };
        Model.Borders = from.Borders.Clone();
        Model.NumberFormat = from.NumberFormat;
        Model.Sheet.Cursor(Model.Ranges[0]).Touch();
    }
}

public partial class RangeAdapter
{
    internal readonly List<ConditionModel> Conditions = new List<ConditionModel>();

    // One conditional format: where it applies, its rule and its formats.
    public sealed class ConditionModel : IAboveAverage, ITop10, IUniqueValues, IIconSetCondition, IIconCriteria
    {
        internal readonly RangeAdapter Sheet;
        internal List<CellRange> Ranges;
        internal FormatConditionType Type;
        internal FormatConditionOperator Operator;
        internal ContainsOperator ContainsOperator;
        internal TimePeriods TimePeriod;
        internal string Formula1, Formula2, Text, NumberFormat;
        internal bool StopIfTrue;
        internal PlainFont Font = new PlainFont();
        internal PlainInterior Interior = new PlainInterior();
        internal PlainBorders Borders = new PlainBorders();
        internal List<ConditionValue> Icons = new List<ConditionValue>();
        internal DataBarModel Bar = new DataBarModel();
        internal ScaleModel.ColorScaleModel Scale = new ScaleModel.ColorScaleModel();

        internal ConditionModel(RangeAdapter sheet, List<CellRange> ranges, FormatConditionType type)
        {
            Sheet = sheet;
            Ranges = ranges;
            Reset(type);
        }

        // A new type starts from that type's defaults.
        internal void Reset(FormatConditionType type)
        {
            Type = type;
            AboveBelow = AboveBelow.AboveAverage;
            NumStdDev = 1;
            TopBottom = TopBottom.Top;
            Percent = false;
            Rank = 10;
            DupeUnique = DupeUnique.Duplicate;
            SetIconSet(SpreadsheetGear.IconSet.ThreeTrafficLights);
            Bar = new DataBarModel();
            Scale = new ScaleModel.ColorScaleModel();
        }

        public AboveBelow AboveBelow { get; set; }
        public int NumStdDev { get; set; }
        public TopBottom TopBottom { get; set; }
        public bool Percent { get; set; }
        public int Rank { get; set; }
        public DupeUnique DupeUnique { get; set; }
        public bool ReverseOrder { get; set; }
        public bool ShowIconOnly { get; set; }
        public IIconCriteria IconCriteria => this;
        IIconCriterion IIconCriteria.this[int index] => Icons[index];

        SpreadsheetGear.IconSet iconSet;
        public IIconSet IconSet { get => new IconSetImpl(iconSet); set => SetIconSet(value.ID); }

        // An icon set of n icons has n criteria, the first with no threshold, the others at equal percent steps.
        void SetIconSet(SpreadsheetGear.IconSet id)
        {
            iconSet = id;
            int count = IconSetImpl.CountOf(id);
            // This stub gives every set the same icons in the same order, GreenUpArrow,
            // YellowSideArrow, RedDownArrow, then GreenFlag and YellowFlag for larger sets, with
            // thresholds at i * 100 / count percent (0, 33, 66 for three icons, 0, 25, 50, 75 for
            // four). In SpreadsheetGear, each icon set brings its own icons.
            Icons = Enumerable.Range(0, count).Select(i => new ConditionValue { Type = ConditionValueTypes.Percent, Value = i * 100 / count, Icon = (Icon)(i % 9 + 1) }).ToList();
        }

        internal ConditionModel Clone()
        {
            var c = (ConditionModel)MemberwiseClone();
            c.Ranges = new List<CellRange>(Ranges);
            c.Font = Font.Clone();
            c.Interior = new PlainInterior { Color = Interior.Color, Pattern = Interior.Pattern };
            c.Borders = Borders.Clone();
            c.Icons = Icons.Select(i => i.Clone()).ToList();
            c.Bar = Bar.Clone();
            c.Scale = (ScaleModel.ColorScaleModel)Scale.Clone();
            return c;
        }

        // Points that a data bar or colour scale is measured between.
        public abstract class ScaleModel
        {
            internal List<ConditionValue> Points = new List<ConditionValue>
            {
                new ConditionValue { Type = ConditionValueTypes.LowestValue },
                new ConditionValue { Type = ConditionValueTypes.HighestValue },
            };

            internal ScaleModel Clone()
            {
                var c = (ScaleModel)MemberwiseClone();
                c.Points = Points.Select(p => p.Clone()).ToList();
                return c;
            }

            // A colour scale of two or three colours.
            public sealed class ColorScaleModel : ScaleModel
            {
                public sealed class ColorScaleImpl : IColorScale, IColorScaleCriteria
                {
                    readonly ColorScaleModel model;
                    internal ColorScaleImpl(ColorScaleModel model) { this.model = model; }
                    public IColorScaleCriteria ColorScaleCriteria => this;
                    public IColorScaleCriterion this[int index] => model.Points[index];

                    // Two colours go from lowest to highest; three add the 50th percentile between them.
                    public void SetCriteriaCount(int count)
                    {
                        if (count != 2 && count != 3) throw new ArgumentOutOfRangeException(nameof(count), "A colour scale has two or three colours.");
                        if (count == 3 && model.Points.Count == 2) model.Points.Insert(1, new ConditionValue { Type = ConditionValueTypes.Percentile, Value = 50 });
                        if (count == 2 && model.Points.Count == 3) model.Points.RemoveAt(1);
                    }
                }
            }
        }

        public sealed class DataBarModel : ScaleModel, IDatabar, IDataBarBorder, INegativeBarFormat
        {
            FormatColor axis = new FormatColor(), bar = new FormatColor(), border = new FormatColor(), negative = new FormatColor(), negativeBorder = new FormatColor();
            public DataBarAxisPosition AxisPosition { get; set; }
            public DataBarFillType BarFillType { get; set; } = DataBarFillType.Gradient;
            public IDataBarBorder BarBorder => this;
            public INegativeBarFormat NegativeBarFormat => this;
            public IFormatColor AxisColor => axis;
            public IFormatColor BarColor => bar;
            public IConditionValue MinPoint => Points[0];
            public IConditionValue MaxPoint => Points[1];
            DataBarBorderType IDataBarBorder.Type { get; set; }
            IFormatColor IDataBarBorder.Color => border;
            public DataBarNegativeColorType ColorType { get; set; }
            public DataBarNegativeColorType BorderColorType { get; set; }
            IFormatColor INegativeBarFormat.Color => negative;
            IFormatColor INegativeBarFormat.BorderColor => negativeBorder;

            internal new DataBarModel Clone()
            {
                var c = (DataBarModel)base.Clone();
                c.axis = new FormatColor { Color = axis.Color };
                c.bar = new FormatColor { Color = bar.Color };
                c.border = new FormatColor { Color = border.Color };
                c.negative = new FormatColor { Color = negative.Color };
                c.negativeBorder = new FormatColor { Color = negativeBorder.Color };
                return c;
            }
        }
    }

    sealed class IconSetImpl : IIconSet
    {
        internal IconSetImpl(IconSet id) { ID = id; }
        public IconSet ID { get; }
        internal static int CountOf(IconSet id) => id >= IconSet.FiveArrows ? 5 : id >= IconSet.FourArrows ? 4 : 3;
    }

    internal sealed partial class IconSetsImpl : IIconSets
    {
        public IIconSet this[IconSet iconSet] => new IconSetImpl(iconSet);
    }

    public sealed partial class AreaCursor
    {
        public IFormatConditions FormatConditions => new FormatConditionsImpl(this);

        // Every condition of the sheet that applies to a cell of this range.
        List<ConditionModel> ConditionsHere() => sheet.Conditions.Where(c => c.Ranges.Any(r => Areas.Any(r.Intersects))).ToList();

        // The range made of a rectangle of cells.
        public static IRange GetRange(RangeAdapter sheet, CellRange address) => sheet.Cursor(address);

        sealed class FormatConditionsImpl : IFormatConditions
        {
            readonly AreaCursor range;
            internal FormatConditionsImpl(AreaCursor range) { this.range = range; }
            public int Count => range.ConditionsHere().Count;
            public IFormatCondition this[int index] => new FormatConditionAPI(range, range.ConditionsHere()[index], index);

            public IFormatCondition Add(FormatConditionType type, FormatConditionOperator conditionOperator, string formula1, string formula2)
            {
                var model = new ConditionModel(range.sheet, new List<CellRange>(range.Areas), type) { Operator = conditionOperator, Formula1 = formula1, Formula2 = formula2 };
                range.sheet.Conditions.Add(model);
                range.Touch();
                return new FormatConditionAPI(range, model, range.ConditionsHere().IndexOf(model));
            }
        }

        // A condition as found through a range. Deleting or moving it acts on that range's cells, unless SetRange
        // makes it act on the whole condition.
        public sealed class FormatConditionAPI : FormatConditionFormats, IFormatCondition
        {
            readonly AreaCursor range;
            bool whole;

            internal FormatConditionAPI(AreaCursor range, ConditionModel model, int index)
            {
                this.range = range;
                Model = model;
                Index = index;
            }

            public int Index { get; }
            public void SetRange(bool wholeCondition) => whole = wholeCondition;

            void Changed() => range.sheet.Cursor(Model.Ranges[0]).Touch();

            public FormatConditionType Type => Model.Type;
            public FormatConditionOperator Operator => Model.Operator;
            public string Formula1 => Model.Formula1;
            public IRange AppliesTo => new AreaCursor(range.sheet, new List<CellRange>(Model.Ranges));
            public bool StopIfTrue { get => Model.StopIfTrue; set { Model.StopIfTrue = value; Changed(); } }
            public IFont Font => Model.Font;
            public IInterior Interior => Model.Interior;
            public IBorders Borders => Model.Borders;
            public string NumberFormat { get => Model.NumberFormat; set { Model.NumberFormat = value; Changed(); } }
            public IAboveAverage AboveAverage => Model;
            public ITop10 Top10 => Model;
            public IUniqueValues UniqueValues => Model;
            public IIconSetCondition IconSetCondition => Model;
            public IDatabar Databar => Model.Bar;
            public IColorScale ColorScale => new ConditionModel.ScaleModel.ColorScaleModel.ColorScaleImpl(Model.Scale);

            public void Delete()
            {
                if (whole) Model.Ranges.Clear();
                else Model.Ranges = Model.Ranges.SelectMany(r => range.Areas.Aggregate(new List<CellRange> { r }, (parts, cut) => parts.SelectMany(p => Subtract(p, cut)).ToList())).ToList();
                if (Model.Ranges.Count == 0) range.sheet.Conditions.Remove(Model);
                range.Touch();
            }

            public void ModifyAppliesToRange(IRange appliesTo)
            {
                Model.Ranges = new List<CellRange>(((AreaCursor)appliesTo).Areas);
                Changed();
            }

            public void Modify(FormatConditionType type, FormatConditionOperator conditionOperator, string formula1, string formula2)
            {
                Modify(type);
                Model.Operator = conditionOperator;
                Model.Formula1 = formula1;
                Model.Formula2 = formula2;
            }

            public void Modify(FormatConditionType type, ContainsOperator containsOperator, string text)
            {
                Modify(type);
                Model.ContainsOperator = containsOperator;
                Model.Text = text;
            }

            public void Modify(FormatConditionType type, TimePeriods timePeriod)
            {
                Modify(type);
                Model.TimePeriod = timePeriod;
            }

            public void Modify(FormatConditionType type)
            {
                if (type != Model.Type) Model.Reset(type);
                Changed();
            }
        }

        // What is left of a block once another block is cut out of it: up to four blocks.
        static IEnumerable<CellRange> Subtract(CellRange a, CellRange cut)
        {
            if (!a.Intersects(cut)) { yield return a; yield break; }
            int top = Math.Max(a.GetRow1(), cut.GetRow1()), bottom = Math.Min(a.GetRow2(), cut.GetRow2());
            if (a.GetRow1() < cut.GetRow1()) yield return new CellRange(a.GetRow1(), a.GetColumn1(), cut.GetRow1() - 1, a.GetColumn2());
            if (a.GetRow2() > cut.GetRow2()) yield return new CellRange(cut.GetRow2() + 1, a.GetColumn1(), a.GetRow2(), a.GetColumn2());
            if (a.GetColumn1() < cut.GetColumn1()) yield return new CellRange(top, a.GetColumn1(), bottom, cut.GetColumn1() - 1);
            if (a.GetColumn2() > cut.GetColumn2()) yield return new CellRange(top, cut.GetColumn2() + 1, bottom, a.GetColumn2());
        }

        public sealed partial class RangeState
        {
            List<ConditionModel> savedConditions;

            void SaveConditions(RangeAdapter owner)
            {
                if (Has(RangeStateFlags.FormatConditions)) savedConditions = owner.Conditions.Select(c => c.Clone()).ToList();
            }

            void RestoreConditions(RangeAdapter owner)
            {
                if (savedConditions == null) return;
                owner.Conditions.Clear();
                owner.Conditions.AddRange(savedConditions.Select(c => c.Clone()));
            }
        }
    }
}

// A block of cells that grows to take in the ranges put into it; it starts empty, at the last
// cell of the sheet.
public sealed partial class CellRange
{
    public CellRange(int lastColumn, int lastRow) : this(lastRow, lastColumn, lastRow, lastColumn) { empty = true; }

    public void Union(RangeAdapter.AreaCursor range)
    {
        foreach (CellRange a in range.Areas)
            if (empty) { Set(a.row1, a.col1, a.row2, a.col2); empty = false; }
            else Include(a.row1, a.col1, a.row2, a.col2);
    }
}

public partial class StreamingWorkbook
{
    public IIconSets IconSets => new RangeAdapter.IconSetsImpl();
}
