// Stand-in for the workbook engine, which can't be had: the fill and line formats of shapes and chart elements,
// with their colours and gradients, and the system colours (plain in-memory objects; a format over several shapes
// reads from the first and writes to all).
using System;
using System.Collections.Generic;
using System.Linq;
using SpreadsheetGear;
using SpreadsheetGear.Charts;
using SpreadsheetGear.Shapes;

namespace SpreadsheetGear
{
    public readonly partial struct Color
    {
        readonly int argb;

        Color(int argb) { this.argb = argb; }

        public static Color FromArgb(int argb) => new Color(argb);
        public int ToArgb() => argb;
    }

    // The host system's colours; the stand-in's window is white.
    public static class SystemColors
    {
        public static Color Window => Color.FromArgb(unchecked((int)0xFFFFFFFF));
        public static Color WindowText => Color.FromArgb(unchecked((int)0xFF000000));
    }
}

namespace SpreadsheetGear.Shapes
{
    public enum FillType { Solid, Gradient }
    public enum PresetGradientType { Ocean, Fire, Silver }
    public enum LineDashStyle { Solid, RoundDot, SquareDot, Dash, DashDot, LongDash, LongDashDot, LongDashDotDot }
    public enum ArrowheadStyle { None, Triangle, Open, Stealth, Diamond, Oval }
    public enum ArrowheadWidth { Narrow, Medium, Wide }
    public enum ArrowheadLength { Short, Medium, Long }

    public interface IColorFormat
    {
        int Argb { get; }
    }

    public interface IFillFormat
    {
        bool Visible { get; set; }
        bool VisibleDefined { get; }
        FillType Type { get; }
        bool TypeDefined { get; }
        IColorFormat ForeColor { get; }
        double Transparency { get; set; }
        IGradientStops GradientStops { get; }
        void Solid();
    }

    public interface IGradientStops
    {
        int Count { get; }
        IGradientStop this[int index] { get; }
        void InsertAt(int index, Color color, float position);
        void Delete(int index);
    }

    public interface IGradientStop
    {
        IColorFormat Color { get; }
        float Position { get; set; }
        float Transparency { get; set; }
    }

    public interface ILineFormat
    {
        bool Visible { get; set; }
        bool VisibleDefined { get; }
        IColorFormat ForeColor { get; }
        LineDashStyle DashStyle { get; set; }
        double Transparency { get; set; }
        double Weight { get; set; }
        ArrowheadStyle BeginArrowheadStyle { get; set; }
        ArrowheadWidth BeginArrowheadWidth { get; set; }
        ArrowheadLength BeginArrowheadLength { get; set; }
        ArrowheadStyle EndArrowheadStyle { get; set; }
        ArrowheadWidth EndArrowheadWidth { get; set; }
        ArrowheadLength EndArrowheadLength { get; set; }
    }

    public partial interface IShapeRange
    {
        IFillFormat Fill { get; }
        ILineFormat Line { get; }
    }
}

namespace SpreadsheetGear.Charts
{
    public interface IChartFormat
    {
        IFillFormat Fill { get; }
        ILineFormat Line { get; }
    }
}

// What a gradient is made of, as the fill dialog hands it on: its type (GradientType), its direction (GradientStyle)
// and its stops (GradientStop).
public static class GradientData
{
    public enum GradientType { Linear, Radial, Rectangular, Path }
    public enum GradientStyle { Horizontal, Vertical, DiagonalUp, DiagonalDown, FromCorner, FromCenter }

    // A stop: where it sits from 0 to 1, its colour (ARGB) and its transparency.
    public sealed class GradientStop
    {
        public double Position;
        public int Color;
        public double Transparency;

        public GradientStop(double position, ColorValue color, double transparency)
        {
            Position = position;
            Color = color.ToArgb();
            Transparency = transparency;
        }
    }
}

// The kept values of one or more formats: read from the first, written to all.
internal abstract class FormatList<T>
{
    readonly List<T> items;
    // Told of each change, when the formats' owner asks to be.
    protected readonly Action Changed;

    protected FormatList(List<T> items, Action changed = null) { this.items = items; Changed = changed; }

    protected List<T> Items => items;
    protected T First => items[0];
    protected void Set(Action<T> set) { foreach (T item in items) set(item); Changed?.Invoke(); }
    protected bool Same<V>(Func<T, V> get) => items.All(item => EqualityComparer<V>.Default.Equals(get(item), get(First)));
}

