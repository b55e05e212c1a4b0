/*
 * Checks the view's pointer trackers through PointerTests' host: the fill handle, column header
 * edges, chart element clicks, chart panning, the sheet job runner and touch selection handles.
 * Pointer events come from At, which gives both twips and pixels, and DragAsync holds the Ctrl and
 * Shift flags through the press, move and release. Cells here are 64 pixels wide and 20 high, with
 * the column headers above them at negative y. So A1:A2 ends at 64,40 and y 95 falls in row 5. Pan
 * and Reset are minimal argument objects for ViewAxisController that report themselves completed
 * and keep their Handled flag.
 */
using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Commands;
using Xunit;
using Host = PointerTests.Host;

public class TrackerTests
{
    /// <summary>
    /// Presses at a point, moves to another and releases there.
    /// </summary>
    private static async Task DragAsync(Host host, int x1, int y1, int x2, int y2, bool ctrl = false, bool shift = false)
    {
        await host.Pointer.Dispatch(At(UiJob.PointerKind.Dispatch, x1, y1, ctrl, shift));
        await host.Pointer.Post(At(UiJob.PointerKind.Post, x2, y2, ctrl, shift));
        await host.Pointer.Raise(At(UiJob.PointerKind.Raise, x2, y2, ctrl, shift));
    }

    /// <summary>
    /// A pointer event as the host sends it: device-independent twips and the view's pixels.
    /// </summary>
    private static PointerInput At(UiJob.PointerKind kind, int x, int y, bool ctrl = false, bool shift = false, int clicks = 1, PointerMode mode = PointerMode.Active) =>
        new PointerInput(PointerButton.Left, mode, kind, clicks, x * 15, y * 15, x, y, 0, true, ctrl, false, shift);

    private static async Task<Host> NumbersAsync()
    {
        Host host = await Host.OpenAsync();
        host.Sheet.Cells["A1"].Value = 1.0;
        host.Sheet.Cells["A2"].Value = 2.0;
        host.Sheet.Cells["A3"].Value = "x";
        host.Sheet.Cells["A1:A2"].Select();
        return host;
    }

    /// <summary>
    /// A3 to A6: the three cells a drag down from A1:A2 to A5 writes into, plus one below.
    /// </summary>
    private static object[] Column(Host host) => new[] { host.Sheet.Cells["A3"].Value, host.Sheet.Cells["A4"].Value, host.Sheet.Cells["A5"].Value, host.Sheet.Cells["A6"].Value };

    [Fact]
    public async Task DraggingTheFillHandleDownAutoFillsTheSeriesOrCopiesWithCtrl()
    {
        Host host = await NumbersAsync();
        // The handle is the bottom right corner of A1:A2, at 64,40; the drag ends in A5.
        await host.Pointer.Post(At(UiJob.PointerKind.Post, 63, 39));
        Assert.Equal(TrackerCursor.FillHandle, host.Pointer.Cursor);
        await DragAsync(host, 63, 39, 30, 95);
        // The series 1, 2 continues as 3, 4, 5 down to A5, overwriting the x in A3. A6 stays empty
        // and the selection grows to the filled range.
        Assert.Equal(new object[] { 3.0, 4.0, 5.0, null }, Column(host));
        Assert.Equal("$A$1:$A$5", host.Sheet.WindowInfo.RangeSelection.Address);

        await host.Window.Session.Commands.UndoAsync(host.Window.Session.Job);
        // A1:A2 is selected again for the Ctrl drag, which repeats 1, 2 instead of extending the
        // series, so 1 lands in A3.
        host.Sheet.Cells["A1:A2"].Select();
        await DragAsync(host, 63, 39, 30, 95, ctrl: true);
        Assert.Equal(new object[] { 1.0, 2.0, 1.0, null }, Column(host));
    }

    [Fact]
    public async Task DraggingTheFillHandleWithShiftInsertsCells()
    {
        Host host = await NumbersAsync();
        await host.Pointer.Dispatch(At(UiJob.PointerKind.Dispatch, 63, 39, shift: true));
        await host.Pointer.Post(At(UiJob.PointerKind.Post, 30, 95, shift: true));
        // With Shift held, the drag inserts instead of filling. The cursor shows InsertRows during
        // the move, and the release inserts three cells, pushing the x from A3 down to A6.
        Assert.Equal(TrackerCursor.InsertRows, host.Pointer.Cursor);
        await host.Pointer.Raise(At(UiJob.PointerKind.Raise, 30, 95, shift: true));
        Assert.Equal(new object[] { null, null, null, "x" }, Column(host));
    }

