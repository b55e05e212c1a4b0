/// <summary>
/// Shows one chart for the view that hosts it: draws it at its size and tracks what changed. As the
/// view of the chart's layer of shapes, its pixels are the chart's.
/// </summary>
internal sealed class ChartView : ShapeLayerView, IRenderable
{
    private readonly IChartViewHost host;
    private readonly ChangeTracker tracker = new ChangeTracker();
    private Editor editor;
    private int width;
    private int height;

    /// <summary>
    /// The view of a chart sheet's chart, whose host shows the chart's shapes too.
    /// </summary>
    internal ChartView(IChartViewHost host) : this(host, (IShapeViewHost)host, null)
    {
    }

    internal ChartView(IChartViewHost host, IShapeViewHost shapes, ShapeItem item) : base(shapes, (IDrawingLayer)host.GetChart(), item, null)
    {
        this.host = host;
    }

    internal override void ToView(ref int x, ref int y)
    {
        host.ToClient(0, ref x, ref y);
    }

    internal ChangeTracker GetChangeTracker() { return tracker; }

    internal void SetSize(int width, int height)
    {
        this.width = width;
        this.height = height;
    }

    private ChartImpl.ChartElement selected;

    /// <summary>
    /// The selected element of the chart: its chart area until a click selects another.
    /// </summary>
    internal ChartImpl.ChartElement GetSelection() { return selected ?? host.GetChartElement(); }

    /// <summary>
    /// Selects an element, or the chart area again with null; whether the selection changed.
    /// </summary>
    internal bool Select(ChartImpl.ChartElement element)
    {
        bool changed = GetSelection().GetElementId() != (element ?? host.GetChartElement()).GetElementId();
        selected = element;
        return changed;
    }

    internal bool IsEditing() { return editor != null; }

    internal Editor GetEditor() { return editor; }

    internal void EndEdit(Canvas canvas)
    {
        editor = null;
    }

    /// <summary>
    /// Draws the chart in its own coordinates, from 0,0.
    /// </summary>
    internal void Draw(Canvas canvas)
    {
        canvas.DrawChart(host.GetChart(), new PixelRect(0, 0, width, height));
        tracker.Painted();
    }

    /// <summary>
    /// The editing of a text of the chart.
    /// </summary>
    internal sealed class Editor
    {
        private readonly TextEditor text;
        private readonly int selectionLength;

        internal Editor(TextEditor text, int selectionLength)
        {
            this.text = text;
            this.selectionLength = selectionLength;
        }

        internal bool HasTextSelection() { return selectionLength > 0; }

        internal TextEditor GetTextEditor() { return text; }
    }
}
