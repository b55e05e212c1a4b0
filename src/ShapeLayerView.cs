using System.Threading.Tasks;
using SpreadsheetGear.Shapes;

/// <summary>
/// The view of a layer of shapes: a worksheet's shapes, or a chart's
/// (ChartView). It lays out the items of the layer's shapes, selects among them, and is idle while no
/// edit holds it. Its pixels are the layer's, from the layer's top left.
/// </summary>
internal class ShapeLayerView
{
    private readonly IShapeViewHost host;
    private readonly IDrawingLayer model;
    private readonly ShapeItem item;
    private readonly ShapeCollection scroll;
    private bool idle = true;

    /// <summary>
    /// The host shows the layer; the item is the shape whose view this is, none for a sheet's own
    /// layer; the scroll is where the window's shapes layer lies in its view.
    /// </summary>
    internal ShapeLayerView(IShapeViewHost host, IDrawingLayer model, ShapeItem item, ShapeCollection scroll)
    {
        this.host = host;
        this.model = model;
        this.item = item;
        this.scroll = scroll;
    }

    internal IShapeViewHost GetHost() { return host; }

    internal IDrawingLayer GetModel() { return model; }

    internal IDrawingLayer GetProtection() { return GetModel(); }

    internal ShapeItem GetItem() { return item; }

    internal bool HasShapes() { return GetModel().Shapes.Count > 0; }

    internal bool IsIdle() { return idle; }

    internal void SetIdle(bool value) { idle = value; }

    internal TargetInfo GetInfo()
    {
        IShapeRange selection = host.GetShapeSelection();
        return new TargetInfo(selection != null && selection.Count > 0, GetModel().GetSelectionState().GetStyle());
    }

    internal ShapeItem.Layer GetLayer()
    {
        DeviceContext device = host.AcquireDeviceContext();
        try
        {
            return new ShapeItem.Layer(this, device);
        }
        finally
        {
            host.ReleaseDeviceContext();
        }
    }

    internal ShapeItem.Layer GetLayout() { return GetLayer(); }

    internal Task<ShapeItem.Layer> GetLayerAsync(UiJob job, Canvas area)
    {
        return Task.FromResult(new ShapeItem.Layer(this, area.GetDeviceContext()));
    }

    /// <summary>
    /// Selects the frontmost shape at the point, or none, showing the selection with the style;
    /// whether the selection changed.
    /// </summary>
    internal bool Select(SelectMode mode, SelectionStyle style, int x, int y)
    {
        GetModel().GetSelectionState().SetStyle(style);
        ShapeItem hit = GetLayer().HitTest(x, y);
        IShapeRange before = host.GetShapeSelection();
        if (hit == null)
        {
            host.SetShapeSelection(null);
            return before != null;
        }
        if (before != null && before.Count == 1 && before[0] == hit.GetShape())
            return false;
        host.SetShapeSelection(GetModel().Shapes.GetShapeRange(new[] { hit.GetShape() }));
        return true;
    }

    /// <summary>
    /// A point of the layer in the pixels of the view that shows it.
    /// </summary>
    internal virtual void ToView(ref int x, ref int y)
    {
        x += scroll.GetOffsetX();
        y += scroll.GetOffsetY();
    }
}