    [Fact]
    public async Task DraggingTheFillHandleOverLockedCellsIsRefused()
    {
        Host host = await NumbersAsync();
        // The empty password still protects the sheet. The refusal message takes the queued OK,
        // and the column is left as it was.
        host.Sheet.Protect("");
        host.Window.Session.Dialogs.Answers.Enqueue(MessageResult.Ok);
        await DragAsync(host, 63, 39, 30, 95);
        Assert.Equal(UiUtility.LockedCellsMessage, Assert.Single(host.Window.Session.Dialogs.Shown));
        Assert.Equal(new object[] { "x", null, null, null }, Column(host));
    }

    [Fact]
    public async Task DraggingAColumnHeaderEdgeSetsTheWidthAndADoubleClickAutofits()
    {
        Host host = await Host.OpenAsync();
        IRange a = host.Sheet.Cells["A1"];
        // Column A's header ends at 64, above the cells; the drag takes the edge to 100.
        await DragAsync(host, 64, -10, 100, -10);
        // Width in characters converts to pixels here as width times 7 plus 5, so an edge at 100
        // pixels means a width of about 13.57.
        Assert.Equal(100, System.Math.Round(a.ColumnWidth * 7 + 5));

        a.Value = "a text much wider than the column";
        // A double click on the edge, now at 100, autofits to the long text, well beyond a width
        // of 20.
        await host.Pointer.Dispatch(At(UiJob.PointerKind.Dispatch, 100, -10, clicks: 2));
        await host.Pointer.Raise(At(UiJob.PointerKind.Raise, 100, -10, clicks: 2));
        Assert.True(a.ColumnWidth > 20);
    }

    [Fact]
    public async Task ColumnHeadersOfAProtectedSheetAreNotResizedWithoutPermission()
    {
        Host host = await Host.OpenAsync();
        host.Sheet.Protect("");
        double width = host.Sheet.Cells["A1"].ColumnWidth;
        // On the protected sheet the same drag leaves the width unchanged.
        await DragAsync(host, 64, -10, 100, -10);
        Assert.Equal(width, host.Sheet.Cells["A1"].ColumnWidth);
    }

    [Fact]
    public async Task ClickingAChartElementSelectsItAndADoubleClickOpensTheExplorerWhenAllowed()
    {
        Host host = await Host.OpenAsync();
        var tools = new MenuTests.TestTools();
        // The tool factory records the name of each tool opened.
        host.Window.Session.Closer.SetToolFactory(tools);
        ChartSheetView view = await host.Window.ShowChartAsync(300, 150);
        view.GetChartModel().HasLegend = true;
        await host.Window.PaintAsync();
        // The chart lies at 200,200 and is 400 by 200: its legend takes the right fifth, from 520.
        await Click(host, 550, 300, 1);
        Assert.Equal(ElementId.Legend, view.GetChartView().GetSelection().GetElementId());

        // With the explorer disallowed, a double click in the plot area only selects it.
        host.Window.Window.AllowChartExplorer = false;
        await Click(host, 350, 300, 2);
        Assert.Empty(tools.Names);
        Assert.Equal(ElementId.PlotArea, view.GetChartView().GetSelection().GetElementId());

        host.Window.Window.AllowChartExplorer = true;
        await Click(host, 350, 300, 2);
        Assert.Equal("ChartExplorer", Assert.Single(tools.Names));
    }

    private static async Task Click(Host host, int x, int y, int clicks)
    {
        await host.Pointer.Dispatch(At(UiJob.PointerKind.Dispatch, x, y, clicks: clicks, mode: PointerMode.Inactive));
        await host.Pointer.Raise(At(UiJob.PointerKind.Raise, x, y, clicks: clicks, mode: PointerMode.Inactive));
    }

