using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SpreadsheetGear.Shapes;

/// <summary>
/// The editor of one layer of shapes, as the selection controller of that layer (its owner) asks it:
/// the shapes and their items, the selection, measuring shapes in pixels and moving them by pixels,
/// and the hooks of a drag.
/// </summary>
internal interface IShapeEditor
{
    Task ActivateAsync(UiJob job);

    Task BeginDragAsync(UiJob job, PointerInput frame);

    Task EndDragAsync(UiJob job, PointerInput frame);

    Task<Tuple<ShapeItem, Pane>> GetPairAsync(UiJob job, Canvas area, IShape shape, bool exact);

    void Reset();

    DeviceContext BeginMeasure();

    void EndMeasure();

    HandleKind GetHandle(IShape shape, int index, bool exact, out int handle);

    void AdjustPosition(ShapeItem item, int index, ref int x, ref int y);

    List<ShapeBounds> MeasureShapes(IShapeRange shapes);

    IShapeRange GetSelectedShapes();

    IShapes GetShapes();

    ShapeItem GetItem(UiJob job, int index);

    bool MoveShapes(IShapeRange shapes, List<ShapeBounds> bounds, int leftDelta, int topDelta, int rightDelta, int bottomDelta, DragInfo drag);

    void SelectShapes(IShapeRange shapes);

    Task ActivateShapeAsync(UiJob job, IShape shape);

    PointerInput AdjustFrame(PointerInput frame);

    Task UpdateAsync(UiJob job, RefreshArea update);

    bool HitsFrame(PointerInput frame);
}

/// <summary>
/// The handle of a shape under a point: none, or one that resizes it.
/// </summary>
internal enum HandleKind { None, Resize }
