// Stand-in for the workbook engine, which can't be had: what the menus ask of it (plain in-memory objects): the
// shapes drawn on a chart, a worksheet's page setup, whether shapes can step in the drawing order, and selecting a
// shape in its sheet's window.
using System.Collections.Generic;
using System.Linq;
using SpreadsheetGear;
using SpreadsheetGear.Shapes;

namespace SpreadsheetGear
{
    public partial interface IWorksheet
    {
        IPageSetup PageSetup { get; }
    }
}

namespace SpreadsheetGear.Shapes
{
    public partial interface IShape
    {
        void Select(bool replace);
    }
}

namespace SpreadsheetGear.Charts
{
    public partial interface IChart
    {
        IShapes Shapes { get; }
    }
}

public partial class RangeAdapter
{
    IPageSetup pageSetup;

    public IPageSetup PageSetup => pageSetup ??= new PageSetupImpl();
}

public partial class ChartImpl
{
    IShapes shapes;

    // The shapes drawn on the chart, kept apart from its sheet's.
    public IShapes Shapes => shapes ??= new ShapesImpl(this);
}

public sealed partial class ShapeRangeImpl
{
    // Whether some shape has a neighbour outside the range one step forward (1) or backward (-1), as Step moves it.
    public bool CanStep(int by) => shapes.Any(s => s.Siblings.IndexOf(s) + by is int to && to >= 0 && to < s.Siblings.Count && !shapes.Contains(s.Siblings[to]));
}

public sealed partial class ShapeImpl
{
    // Selects the shape in its sheet's window, alone or (replace false) beside the shapes selected there.
    public void Select(bool replace)
    {
        RangeAdapter.WorksheetWindowInfo window = RangeAdapter.WindowOf(Sheet);
        IEnumerable<ShapeImpl> selected = replace || window.ShapeSelection == null ? Enumerable.Empty<ShapeImpl>() : Enumerable.Range(0, window.ShapeSelection.Count).Select(i => (ShapeImpl)window.ShapeSelection[i]);
        window.SetShapeSelection(new ShapeRangeImpl(selected.Append(this)));
    }
}