// A colour of a fill, a line or a gradient stop; SetColor takes the colour a dialog picked.
internal sealed class ColorAdapter : IColorFormat
{
    readonly Func<int> get;
    readonly Action<int> set;

    internal ColorAdapter(Func<int> get, Action<int> set) { this.get = get; this.set = set; }

    public int Argb => get();
    public void SetColor(ColorValue color) => set(color.ToArgb());
}

internal sealed class FillData
{
    internal bool Visible = true;
    internal FillType Type;
    internal int Color = unchecked((int)0xFFFFFFFF);
    internal double Transparency;
    internal GradientData.GradientType GradientType;
    internal GradientData.GradientStyle GradientStyle;
    internal double GradientAngle;
    internal List<GradientData.GradientStop> Stops = new List<GradientData.GradientStop>();
}

// A fill. SetGradientAngle, SetGradientStyle and SetGradientType change the angle, direction and type of its
// gradient in place; SetDefaultGradient makes it the default gradient, SetGradient a whole given gradient and
// SetPresetGradient a preset one.
internal sealed class FillFormatAdapter : FormatList<FillData>, IFillFormat, IGradientStops
{
    // Each preset's colours, spread evenly from the first stop to the last.
    static readonly Dictionary<PresetGradientType, uint[]> Presets = new Dictionary<PresetGradientType, uint[]>
    {
        [PresetGradientType.Ocean] = new uint[] { 0xFF03D4A8, 0xFF21D6E0, 0xFF0087E6, 0xFF005CBF },
        [PresetGradientType.Fire] = new uint[] { 0xFFFFF200, 0xFFFF7A00, 0xFFFF0300, 0xFF4D0808 },
        [PresetGradientType.Silver] = new uint[] { 0xFFFFFFFF, 0xFFE6E6E6, 0xFF7D8496, 0xFFE6E6E6 },
    };

    internal FillFormatAdapter(List<FillData> fills, Action changed = null) : base(fills, changed) { }

    public bool Visible { get => First.Visible; set => Set(f => f.Visible = value); }
    public bool VisibleDefined => Same(f => f.Visible);
    public FillType Type => First.Type;
    public bool TypeDefined => Same(f => f.Type);
    public IColorFormat ForeColor => new ColorAdapter(() => First.Color, argb => Set(f => f.Color = argb));
    public double Transparency { get => First.Transparency; set => Set(f => f.Transparency = value); }
    public IGradientStops GradientStops => this;

    public void Solid() => Set(f => { f.Visible = true; f.Type = FillType.Solid; });

    public void SetGradientAngle(double angle) => Set(f => f.GradientAngle = angle);
    public void SetGradientStyle(GradientData.GradientStyle style) => Set(f => f.GradientStyle = style);
    public void SetGradientType(GradientData.GradientType type) => Set(f => f.GradientType = type);

    // The default gradient runs from the fill's colour to white.
    public void SetDefaultGradient() => Gradient(f => f.Stops = new List<GradientData.GradientStop>
    {
        new GradientData.GradientStop(0, new ColorValue(f.Color), 0), new GradientData.GradientStop(1, new ColorValue(SystemColors.Window.ToArgb()), 0),
    });

    public void SetGradient(GradientData.GradientType type, GradientData.GradientStyle style, double angle, List<GradientData.GradientStop> stops) => Gradient(f =>
    {
        f.GradientType = type;
        f.GradientStyle = style;
        f.GradientAngle = angle;
        f.Stops = stops.Select(s => new GradientData.GradientStop(s.Position, new ColorValue(s.Color), s.Transparency)).ToList();
    });

    public void SetPresetGradient(PresetGradientType preset)
    {
        uint[] colors = Presets[preset];
        Gradient(f => f.Stops = colors.Select((c, i) => new GradientData.GradientStop((double)i / (colors.Length - 1), new ColorValue(unchecked((int)c)), 0)).ToList());
    }

    void Gradient(Action<FillData> set) => Set(f => { f.Visible = true; f.Type = FillType.Gradient; set(f); });

    int IGradientStops.Count => First.Stops.Count;
    IGradientStop IGradientStops.this[int index] => new GradientStopAdapter(Items.Select(f => f.Stops[index]).ToList(), Changed);
    void IGradientStops.InsertAt(int index, Color color, float position) => Set(f => f.Stops.Insert(index, new GradientData.GradientStop(position, new ColorValue(color.ToArgb()), 0)));
    void IGradientStops.Delete(int index) => Set(f => f.Stops.RemoveAt(index));

