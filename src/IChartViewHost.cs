using SpreadsheetGear.Charts;
using SpreadsheetGear.Shapes;

/// <summary>
/// What a chart view asks of the view that hosts it.
/// </summary>
internal interface IChartViewHost
{
    IChart GetChart();

    ChartImpl.ChartElement GetChartElement();

    void OnChartChanging(object args);

    void OnChartChanged(object args);

    HitResult HitTest(HitTesting.Location location, IShape shape);

    HitResult HitTestBounds(HitTesting.Location location, IShape shape);

    PixelRect GetClientBounds();

    PixelRect TransformBounds(PixelRect bounds, CoordinateSpace space);

    ShapeList GetShapes();

    void ReleaseDeviceContext();

    void ToClient(int flags, ref int x, ref int y);
}

internal enum CoordinateSpace { Window, Client, Screen }

/// <summary>
/// The result of a hit test: nothing, or a shape.
/// </summary>
internal sealed class HitResult
{
    internal static readonly HitResult None = new HitResult();

    internal static readonly HitResult Shape = new HitResult();

    private HitResult()
    {
    }
}

internal static class HitTesting
{
    /// <summary>
    /// Where a hit test looks.
    /// </summary>
    internal struct Location
    {
    }
}
