using System.Collections.Generic;
using SpreadsheetGear.Shapes;

/// <summary>
/// The item of one shape in a layer of shapes: the shape, its place in
/// the layer and its bounds in the layer's pixels, from the layer's top left.
/// </summary>
internal class ShapeItem
{
    private readonly Layer layer;
    private readonly int id;
    private readonly IShape shape;
    private readonly PixelRect bounds;

    internal ShapeItem(Layer layer, int id, IShape shape, PixelRect bounds)
    {
        this.layer = layer;
        this.id = id;
        this.shape = shape;
        this.bounds = bounds;
    }

    internal int GetId() { return id; }

    internal IShape GetShape() { return shape; }

    internal Layer GetLayer() { return layer; }

    internal PixelRect GetBounds() { return bounds; }

    /// <summary>
    /// The bounds inside the shape's line, which is a pixel wide.
    /// </summary>
    internal PixelRect GetInnerBounds()
    {
        return PixelRect.FromLTRB(bounds.Left() + 1, bounds.Top() + 1, System.Math.Max(bounds.Left() + 1, bounds.Right() - 1), System.Math.Max(bounds.Top() + 1, bounds.Bottom() - 1));
    }

    /// <summary>
    /// The view of what the shape holds: none but a chart's (ChartShapeItem).
    /// </summary>
    internal virtual ShapeLayerView GetView() { return null; }

    /// <summary>
    /// What an interaction is about to do with the item.
    /// </summary>
    internal enum PendingAction { None, Move, Resize, Text }

    /// <summary>
    /// The items of a layer's shapes in z-order, and the layer's bounds, which shapes are kept
    /// within.
    /// </summary>
    internal sealed class Layer
    {
        private readonly ShapeLayerView view;
        private readonly List<ShapeItem> items = new List<ShapeItem>();
        private readonly PixelRect bounds;

        /// <summary>
        /// Lays the view's shapes out with the device's pixels.
        /// </summary>
        internal Layer(ShapeLayerView view, DeviceContext device)
        {
            this.view = view;
            IDrawingLayer model = view.GetModel();
            bounds = new PixelRect(0, 0, device.PointsToPixelsX(model.GetWidth()), device.PointsToPixelsY(model.GetHeight()));
            for (int index = 0; index < model.Shapes.Count; index++)
            {
                IShape shape = model.Shapes[index];
                PixelRect rect = PixelRect.FromLTRB(device.PointsToPixelsX(shape.Left), device.PointsToPixelsY(shape.Top), device.PointsToPixelsX(shape.Left + shape.Width), device.PointsToPixelsY(shape.Top + shape.Height));
                items.Add(shape.HasChart ? new ChartShapeItem(this, index, shape, rect) : new ShapeItem(this, index, shape, rect));
            }
        }

        internal ShapeLayerView GetView() { return view; }

        internal int GetLeft() { return bounds.Left(); }

        internal int GetTop() { return bounds.Top(); }

        internal int GetRight() { return bounds.Right(); }

        internal int GetBottom() { return bounds.Bottom(); }

        internal ShapeItem GetItem(int index)
        {
            return index >= 0 && index < items.Count ? items[index] : null;
        }

        internal ShapeItem FindItem(IShape shape)
        {
            return items.Find(item => item.GetShape() == shape);
        }

        /// <summary>
        /// The frontmost visible item under the point, or null.
        /// </summary>
        internal ShapeItem HitTest(int x, int y)
        {
            for (int index = items.Count - 1; index >= 0; index--)
            {
                PixelRect rect = items[index].GetBounds();
                if (items[index].GetShape().Visible && x >= rect.Left() && x <= rect.Right() && y >= rect.Top() && y <= rect.Bottom())
                    return items[index];
            }
            return null;
        }

        /// <summary>
        /// A point of the layer in the pixels of the view that shows it: the view's scroll offset is
        /// taken off.
        /// </summary>
        internal void AdjustPosition(int index, ref int x, ref int y)
        {
            view.ToView(ref x, ref y);
        }
    }
}
