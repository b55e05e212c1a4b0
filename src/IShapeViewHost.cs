using System;
using System.Threading.Tasks;
using SpreadsheetGear.Shapes;
using EditTarget = 唶;

/// <summary>
/// What the editing of shapes asks of the view that shows them.
/// </summary>
internal interface IShapeViewHost
{
    Task BeginEditAsync(UiJob job);

    Task<bool> TryEditAsync(UiJob job);

    Task EndEditAsync(UiJob job);

    Task CancelEditAsync(UiJob job);

    Task<Tuple<bool, ShapeTarget>> ResolveTargetAsync(UiJob job, ChartView view, EditTarget target, ShapeTarget current, bool force);

    ChartView GetChartView(UiJob job, int position);

    IShapeRange GetShapeSelection();

    void SetShapeSelection(IShapeRange shapes);

    DeviceContext AcquireDeviceContext();

    void ReleaseDeviceContext();

    EditTarget Normalize(EditTarget target);

    Task<bool> CanEditAsync(UiJob job, ChartView view);

    Task ApplyAsync(UiJob job, RefreshArea area);

    bool CanEdit(EditTarget target);
}

/// <summary>
/// What of a view an applied edit refreshes.
/// </summary>
[Flags]
internal enum RefreshArea { None = 0, All = 1 }
