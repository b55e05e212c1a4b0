using System.Threading.Tasks;
using SpreadsheetGear.Shapes;

/// <summary>
/// A pointer state of a layer of shapes: the default state
/// takes a press beside the shapes while some are selected and selects none; the others take a press
/// on the shape (or the handle) they were prepared with, select it and drag it, moving or resizing
/// the selected shapes by the pointer's move since the press.
/// </summary>
internal sealed class ShapeDragState : PointerState
{
    private readonly ShapeSelectionController controller;
    private readonly ShapeStateKind kind;
    private ShapeItem item;
    private DragInfo drag;
    private int startX;
    private int startY;
    private bool dragging;

    internal ShapeDragState(ShapeSelectionController controller, ShapeStateKind kind) : base(controller.GetSheetView().GetInteraction())
    {
        this.controller = controller;
        this.kind = kind;
    }

    /// <summary>
    /// The shape under the press and what dragging it does.
    /// </summary>
    internal void Prepare(ShapeItem item, DragInfo drag)
    {
        this.item = item;
        this.drag = drag;
    }

    /// <summary>
    /// Begins a drag of the selected shapes with the drag info; false while none is selected.
    /// </summary>
    internal Task<bool> BeginAsync(UiJob job, DragInfo drag)
    {
        IShapeRange selection = controller.GetSelectedShapes();
        if (selection == null)
            return Task.FromResult(false);
        this.drag = drag;
        item = null;
        return Task.FromResult(true);
    }

    /// <summary>
    /// Begins a drag of the item of the owner's layer with the id, selecting its shape first when
    /// asked; false when there is no such item.
    /// </summary>
    internal async Task<bool> BeginAsync(UiJob job, int id, bool select)
    {
        ShapeItem found = controller.GetOwner().GetItem(job, id);
        if (found == null)
            return false;
        Prepare(found, DragInfo.Move);
        if (select)
            await controller.SelectShapeAsync(job, found.GetShape(), SelectionSource.Pointer, ShapeActions.Move | ShapeActions.Resize, RefreshArea.All);
        return true;
    }

    internal override Task<bool> AcceptsAsync(UiJob job, PointerInput point)
    {
        return Task.FromResult(kind == ShapeStateKind.Default ? controller.GetSelectedShapes() != null : item != null || drag != null);
    }

    internal override async Task<PointerState> PressAsync(UiJob job, PointerInput point)
    {
        if (kind == ShapeStateKind.Default)
        {
            await controller.SelectShapeAsync(job, null, SelectionSource.None, ShapeActions.None, RefreshArea.All);
            return null;
        }
        if (item != null && !controller.ContainsShape(item.GetShape()))
            await controller.SelectShapeAsync(job, item.GetShape(), SelectionSource.Drag, ShapeActions.Move | ShapeActions.Resize, RefreshArea.All);
        startX = point.PixelX;
        startY = point.PixelY;
        controller.BeginShapeDrag();
        dragging = true;
        return this;
    }

    internal override Task MoveAsync(UiJob job, PointerInput point)
    {
        if (dragging)
        {
            drag.GetDeltas(point.PixelX - startX, point.PixelY - startY, out int left, out int top, out int right, out int bottom);
            controller.UpdateShapeDrag(left, top, right, bottom, drag);
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// The release ends the drag where the pointer is; the view shows the shapes and their record
    /// again.
    /// </summary>
    internal override async Task<PointerState> ReleaseAsync(UiJob job, PointerInput point)
    {
        await MoveAsync(job, point);
        dragging = false;
        item = null;
        drag = null;
        controller.ResetDragState();
        await controller.GetOwner().UpdateAsync(job, RefreshArea.All);
        return null;
    }
}
