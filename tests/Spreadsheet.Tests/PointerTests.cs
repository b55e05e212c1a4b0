using System.Linq;
using System.Threading.Tasks;
using SpreadsheetGear;
using Xunit;

public class PointerTests
{
    /// <summary>
    /// The views' test window with the host's pointer interaction attached; rows are 20 pixels
    /// high and columns 64 wide.
    /// </summary>
    internal sealed class Host
    {
        internal ViewTests.Host Window;
        internal TestPointer Pointer;

        internal static async Task<Host> OpenAsync()
        {
            var host = new Host { Window = await ViewTests.Host.OpenAsync() };
            host.Pointer = new TestPointer(host.Window.Window);
            host.Window.Window.Attach(host.Pointer);
            return host;
        }

        internal IWorksheet Sheet => Window.Session.Sheet;

        internal RecordingCanvas Canvas => Window.Canvas;

        /// <summary>
        /// The editing panel framed at (100, 100, 400, 200) and edited; its divider starts at its left.
        /// </summary>
        internal EditingPanel EditPanel()
        {
            var panel = (EditingPanel)Window.Window.GetEditingPanel();
            panel.SetSelectionRect(new PixelRect(100, 100, 400, 200));
            panel.SetEditing(true);
            return panel;
        }

        /// <summary>
        /// The renderer of the sheet view's only pane, the view's panes laid out as they are now.
        /// </summary>
        internal SelectionRenderer Renderer()
        {
            var view = (TestSheetView)Window.Views.GetActiveTarget();
            return new SelectionRenderer(view.GetPanes()[0]);
        }
    }

    internal static PointerInput Point(UiJob.PointerKind kind, int x, int y) => new PointerInput(PointerButton.Left, PointerMode.Active, kind, 0, x, y, 0, true, false, false, false);

    private static int Divider(EditingPanel panel) => panel.Layout().Bounds().Right();

    [Fact]
    public async Task PressMoveAndReleaseReachTheStateThatTookThePress()
    {
        Host host = await Host.OpenAsync();
        EditingPanel panel = host.EditPanel();

        // A press beside the panel and the view is taken by no state.
        await host.Pointer.Dispatch(Point(UiJob.PointerKind.Dispatch, 900, 50));
        Assert.False(host.Pointer.IsActive());

        await host.Pointer.Dispatch(Point(UiJob.PointerKind.Dispatch, 100, 150));
        Assert.IsAssignableFrom<SplitterDragState>(host.Pointer.CurrentState());
        Assert.True(host.Pointer.IsMouseCaptured());
        Assert.Equal(1, host.Pointer.Begun);

        await host.Pointer.Post(Point(UiJob.PointerKind.Post, 101, 150));
        Assert.True(panel.GetPrimaryHandle().IsHot());

        PointerInput release = Point(UiJob.PointerKind.Raise, 102, 150);
        await host.Pointer.Raise(release);
        Assert.True(release.Handled);
        Assert.IsType<PassiveState>(host.Pointer.CurrentState());
        Assert.False(host.Pointer.IsMouseCaptured());
        Assert.Equal(1, host.Pointer.Committed);
        Assert.Equal(TrackerCursor.Default, host.Pointer.Cursor);
    }

    [Fact]
    public async Task PressOnACellSelectsItAndADragSelectsTheRange()
    {
        Host host = await Host.OpenAsync();
        await host.Pointer.Dispatch(Point(UiJob.PointerKind.Dispatch, 30, 10));
        await host.Pointer.Post(Point(UiJob.PointerKind.Post, 150, 50));
        await host.Pointer.Raise(Point(UiJob.PointerKind.Raise, 150, 50));
        Assert.Equal("$A$1:$C$3", host.Sheet.WindowInfo.RangeSelection.Address);

        await host.Pointer.Dispatch(Point(UiJob.PointerKind.Dispatch, 220, 90));
        await host.Pointer.Raise(Point(UiJob.PointerKind.Raise, 220, 90));
        Assert.Equal("$D$5", host.Sheet.WindowInfo.RangeSelection.Address);
    }

