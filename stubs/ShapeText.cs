// Stand-in for the workbook engine, which can't be had: the kind of a shape and the text frame of shapes, and
// the control format of form controls (plain in-memory objects).
using System.Collections.Generic;
using System.Linq;
using SpreadsheetGear;
using SpreadsheetGear.Shapes;

namespace SpreadsheetGear.Shapes
{
    public enum ShapeType { AutoShape, Chart, FormControl, Group, Line = 10, Picture, TextBox, DiagramText, Comment }

    public partial interface IShape
    {
        ShapeType ShapeType { get; }
        ITextFrame TextFrame { get; }
    }

    public partial interface IShapeRange
    {
        ShapeType ShapeType { get; }
        ITextFrame TextFrame { get; }
    }

    // The text of a shape (or of several: read from the first, written to all).
    public partial interface ITextFrame
    {
        ICharacters Characters { get; }
        bool AutoSize { get; set; }
        bool AutoSizeDefined { get; }
        HAlign HorizontalAlignment { get; set; }
        bool HorizontalAlignmentDefined { get; }
        VAlign VerticalAlignment { get; set; }
        bool VerticalAlignmentDefined { get; }
        TextOrientation Orientation { get; set; }
        bool OrientationDefined { get; }
    }

    // The settings of a form control: the item picked in a list, the value of a scroll bar.
    public partial interface IControlFormat
    {
        int ListIndex { get; set; }
        double Value { get; set; }
    }
}

public sealed partial class ShapeImpl
{
    internal readonly TextFrameImpl Text = new TextFrameImpl();

    readonly ShapeType Kind;

    public ShapeType ShapeType => IsGroup ? ShapeType.Group : Kind;

    // What a shape is, from the name it was made with (its kind and a number).
    static ShapeType KindOf(string name)
    {
        string kind = name.Substring(0, name.LastIndexOf(' ') + 1).TrimEnd();
        return kind == "Chart" ? ShapeType.Chart : kind == "Comment" ? ShapeType.Comment : kind == "Picture" ? ShapeType.Picture : kind == "TextBox" ? ShapeType.TextBox : kind == "Line" ? ShapeType.Line
            : System.Enum.IsDefined(typeof(FormControlType), kind) ? ShapeType.FormControl : ShapeType.AutoShape;
    }

    public ITextFrame TextFrame => new TextFrameRange(new List<ShapeImpl> { this });

    internal sealed partial class TextFrameImpl
    {
        internal readonly List<TextRun> Runs = new List<TextRun>();
        internal PlainFont Font = new PlainFont();
        internal bool AutoSize;
        internal HAlign HorizontalAlignment = HAlign.Left;
        internal VAlign VerticalAlignment = VAlign.Top;
        internal TextOrientation Orientation;
    }
}

public sealed partial class ShapeRangeImpl
{
    // One kind for the whole range; AutoShape when the kinds differ.
    public ShapeType ShapeType => shapes.Select(s => s.ShapeType).Distinct().Count() == 1 ? shapes[0].ShapeType : ShapeType.AutoShape;
    public ITextFrame TextFrame => new TextFrameRange(shapes);
}

internal sealed partial class TextFrameRange : ITextFrame
{
    readonly List<ShapeImpl> shapes;
    internal TextFrameRange(List<ShapeImpl> shapes) { this.shapes = shapes; }

    ShapeImpl.TextFrameImpl First => shapes[0].Text;
    bool Same<T>(System.Func<ShapeImpl.TextFrameImpl, T> get) => shapes.All(s => EqualityComparer<T>.Default.Equals(get(s.Text), get(First)));

    public ICharacters Characters => new ShapeCharacters(shapes, 0, -1);
    public bool AutoSize { get => First.AutoSize; set { foreach (ShapeImpl s in shapes) s.Text.AutoSize = value; } }
    public bool AutoSizeDefined => Same(t => t.AutoSize);
    public HAlign HorizontalAlignment { get => First.HorizontalAlignment; set { foreach (ShapeImpl s in shapes) s.Text.HorizontalAlignment = value; } }
    public bool HorizontalAlignmentDefined => Same(t => t.HorizontalAlignment);
    public VAlign VerticalAlignment { get => First.VerticalAlignment; set { foreach (ShapeImpl s in shapes) s.Text.VerticalAlignment = value; } }
    public bool VerticalAlignmentDefined => Same(t => t.VerticalAlignment);
    public TextOrientation Orientation { get => First.Orientation; set { foreach (ShapeImpl s in shapes) s.Text.Orientation = value; } }
    public bool OrientationDefined => Same(t => t.Orientation);
}

public partial class RangeAdapter
{
    // Turns the set's cell entry (a cell being edited) on or off; a form control ends it before writing its cell.
    public void SetEntryMode(bool on) => Set.Editing = on;
}
