// Stand-in for the workbook engine, which can't be had: what editing shapes with the pointer reads and changes
// (plain in-memory objects): the layer of shapes of a sheet or a chart with its protection and selection style,
// the records of shapes and ranges (their lock and the layer they lie in), bounds set with flips, the rules of
// which shapes may be edited or flipped, and form controls that keep their value in their linked cell.
using System;
using System.Linq;
using SpreadsheetGear;
using SpreadsheetGear.Shapes;

namespace SpreadsheetGear.Shapes
{
    // How the selection of a layer's shapes is shown, and how a point selects in a layer.
    public enum SelectionStyle { None, Handles }
    public enum SelectMode { Single, Extend }

    public partial interface IShapes
    {
        IShapeRange GetShapeRange(IShape[] shapes);
    }
}

// A layer of shapes as the pointer edits it: a worksheet's or a chart's shapes, its size in points, whether its
// shapes are protected and the style its selection is shown with.
public interface IDrawingLayer
{
    IShapes Shapes { get; }
    bool ProtectSelection { get; }
    bool IsProtected();
    ShapeRecord.SelectionInfo GetSelectionState();
    double GetWidth();
    double GetHeight();
}

// The record of a shape or of a range of shapes.
public sealed class ShapeRecord
{
    readonly ShapeImpl[] shapes;
    internal ShapeRecord(params ShapeImpl[] shapes) { this.shapes = shapes; }

    // Locked while every shape is locked and its sheet protects its drawing objects.
    public bool IsLocked() => shapes.Length > 0 && shapes.All(s => s.Locked && ((IDrawingLayer)s.Owner.Layer).IsProtected());

    public Anchor GetAnchor() => new Anchor(shapes[0]);

    // The layer a shape lies in: 0 for its sheet's own layer, else the position of the chart shape whose chart holds it.
    public sealed class Anchor
    {
        readonly ShapeImpl shape;
        internal Anchor(ShapeImpl shape) { this.shape = shape; }

        public int GetIndex()
        {
            if (shape.Owner.Layer is IWorksheet sheet)
                for (int index = 0; index < sheet.Shapes.Count; index++)
                    if (sheet.Shapes[index] is ShapeImpl s && s.ChartObject != null && s.ChartObject.Shapes == shape.Owner)
                        return index;
            return 0;
        }
    }

    // The style a layer's selection is shown with.
    public sealed class SelectionInfo
    {
        SelectionStyle style = SelectionStyle.Handles;
        public SelectionStyle GetStyle() => style;
        public void SetStyle(SelectionStyle value) => style = value;
    }
}

public static partial class ShapeRules
{
    // A shape in a group is edited with its group; a locked shape on a protected layer is not edited.
    public static bool IsEditable(IShape shape) => shape is ShapeImpl s && s.Parent == null && !s.GetRecord().IsLocked();

    // A line, picture or chart keeps its orientation when an edge is dragged past its opposite edge.
    public static bool CanFlip(ShapeImpl shape) => shape.ShapeType == ShapeType.AutoShape || shape.ShapeType == ShapeType.TextBox || shape.ShapeType == ShapeType.Group;
}

public sealed partial class ShapesImpl
{
    // The worksheet or the chart that holds the shapes.
    internal object Layer => (object)chart ?? Sheet;

    ChartImpl chart;
    internal ShapesImpl(ChartImpl chart) : this(chart.Sheet) { this.chart = chart; }

    public IShapeRange GetShapeRange(IShape[] shapes) => new ShapeRangeImpl(shapes.Cast<ShapeImpl>());

    // A drag of the shapes begins: the cell entry of their worksheet ends first.
    public void BeginDrag() => (Sheet as RangeAdapter)?.SetEntryMode(false);
}

public sealed partial class ShapeImpl
{
    public ShapeRecord GetRecord() => new ShapeRecord(this);
    public double GetLeft() => Left;
    public double GetTop() => Top;
    public double GetWidth() => Width;
    public double GetHeight() => Height;

