using System;
using System.Threading.Tasks;
using SpreadsheetGear.Shapes;

/// <summary>
/// A ShapeSelectionController's owner, the editor of the layer below it (a chart's
/// shapes) that it makes on first use, selecting a shape with the kind of interaction that selects
/// it, ending and cancelling an edit of the layer, and finding the pointer state that takes a press
/// on the layer: the resize state on a handle of the one selected shape, the drag state on a shape.
/// </summary>
internal abstract partial class ShapeSelectionController
{
    /// <summary>
    /// The pixels around a corner of the selected shape that take a press as its handle.
    /// </summary>
    private const int HandleSize = 4;

    private readonly IShapeEditor editor;
    private ShapeEditorBase dataCache;

    /// <summary>
    /// Makes the editor of the layer of shapes below this one (the shapes of a chart in this layer),
    /// whose sheet is this controller.
    /// </summary>
    internal abstract ShapeEditorBase CreateChartShapeEditor();

    /// <summary>
    /// Selects the shape, or no shape, for the kind of interaction that selects it (which the record
    /// of the selection is kept for until it ends), and shows the change with the update; whether the
    /// selection changed.
    /// </summary>
    internal async Task<bool> SelectShapeAsync(UiJob job, IShape shape, SelectionSource kind, ShapeActions flags, RefreshArea update)
    {
        IShapeRange before = GetSelectedShapes();
        bool changed = shape == null ? before != null : before == null || before.Count != 1 || before[0] != shape;
        if (changed)
        {
            IShapeRange range = shape == null ? null : GetShapes().GetShapeRange(new[] { shape });
            GetOwner().SelectShapes(range);
            selectionRecord.Clear(false);
            if (range != null)
                selectionRecord.Add(range);
        }
        dragKind = kind;
        selectionFlags = flags;
        if (update != RefreshArea.None)
            await GetOwner().UpdateAsync(job, update);
        return changed;
    }

    /// <summary>
    /// Selects the frontmost shape at the point of the layer (or, extending, adds it to the shapes
    /// selected); whether the selection changed.
    /// </summary>
    internal async Task<bool> SelectAtAsync(UiJob job, int x, int y, bool extend, RefreshArea update)
    {
        ShapeItem item = FindLayer()?.HitTest(x, y);
        if (item == null || !extend || GetSelectedShapes() == null)
            return await SelectShapeAsync(job, item?.GetShape(), SelectionSource.Pointer, item == null ? ShapeActions.None : ShapeActions.Move | ShapeActions.Resize, update);
        if (ContainsShape(item.GetShape()))
            return false;
        GetSelectionRecord().Add(new ShapeRangeImpl(new[] { (ShapeImpl)item.GetShape() }));
        GetOwner().SelectShapes(GetSelectedShapeRange());
        await GetOwner().UpdateAsync(job, update);
        return true;
    }

    /// <summary>
    /// Ends the edit of the layer: a drag under way and the edit of the layer below end, and the
    /// view shows the shapes where they are; whether an edit was under way.
    /// </summary>
    internal async Task<bool> EndLayerEditAsync(UiJob job)
    {
        bool pending = NeedsRefresh();
        if (HasCache())
            await GetCache().ApplyLayoutAsync(job, GetCache().GetTarget(job));
        ResetDragState();
        await GetOwner().UpdateAsync(job, RefreshArea.All);
        return pending;
    }

    /// <summary>
    /// Cancels the edit of the layer: the shapes dragged go back to where the drag began.
    /// </summary>
    internal async Task CancelLayerEditAsync(UiJob job)
    {
        // With no edge moved every shape takes back the place the drag began from.
        if (AllShapesTracked() && lastShapeRange != null)
            GetOwner().MoveShapes(lastShapeRange, selectedShapes, 0, 0, 0, 0, DragInfo.Move);
        selectedShapes = null;
        lastShapeRange = null;
        ResetDragState();
        await GetOwner().UpdateAsync(job, RefreshArea.All);
    }

    // ---- The shape cache of the editor that owns this controller.

    /// <summary>
    /// The record is read again from the selection when it is next asked for, and the view redrawn.
    /// </summary>
    internal void Invalidate()
    {
        GetContext().GetOptions().Set(InvalidateFlags.Selection);
        GetSheetView().Redraw();
    }