    [Fact]
    public async Task SplitterTakesTheSplitCursorAndMovesAfterFiveTicks()
    {
        Host host = await Host.OpenAsync();
        EditingPanel panel = host.EditPanel();

        await host.Pointer.Post(Point(UiJob.PointerKind.Post, 101, 150));
        Assert.Equal(TrackerCursor.SplitHandle, host.Pointer.Cursor);

        await Drag(host, 4);
        Assert.Equal(100, Divider(panel));

        await Drag(host, 5);
        Assert.Equal(250, Divider(panel));
    }

    private static async Task Drag(Host host, int ticks)
    {
        await host.Pointer.Dispatch(Point(UiJob.PointerKind.Dispatch, Divider((EditingPanel)host.Window.Window.GetEditingPanel()), 150));
        for (int i = 0; i < ticks; i++)
            await host.Pointer.React(Point(UiJob.PointerKind.React, 250, 150));
        await host.Pointer.Raise(Point(UiJob.PointerKind.Raise, 250, 150));
    }

    [Fact]
    public async Task SelectionOfTwoAreasIsShadedAroundTheActiveCellUnlessProtected()
    {
        Host host = await Host.OpenAsync();
        host.Sheet.Cells["A1:B2,D4:D5"].Select();
        SelectionRenderer renderer = host.Renderer();

        renderer.Paint(host.Canvas);
        // A1 is active: B1 and A2:B2 are left of the first area, each pushed out by a pixel; the
        // active cell is framed two pixels inside.
        Assert.Equal(new[] { ("rectangle", 2, 2, 60, 16), ("shade", 0, 20, 129, 21), ("shade", 64, 0, 65, 21), ("shade", 192, 60, 65, 41) }, host.Canvas.Drawn.OrderBy(d => d));

        host.Canvas.Drawn.Clear();
        host.Sheet.Protect("");
        host.Sheet.EnableSelection = EnableSelection.NoSelection;
        renderer.Paint(host.Canvas);
        Assert.Empty(host.Canvas.Drawn);
    }

    [Fact]
    public async Task TouchSelectionGetsHandlesAndBarsThatMeasureItsRows()
    {
        Host host = await Host.OpenAsync();
        host.Sheet.Cells["B2:C3"].Select();
        host.Sheet.Cells["A3"].RowHeight = 30;
        SelectionRenderer renderer = host.Renderer();
        renderer.DrawOverlay(host.Canvas);
        Assert.Empty(host.Canvas.Drawn);

        host.Pointer.SetMode(InteractionMode.Touch);
        renderer.DrawOverlay(host.Canvas);
        Assert.Equal(2, host.Canvas.Drawn.Count(d => d.Item1 == "image"));
        Assert.Equal(4, host.Canvas.Drawn.Count(d => d.Item1 == "line"));

        // The region (64, 20, 128, 60) grows by 5 in touch mode; the first handle is centred on its
        // bottom right corner and takes a finger within 10 pixels of its 14.
        ResultLoader handles = renderer.GetHitTester();
        Assert.Equal(TouchHandle.Left, handles.HitTestHandles(207, 85));
        Assert.Equal(TouchHandle.Top, handles.HitTestHandles(59, 15));
        Assert.False(handles.HitTest(400, 400, renderer.GetDevice().GetTextMetrics()));

        var state = new LoadState(host.Pointer);
        RenderResult rows = await handles.LoadAsync(host.Window.Session.Job, 1, 1, false, state);
        Assert.Equal(new[] { 20, 40 }, rows.Sizes());
        Assert.Equal((15, 1), (state.Index(), state.RowOffset));
    }
}

/// <summary>
/// The host's pointer interaction: it records the cursor asked for and the starts and ends of its
/// drag timer.
/// </summary>
internal sealed class TestPointer : GridInteraction
{
    internal TrackerCursor Cursor;
    internal int Begun;
    internal int Committed;

    internal TestPointer(CellFormat window) : base(window) { }
    internal override void SetState(TrackerCursor cursor) => Cursor = cursor;
    internal override void OnBegin() => Begun++;
    internal override void OnCommitBegin() => Committed++;
    internal override void OnUpdate() { }
    internal override void OnCommitUpdate() { }
}
