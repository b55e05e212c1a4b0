/*
 * Drives shape selection, moving, resizing, protection, chart views and form controls through the
 * pointer of PointerTests' host window, pressing, moving and releasing at pixel points. Shape
 * bounds are in points, so each pixel counts three quarters of a point: a rectangle at 30,30 of 60
 * by 60 points covers pixels 40 to 120. The classes at the end are the overrides the shape editing
 * asks the host for. TestShapeEditor creates a TestShapeController, which creates the key
 * handlers, the drag states and nested chart editors, and TestControlView records the state a form
 * control is given.
 */
using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Shapes;
using Xunit;

public class ShapeEditingTests
{
    /// <summary>
    /// Presses at a point of the view of PointerTests' window (at 96 DPI a point is 4/3 of a pixel),
    /// moves halfway and releases at another.
    /// </summary>
    private static async Task DragAsync(PointerTests.Host host, int x, int y, int toX, int toY)
    {
        await host.Pointer.Dispatch(PointerTests.Point(UiJob.PointerKind.Dispatch, x, y));
        // The move goes to the midpoint, so every drag passes through a Post before the release.
        // Equal start and end points make a plain click.
        await host.Pointer.Post(PointerTests.Point(UiJob.PointerKind.Post, (x + toX) / 2, (y + toY) / 2));
        await host.Pointer.Raise(PointerTests.Point(UiJob.PointerKind.Raise, toX, toY));
    }

    /// <summary>
    /// Casts the views' active target to WorksheetTarget so the selection name can be read.
    /// </summary>
    private static WorksheetTarget View(PointerTests.Host host) => (WorksheetTarget)host.Window.Views.GetActiveTarget();

    private static (double, double, double, double) Bounds(IShape shape) => (shape.Left, shape.Top, shape.Width, shape.Height);

    [Fact]
    public async Task ClickingAShapeSelectsItAndNamesItAndABlankClickLeavesIt()
    {
        PointerTests.Host host = await PointerTests.Host.OpenAsync();
        IShape rectangle = host.Sheet.Shapes.AddShape(AutoShapeType.Rectangle, 30, 30, 60, 60);

        // The point 80,80 lies inside the rectangle's pixels 40 to 120. Pressing and releasing
        // there selects it without moving it.
        await DragAsync(host, 80, 80, 80, 80);
        Assert.Same(rectangle, host.Window.Window.ShapeRange()[0]);
        Assert.Equal("Rectangle 1", View(host).GetSelectionName());
        Assert.Equal((30.0, 30.0, 60.0, 60.0), Bounds(rectangle));

        // The point 300,300 misses every shape, so the window's shape range becomes null.
        await DragAsync(host, 300, 300, 300, 300);
        Assert.Null(host.Window.Window.ShapeRange());
    }

    [Fact]
    public async Task DraggingAShapeMovesItByThePixelsAndKeepsItOnTheSheet()
    {
        PointerTests.Host host = await PointerTests.Host.OpenAsync();
        IShape rectangle = host.Sheet.Shapes.AddShape(AutoShapeType.Rectangle, 30, 30, 60, 60);

        // 30 and 15 pixels are 22.5 and 11.25 points.
        await DragAsync(host, 80, 80, 110, 95);
        Assert.Equal((52.5, 41.25, 60.0, 60.0), Bounds(rectangle));

        // Its left edge is 70 pixels in: a drag of 200 to the left stops at the sheet's edge.
        await DragAsync(host, 100, 90, -100, 90);
        Assert.Equal((0.0, 41.25, 60.0, 60.0), Bounds(rectangle));
    }

    [Fact]
    public async Task DraggingACornerResizesAndPastTheOppositeCornerFlips()
    {
        PointerTests.Host host = await PointerTests.Host.OpenAsync();
        IShape rectangle = host.Sheet.Shapes.AddShape(AutoShapeType.Rectangle, 30, 30, 60, 60);
        // A click first selects the rectangle, so that the next drag can grab its corner handle.
        await DragAsync(host, 80, 80, 80, 80);

        // The bottom right corner is at 120, 120 pixels.
        await DragAsync(host, 120, 120, 150, 130);
        // The corner moved 30 and 10 pixels, which are 22.5 and 7.5 points. The 60 by 60 box
        // becomes 82.5 by 67.5 while the top left stays at 30,30.
        Assert.Equal((30.0, 30.0, 82.5, 67.5), Bounds(rectangle));
        Assert.False(rectangle.HorizontalFlip);

        // The opposite corner is at 40,40 pixels. Dragging past it to 0,0 leaves a box from 0 to
        // 40 pixels, 0 to 30 points, turned over on both axes.
        await DragAsync(host, 150, 130, 0, 0);
        Assert.Equal((0.0, 0.0, 30.0, 30.0), Bounds(rectangle));
        Assert.True(rectangle.HorizontalFlip && rectangle.VerticalFlip);
    }

    [Fact]
    public async Task OnAProtectedSheetOnlyAnUnlockedShapeMoves()
    {
        PointerTests.Host host = await PointerTests.Host.OpenAsync();
        IShape locked = host.Sheet.Shapes.AddShape(AutoShapeType.Rectangle, 30, 30, 60, 60);
        IShape unlocked = host.Sheet.Shapes.AddShape(AutoShapeType.Oval, 150, 30, 60, 60);
        unlocked.Locked = false;
        host.Sheet.Protect(null);

        // The same 30 pixel drag is applied to each shape. The locked rectangle stays at 30, while
        // the oval, at 150 points or pixels 200 to 280, moves 22.5 points to 172.5.
        await DragAsync(host, 80, 80, 110, 80);
        Assert.Equal(30.0, locked.Left);
        await DragAsync(host, 240, 80, 270, 80);
        Assert.Equal(172.5, unlocked.Left);
    }