    /// <summary>
    /// What of the layer is active: a shape while the record holds one, else nothing.
    /// </summary>
    internal Task<HitResult> ResolveAsync(UiJob job, ShapeItem.Layer layer)
    {
        return Task.FromResult(GetSelectionRecord().Count() > 0 ? HitResult.Shape : null);
    }

    /// <summary>
    /// The state that takes a press at the frame's point of the layer: the resize state on a corner
    /// of the one shape selected, the drag state on a shape, else none.
    /// </summary>
    internal Task<PointerState> CollectAsync(UiJob job, ShapeItem.Layer layer, PointerInput frame)
    {
        int x = frame.PixelX;
        int y = frame.PixelY;
        IShapeRange selection = GetSelectedShapes();
        ShapeItem selected = selection != null && selection.Count == 1 ? layer.FindItem(selection[0]) : null;
        DragInfo handle = selected == null ? null : HandleAt(selected.GetBounds(), x, y);
        if (handle != null)
        {
            ((ShapeDragState)resizeState).Prepare(selected, handle);
            return Task.FromResult(resizeState);
        }
        ShapeItem item = layer.HitTest(x, y);
        if (item == null)
            return Task.FromResult<PointerState>(null);
        GetDragState().Prepare(item, DragInfo.Move);
        return Task.FromResult(dragState);
    }

    private static DragInfo HandleAt(PixelRect bounds, int x, int y)
    {
        bool left = Math.Abs(x - bounds.Left()) <= HandleSize;
        bool right = Math.Abs(x - bounds.Right()) <= HandleSize;
        bool top = Math.Abs(y - bounds.Top()) <= HandleSize;
        bool bottom = Math.Abs(y - bounds.Bottom()) <= HandleSize;
        if (top && left)
            return DragInfo.TopLeft;
        if (top && right)
            return DragInfo.TopRight;
        if (bottom && left)
            return DragInfo.BottomLeft;
        if (bottom && right)
            return DragInfo.BottomRight;
        return null;
    }

    /// <summary>
    /// The layer the owner's items lie in, none while it has no shape.
    /// </summary>
    private ShapeItem.Layer FindLayer()
    {
        return GetOwner().GetItem(null, 0)?.GetLayer();
    }

    /// <summary>
    /// The record is read again and the view redrawn (the refresh the text editor of a shape and a
    /// chart sheet's view ask for).
    /// </summary>
    internal void Refresh() { Invalidate(); }

    /// <summary>
    /// The measures of the device the window's shapes are drawn on, for the text of a shape edited.
    /// </summary>
    internal DeviceScale GetMetrics() { return GetSheetView().GetMetrics(); }

    /// <summary>
    /// The shapes the record holds.
    /// </summary>
    internal ShapeList GetShapeList() { return new ShapeList(GetSelectionRecord().GetShapes().ConvertAll(shape => (ShapeImpl)shape).ToArray()); }

    // ---- What the view's editing of shapes asks that the visible half leaves.

    Task<Tuple<bool, ShapeTarget>> IShapeViewHost.ResolveTargetAsync(UiJob job, ShapeLayerView view, PointerInput target, ShapeTarget current, bool force)
    {
        return Task.FromResult(new Tuple<bool, ShapeTarget>(false, current));
    }

    /// <summary>
    /// The view of a chart of this layer may be edited while the chart's shape may be.
    /// </summary>
    Task<bool> IShapeViewHost.CanEditAsync(UiJob job, ShapeLayerView view)
    {
        return Task.FromResult(view.GetItem() != null && ShapeRules.IsEditable(view.GetItem().GetShape()));
    }
}

/// <summary>
/// The pointer states of a layer of shapes: the default one, the one of a locked layer, hovering, a
/// drag and a resize.
/// </summary>
internal enum ShapeStateKind { Default, Locked, Hover, Drag, Resize }

/// <summary>
/// The interaction that selected the shapes: none, the keys, the pointer, a drag,
/// leaving the layer. While it is not none, the record of the selection waits.
/// </summary>
internal enum SelectionSource { None, Keys, Pointer, Drag, Leave }

/// <summary>
/// What may be done with the selected shapes: move them, resize them.
/// </summary>
[Flags]
internal enum ShapeActions { None = 0, Move = 1, Resize = 2 }