    [Fact]
    public async Task APanMovesTheChartAlongItsAxisAndAResetClearsTheLatchedAxes()
    {
        Host host = await Host.OpenAsync();
        ChartSheetView view = await host.Window.ShowChartAsync(900, 600);
        await host.Window.PaintAsync();
        ViewAxisController axes = host.Window.Window.GetAxisController();

        ChartSheetView.ScrollState start = view.GetScrollState();

        // A finger moving left by 30 pixels shows what lies 30 pixels further right.
        await axes.RefreshAxesAsync(host.Window.Session.Job, null, new Pan(new AxisInfo(0, 0, 1), new AxisInfo(-30, 0, 1)));
        Assert.Equal((start.GetHorizontalOffset() + 30, start.GetVerticalOffset()), (view.GetScrollState().GetHorizontalOffset(), view.GetScrollState().GetVerticalOffset()));
        // The pan leaves the controller busy and the window locked until the reset below.
        Assert.Equal((true, false), (axes.get_IsBusy(), axes.get_IsClosed()));
        Assert.True(host.Window.Window.IsLocked());

        // The reset ends the pan: the controller is not busy, the offset is back at its start and
        // the window is unlocked.
        await axes.ResetAsync(host.Window.Session.Job, null, new Reset());
        Assert.Equal((false, false), (axes.get_IsBusy(), axes.get_IsClosed()));
        Assert.Equal(start.GetHorizontalOffset(), view.GetScrollState().GetHorizontalOffset());
        Assert.False(host.Window.Window.IsLocked());
    }

    private sealed class Pan : AxesArgs
    {
        /// <summary>
        /// The positions before and after the move, returned as given.
        /// </summary>
        private readonly AxisInfo from, to;
        private bool handled;
        internal Pan(AxisInfo from, AxisInfo to) { this.from = from; this.to = to; }
        internal override AxisInfo get_OldAxis() => from;
        internal override AxisInfo get_NewAxis() => to;
        internal override bool get_Handled() => handled;
        internal override void set_Handled(bool value) => handled = value;
        internal override bool get_IsRows() => false;
        internal override IRange get_Range() => null;
        internal override void Complete() { }
        /// <summary>
        /// Always reports the request as completed.
        /// </summary>
        internal override RequestStage GetStage() => RequestStage.Completed;
        internal override bool IsRepeatable() => false;
        internal override void Repeat() { }
    }

    private sealed class Reset : ResetArgs
    {
        private bool handled;
        internal override bool get_Handled() => handled;
        internal override void set_Handled(bool value) => handled = value;
        internal override IRange get_Range() => null;
        internal override void Complete() { }
        internal override RequestStage GetStage() => RequestStage.Completed;
    }

    [Fact]
    public async Task TheJobRunnerRunsACommandThroughTheActiveViewsHandler()
    {
        Host host = await Host.OpenAsync();
        host.Sheet.Cells["A1"].Value = 5.0;
        SheetJobRunner runner = host.Window.Window.GetRunner();

        // The command goes through the runner wrapped in a CommandContext. The undo through the
        // session's command manager then restores A1, so the command landed on that manager's undo
        // stack.
        await runner.RunAndCommitAsync(host.Window.Session.Job, new CommandContext(new CommandRange.ClearContents(host.Sheet.Cells["A1"])));
        Assert.Null(host.Sheet.Cells["A1"].Value);
        Assert.True(await host.Window.Session.Commands.UndoAsync(host.Window.Session.Job));
        Assert.Equal(5.0, host.Sheet.Cells["A1"].Value);
    }

    [Fact]
    public async Task DraggingATouchHandleStretchesTheSelection()
    {
        Host host = await Host.OpenAsync();
        // Touch mode gives the selection the handles that the press below grabs.
        host.Pointer.SetMode(InteractionMode.Touch);
        host.Sheet.Cells["B2:C3"].Select();
        var view = (TestSheetView)host.Window.Views.GetActiveTarget();
        view.GetPanes()[0].GetContent().DrawOverlay(host.Window.Canvas);

        // The first handle is centred on the region's bottom right corner, 192,60 grown by 5; five
        // ticks of the timer stretch the selection to the cell under the finger, E7.
        await host.Pointer.Dispatch(At(UiJob.PointerKind.Dispatch, 197, 65));
        for (int i = 0; i < 5; i++)
            await host.Pointer.React(At(UiJob.PointerKind.React, 300, 130));
        Assert.Equal("$B$2:$E$7", host.Sheet.WindowInfo.RangeSelection.Address);
    }
}