    [Fact]
    public async Task ClickingAChartShapeGivesItsChartView()
    {
        PointerTests.Host host = await PointerTests.Host.OpenAsync();
        host.Sheet.Shapes.AddShape(AutoShapeType.Rectangle, 30, 30, 60, 60);
        IShape chart = host.Sheet.Shapes.AddChart(150, 30, 90, 60);

        // The chart covers pixels 200 to 320 across and 40 to 120 down, so 250,80 hits it.
        await DragAsync(host, 250, 80, 250, 80);
        Assert.Same(chart, host.Window.Window.ShapeRange()[0]);
        var shapes = (IShapeViewHost)host.Window.Window.GetShapeController();
        // GetChartView takes a shape index. Index 1 is the chart and yields its ChartView; index 0
        // is the rectangle and yields null.
        ChartView view = Assert.IsType<ChartView>(shapes.GetChartView(host.Window.Session.Job, 1));
        Assert.Same(chart, view.GetItem().GetShape());
        Assert.Null(shapes.GetChartView(host.Window.Session.Job, 0));
    }

    [Fact]
    public async Task FormControlsWriteTheirLinkedCellsUndoablyOrKeepTheirValue()
    {
        PointerTests.Host host = await PointerTests.Host.OpenAsync();
        TestSession s = host.Window.Session;
        IShape list = host.Sheet.Shapes.AddFormControl(FormControlType.ListBox, 30, 30, 60, 60);
        IShape bar = host.Sheet.Shapes.AddFormControl(FormControlType.ScrollBar, 150, 30, 20, 60);
        // Only the list box is linked for now; the scroll bar gets its cell later.
        list.ControlFormat.LinkedCell = "C3";
        var controls = new ControlHost(host.Window.Views);
        // The layer is read from the worksheet view and used to find each control's item, which
        // the TestControlViews wrap.
        ShapeItem.Layer layer = ((IShapeViewHost)View(host)).GetChartView(host.Window.Session.Job, 0).GetLayer();
        var listView = new TestControlView(controls, layer.FindItem(list));
        var barView = new TestControlView(controls, layer.FindItem(bar));

        // Choosing index 2 writes 2 into the linked C3 as an undoable step. Undoing clears C3 and
        // puts the list back at index 0.
        await listView.SetListIndex(host.Window.Session.Job, 2);
        Assert.Equal(2.0, s["C3"].Value);
        Assert.Equal(2, listView.GetListIndex());
        await s.Commands.UndoAsync(s.Job);
        Assert.Null(s["C3"].Value);
        Assert.Equal(0, listView.GetListIndex());

        // With no linked cell, the bar keeps 30 itself and records nothing to undo.
        await barView.SetValue(host.Window.Session.Job, 30);
        Assert.Equal(30.0, barView.GetValue());
        Assert.False(s.Commands.UndoEnabled);
        bar.ControlFormat.LinkedCell = "D4";
        // Once linked to D4, a value of 250 is written as 100, so the bar's value is held to 100
        // at most.
        await barView.SetValue(host.Window.Session.Job, 250);
        Assert.Equal(100.0, s["D4"].Value);
    }
}

/// <summary>
/// The host's editor of a worksheet's shapes and its selection controller: they make the host's key
/// handler of selected shapes and the library's pointer states.
/// </summary>
internal sealed class TestShapeEditor : ShapeEditorBase
{
    internal TestShapeEditor(SheetCommandBase host, IShapeViewHost sheet) : base(host, sheet) { }
    /// <summary>
    /// The controller gets the same host, with this editor as its owner.
    /// </summary>
    internal override ShapeSelectionController CreateShapeCache() => new TestShapeController(GetHost(), this);
}

internal sealed class TestShapeController : ShapeSelectionController
{
    internal TestShapeController(SheetCommandBase context, IShapeEditor owner) : base(context, owner) { }
    /// <summary>
    /// Picks the key handler, both bound to the sheet view. WorksheetShapeKeys is used when the
    /// active target is a TestSheetView with WorksheetShapeKeys set, and ShapeKeys otherwise.
    /// </summary>
    internal override Client CreateShapeState() => GetContext().GetActiveTarget() is TestSheetView { WorksheetShapeKeys: true }
        ? new KeyboardTests.WorksheetShapeKeys(GetSheetView()) : new KeyboardTests.ShapeKeys(GetSheetView());
    /// <summary>
    /// Every state kind gets a ShapeDragState, which is told the kind.
    /// </summary>
    internal override PointerState CreateState(ShapeStateKind kind) => new ShapeDragState(this, kind);
    /// <summary>
    /// A chart's shapes get a nested editor with this controller as its sheet.
    /// </summary>
    internal override ShapeEditorBase CreateChartShapeEditor() => new TestShapeEditor(GetContext(), this);
}

/// <summary>
/// The host's control of a form control, which shows the state it is given.
/// </summary>
internal sealed class TestControlView : FormControlView
{
    /// <summary>
    /// Null until SetState is first called, then the last state given.
    /// </summary>
    internal ViewState State;
    internal TestControlView(ControlHost owner, ShapeItem entry) : base(owner, entry, entry.GetId()) { }
    internal override void SetState(ViewState state) => State = state;
}
