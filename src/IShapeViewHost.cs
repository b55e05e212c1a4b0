using System;
using System.Threading.Tasks;
using SpreadsheetGear.Shapes;

/// <summary>
/// What the editing of shapes asks of the view that shows them: the view of
/// the layer of shapes at a position, the selected shapes and the device they are
/// measured on.
/// </summary>
internal interface IShapeViewHost
{
    Task BeginEditAsync(UiJob job);

    Task<bool> TryEditAsync(UiJob job);

    Task EndEditAsync(UiJob job);

    Task CancelEditAsync(UiJob job);

    Task<Tuple<bool, ShapeTarget>> ResolveTargetAsync(UiJob job, ShapeLayerView view, PointerInput target, ShapeTarget current, bool force);

    ShapeLayerView GetChartView(UiJob job, int position);

    IShapeRange GetShapeSelection();

    void SetShapeSelection(IShapeRange shapes);

    DeviceContext AcquireDeviceContext();

    void ReleaseDeviceContext();

    PointerInput Normalize(PointerInput target);

    Task<bool> CanEditAsync(UiJob job, ShapeLayerView view);

    Task ApplyAsync(UiJob job, RefreshArea area);

    bool CanEdit(PointerInput target);
}

/// <summary>
/// What of a view an applied edit refreshes: all of it, or the shapes a drag
/// moves.
/// </summary>
[Flags]
internal enum RefreshArea { None = 0, All = 1, Shapes = 2 }
