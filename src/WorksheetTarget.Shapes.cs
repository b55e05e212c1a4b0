using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Shapes;

/// <summary>
/// The shapes of the worksheet shown: the view shows the sheet's
/// layer of shapes to the editor of those shapes, which the host makes with the view as its sheet;
/// a press on a shape goes to the state the editor's selection controller finds for it, the keys
/// to that controller's handler while shapes are selected, the name box names the selected shape,
/// and the lists of form controls are read from their sheet.
/// </summary>
internal abstract partial class WorksheetTarget : IShapeViewHost
{
    private ShapeEditorBase shapeEditor;
    private ShapeLayerView layer;

    internal abstract ShapeEditorBase CreateShapeEditor();

    /// <summary>
    /// The editor, made on first use with the worksheet's one layer of shapes active.
    /// </summary>
    internal ShapeEditorBase GetShapeEditor()
    {
        if (shapeEditor == null)
        {
            shapeEditor = CreateShapeEditor();
            shapeEditor.SetShapeIndex(0);
        }
        return shapeEditor;
    }

    internal ShapeSelectionController GetShapeController() { return GetShapeEditor().GetShapeCache(); }

    private Client defaultResult;

    /// <summary>
    /// The key handler of the cells, which the host makes.
    /// </summary>
    internal abstract Client CreateDefaultResult();

    /// <summary>
    /// While shapes are selected the keys go to the shape controller's handler, else to the cells'.
    /// </summary>
    internal override Task<Client> GetKeyHandlerAsync(UiJob job)
    {
        return Task.FromResult(Window().ShapeRange() != null ? GetShapeController().GetShapeState() : defaultResult ??= CreateDefaultResult());
    }

    /// <summary>
    /// A press on the worksheet's shapes, in the layer's pixels (the window's shapes layer lies at
    /// its offset in the view), else on the handles and header edges of its cells.
    /// </summary>
    internal override async Task<PointerState> GetHandlerAsync(UiJob job, PointerInput point)
    {
        return await GetShapeEditor().CollectShapesAsync(job, ((IShapeViewHost)this).GetChartView(job, 0), 0, point, -Shapes().GetOffsetX(), -Shapes().GetOffsetY())
            ?? await base.GetHandlerAsync(job, point);
    }

    internal override string GetSelectionName()
    {
        return Window().ShapeRange() != null ? GetShapeController().GetDisplayName() : base.GetSelectionName();
    }

    Task IShapeViewHost.BeginEditAsync(UiJob job) { return Task.CompletedTask; }

    /// <summary>
    /// Leaves the shapes: the window's cells are selected again; whether shapes were selected.
    /// </summary>
    Task<bool> IShapeViewHost.TryEditAsync(UiJob job)
    {
        bool selected = Window().ShapeRange() != null;
        Window().SelectShapes(null);
        return Task.FromResult(selected);
    }

    Task IShapeViewHost.EndEditAsync(UiJob job) { return Task.CompletedTask; }

    Task IShapeViewHost.CancelEditAsync(UiJob job) { return Task.CompletedTask; }

    Task<Tuple<bool, ShapeTarget>> IShapeViewHost.ResolveTargetAsync(UiJob job, ShapeLayerView view, PointerInput target, ShapeTarget current, bool force)
    {
        return Task.FromResult(new Tuple<bool, ShapeTarget>(false, null));
    }

    /// <summary>
    /// The worksheet has the one layer of shapes, at position 0.
    /// </summary>
    ShapeLayerView IShapeViewHost.GetChartView(UiJob job, int position)
    {
        if (position != 0)
            return null;
        if (layer == null || layer.GetModel() != ActiveSheet())
            layer = new ShapeLayerView(this, (IDrawingLayer)ActiveSheet(), null, Shapes());
        return layer;
    }

    IShapeRange IShapeViewHost.GetShapeSelection() { return Window().ShapeRange(); }

    void IShapeViewHost.SetShapeSelection(IShapeRange shapes) { Window().SelectShapes(shapes); }

    DeviceContext IShapeViewHost.AcquireDeviceContext() { return AcquireDeviceContext(); }

    void IShapeViewHost.ReleaseDeviceContext() { ReleaseDeviceContext(); }

    PointerInput IShapeViewHost.Normalize(PointerInput target) { return target; }

    Task<bool> IShapeViewHost.CanEditAsync(UiJob job, ShapeLayerView view) { return Task.FromResult(CanEditShapes()); }

    Task IShapeViewHost.ApplyAsync(UiJob job, RefreshArea area)
    {
        return area == RefreshArea.None ? Task.CompletedTask : Window().UpdateAsync(job, Window().ShapeRange());
    }

    bool IShapeViewHost.CanEdit(PointerInput target) { return CanEditShapes(); }

    /// <summary>
    /// The items of the list of a form control: the texts of its list fill range, all of them while
    /// the list is expanded, else the chosen one; the top is the chosen item's position.
    /// </summary>
    internal List<string> GetControlItems(ShapeItem entry, int index, bool expanded, out int topIndex)
    {
        IControlFormat control = entry.GetShape().ControlFormat;
        List<string> items = new List<string>();
        IRange range = string.IsNullOrEmpty(control.ListFillRange) ? null : ((IWorksheet)ActiveSheet()).EvaluateRange(control.ListFillRange);
        for (int row = 0; range != null && row < range.RowCount; row++)
            if (expanded || row == control.ListIndex - 1)
                items.Add(range[row, 0].Text);
        topIndex = System.Math.Max(control.ListIndex - 1, 0);
        return items;
    }
}
