using SpreadsheetGear.Charts;
using SpreadsheetGear.Shapes;

/// <summary>
/// The item of a chart's shape: it hosts the view of its chart, in the item's bounds.
/// </summary>
internal sealed class ChartShapeItem : ShapeItem, IChartViewHost
{
    private ChartView chartView;

    internal ChartShapeItem(Layer layer, int id, IShape shape, PixelRect bounds) : base(layer, id, shape, bounds)
    {
    }

    internal ChartView GetChartView()
    {
        return chartView ??= new ChartView(this, GetLayer().GetView().GetHost(), this);
    }

    internal override ShapeLayerView GetView() { return GetChartView(); }

    IChart IChartViewHost.GetChart() { return GetShape().Chart; }

    ChartImpl.ChartElement IChartViewHost.GetChartElement() { return ((ChartImpl)GetShape().Chart).GetChartArea(); }

    void IChartViewHost.OnChartChanging(object args)
    {
    }

    void IChartViewHost.OnChartChanged(object args)
    {
        GetChartView().GetChangeTracker().Apply(ChangeDetail.All, ChangeKind.Chart);
    }

    HitResult IChartViewHost.HitTest(HitTesting.Location location, IShape shape) { return HitResult.None; }

    HitResult IChartViewHost.HitTestBounds(HitTesting.Location location, IShape shape) { return HitResult.None; }

    PixelRect IChartViewHost.GetClientBounds() { return new PixelRect(0, 0, GetBounds().Width(), GetBounds().Height()); }

    /// <summary>
    /// The window's spaces are the item's bounds in its layer; others pass through.
    /// </summary>
    PixelRect IChartViewHost.TransformBounds(PixelRect bounds, CoordinateSpace space)
    {
        return space == CoordinateSpace.Client ? bounds : new PixelRect(bounds.Left() + GetBounds().Left(), bounds.Top() + GetBounds().Top(), bounds.Width(), bounds.Height());
    }

    ShapeList IChartViewHost.GetShapes()
    {
        IShapes shapes = GetShape().Chart.Shapes;
        ShapeImpl[] list = new ShapeImpl[shapes.Count];
        for (int index = 0; index < list.Length; index++)
            list[index] = (ShapeImpl)shapes[index];
        return new ShapeList(list);
    }

    void IChartViewHost.ReleaseDeviceContext() { GetLayer().GetView().GetHost().ReleaseDeviceContext(); }

    /// <summary>
    /// Chart coordinates shift by the item's top left into its layer's, then into the view's.
    /// </summary>
    void IChartViewHost.ToClient(int flags, ref int x, ref int y)
    {
        x += GetBounds().Left();
        y += GetBounds().Top();
        GetLayer().GetView().ToView(ref x, ref y);
    }
}