    // Places the shape; a group moves and scales its shapes with it. Tells whether anything changed.
    public bool SetBounds(double left, double top, double width, double height, bool keepChildren, bool flipHorizontal, bool flipVertical, bool resized)
    {
        if (left == Left && top == Top && width == Width && height == Height && flipHorizontal == HorizontalFlip && flipVertical == VerticalFlip)
            return false;
        if (!keepChildren)
            foreach (ShapeImpl child in Children)
                child.SetBounds(left + (child.Left - Left) * Scale(width, Width), top + (child.Top - Top) * Scale(height, Height),
                    child.Width * Scale(width, Width), child.Height * Scale(height, Height), false, child.HorizontalFlip, child.VerticalFlip, resized);
        Left = left;
        Top = top;
        Width = width;
        Height = height;
        HorizontalFlip = flipHorizontal;
        VerticalFlip = flipVertical;
        ((StreamingWorkbook)Sheet.Workbook).IsModified = true;
        ((SheetImpl)Sheet).Raise(ChangeEventArgs.ForShapes(resized ? ShapeChangeKind.Resized : ShapeChangeKind.Moved, new ShapeList(this), GetCellAnchor()));
        return true;
    }

    // The cell under the shape's top-left corner, when the shape lies on a worksheet's own layer.
    internal CellAnchor GetCellAnchor() => Owner.Layer is RangeAdapter sheet ? new CellAnchor(sheet.IndexAtPoints(Top, true), sheet.IndexAtPoints(Left, false)) : null;

    static double Scale(double to, double from) => from > 0 ? to / from : 1;
}

public sealed partial class ShapeRangeImpl
{
    public ShapeRecord GetRecord() => new ShapeRecord(shapes.ToArray());
}

public partial class RangeAdapter : IDrawingLayer
{
    readonly ShapeRecord.SelectionInfo shapeSelection = new ShapeRecord.SelectionInfo();

    public bool ProtectSelection => ProtectContents && EnableSelection == EnableSelection.NoSelection;
    public bool IsProtected() => ProtectDrawingObjects;
    public ShapeRecord.SelectionInfo GetSelectionState() => shapeSelection;

    // The sheet's size: its columns and rows at the standard width and height.
    public double GetWidth() => (CellRange.MaxColumn + 1) * (Xl.ColumnWidth * 7 + 5) * 0.75;
    public double GetHeight() => (CellRange.MaxRow + 1) * Xl.RowHeight;
}

public partial class ChartImpl : IDrawingLayer
{
    readonly ShapeRecord.SelectionInfo shapeSelection = new ShapeRecord.SelectionInfo();

    public bool IsProtected() => IsFormatLocked();
    public ShapeRecord.SelectionInfo GetSelectionState() => shapeSelection;
    public double GetWidth() => GetChartSize().Width();
    public double GetHeight() => GetChartSize().Height();
}

public sealed partial class ShapeImpl
{
    public sealed partial class ControlShapeImpl
    {
        readonly ShapeImpl shape;
        int listIndex;
        double value;

        internal ControlShapeImpl(ShapeImpl shape) { this.shape = shape; }

        // The cell the control keeps its value in, on its own sheet unless the reference names another.
        public IRange GetLinkedCell() =>
            string.IsNullOrEmpty(LinkedCell) ? null : (shape.Sheet as IWorksheet ?? shape.Sheet.Workbook.Worksheets[0]).EvaluateRange(LinkedCell);

        // A linked control reads its value from its cell and writes it there.
        public int ListIndex
        {
            get => GetLinkedCell() is IRange cell ? (cell.Value is double d ? (int)d : 0) : listIndex;
            set { if (GetLinkedCell() is IRange cell) cell.Value = (double)value; else listIndex = value; }
        }

        public double Value
        {
            get => GetLinkedCell() is IRange cell ? (cell.Value is double d ? d : Min) : value;
            set
            {
                double bounded = Math.Max(Min, Math.Min(Max, value));
                if (GetLinkedCell() is IRange cell) cell.Value = bounded; else this.value = bounded;
            }
        }
    }
}
