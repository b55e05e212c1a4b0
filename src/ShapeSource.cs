using SpreadsheetGear.Shapes;
using TextMetrics = DeviceScale;

/// <summary>
/// Where a shape's text edit finds its shape: the shapes the window has selected, the measures of
/// its device, and its refresh.
/// </summary>
internal sealed class ShapeSource
{
    private readonly CellFormat window;

    internal ShapeSource(CellFormat window)
    {
        this.window = window;
    }

    internal IShapeRange GetShapeRange2() { return window.ShapeRange(); }

    internal TextMetrics GetMetrics() { return new RenderDevice(window.GetSheetView()).GetTextMetrics(); }

    internal void Refresh() { AsyncBridge.Observe(window.UpdateAsync(null, window.ShapeRange())); }
}