    sealed class GradientStopAdapter : FormatList<GradientData.GradientStop>, IGradientStop
    {
        internal GradientStopAdapter(List<GradientData.GradientStop> stops, Action changed) : base(stops, changed) { }

        public IColorFormat Color => new ColorAdapter(() => First.Color, argb => Set(s => s.Color = argb));
        public float Position { get => (float)First.Position; set => Set(s => s.Position = value); }
        public float Transparency { get => (float)First.Transparency; set => Set(s => s.Transparency = value); }
    }
}

internal sealed class LineData
{
    internal bool Visible = true;
    internal int Color = unchecked((int)0xFF000000);
    internal LineDashStyle DashStyle;
    internal double Transparency;
    internal double Weight = 0.75;
    internal ArrowheadStyle BeginStyle, EndStyle;
    internal ArrowheadWidth BeginWidth = ArrowheadWidth.Medium, EndWidth = ArrowheadWidth.Medium;
    internal ArrowheadLength BeginLength = ArrowheadLength.Medium, EndLength = ArrowheadLength.Medium;
}

internal sealed class LineFormatAdapter : FormatList<LineData>, ILineFormat
{
    internal LineFormatAdapter(List<LineData> lines, Action changed = null) : base(lines, changed) { }

    public bool Visible { get => First.Visible; set => Set(l => l.Visible = value); }
    public bool VisibleDefined => Same(l => l.Visible);
    public IColorFormat ForeColor => new ColorAdapter(() => First.Color, argb => Set(l => l.Color = argb));
    public LineDashStyle DashStyle { get => First.DashStyle; set => Set(l => l.DashStyle = value); }
    public double Transparency { get => First.Transparency; set => Set(l => l.Transparency = value); }
    public double Weight { get => First.Weight; set => Set(l => l.Weight = value); }
    public ArrowheadStyle BeginArrowheadStyle { get => First.BeginStyle; set => Set(l => l.BeginStyle = value); }
    public ArrowheadWidth BeginArrowheadWidth { get => First.BeginWidth; set => Set(l => l.BeginWidth = value); }
    public ArrowheadLength BeginArrowheadLength { get => First.BeginLength; set => Set(l => l.BeginLength = value); }
    public ArrowheadStyle EndArrowheadStyle { get => First.EndStyle; set => Set(l => l.EndStyle = value); }
    public ArrowheadWidth EndArrowheadWidth { get => First.EndWidth; set => Set(l => l.EndWidth = value); }
    public ArrowheadLength EndArrowheadLength { get => First.EndLength; set => Set(l => l.EndLength = value); }
}

public sealed partial class ShapeImpl
{
    FillData fill;
    LineData line;

    // A line has no fill.
    internal FillData FillState => fill ??= new FillData { Visible = ShapeType != ShapeType.Line };
    internal LineData LineState => line ??= new LineData();
}

public sealed partial class ShapeRangeImpl
{
    public IFillFormat Fill => new FillFormatAdapter(shapes.Select(s => s.FillState).ToList());
    public ILineFormat Line => new LineFormatAdapter(shapes.Select(s => s.LineState).ToList());
}

// The fill and line of one chart element: no fill and, but for an axis, no line until one is set; a line of 0.75
// points when automatic, and every element can be set back to automatic.
public partial class ChartFormatImpl : IChartFormat
{
    FillData fill = new FillData { Visible = false };
    LineData line = new LineData();
    // Told of each change by the chart element the format belongs to.
    internal Action Changed;

    public ChartFormatImpl() { line.Visible = this is LineFormatImpl; }

    public IFillFormat Fill => new FillFormatAdapter(new List<FillData> { fill }, Changed);
    public ILineFormat Line => new LineFormatAdapter(new List<LineData> { line }, Changed);
    public double GetDefaultLineWeight() => 0.75;
    public bool AllowsAutomatic() => true;

    // The format of an element drawn as a line (an axis); its line may be hidden too.
    public partial class LineFormatImpl : ChartFormatImpl
    {
        public bool AllowsVisibility() => true;
    }
}

public partial class ChartImpl
{
    readonly ChartFormatImpl legendFormat = new ChartFormatImpl();

    IChartFormat ILegend.Format => legendFormat;
}
