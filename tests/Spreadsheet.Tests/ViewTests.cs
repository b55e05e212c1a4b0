/*
 * Tests how the host's views of a workbook window choose a view for the active sheet, track
 * invalidation and the viewport, and place, zoom and scroll a chart sheet. Host opens a window for
 * the session workbook and attaches TestViews, whose factory methods create TestSheetView,
 * TestChartView or TestPlaceholder as the active sheet requires. It paints through RecordingCanvas
 * so tests can compare what was drawn. Each test changes the workbook, runs the window's queued
 * jobs, and then paints or reads the pending invalidation.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Charts;
using SpreadsheetGear.Shapes;
using Xunit;
using RenderContext = Canvas;

public class ViewTests
{
    /// <summary>
    /// A window as the host makes it: the controller's window for the workbook, the host's views
    /// over it, a viewport of 800 by 600 pixels and a canvas at 96 DPI that records what is painted.
    /// </summary>
    internal sealed class Host
    {
        internal readonly TestSession Session = new TestSession();
        internal readonly RecordingCanvas Canvas = new RecordingCanvas();
        internal WorkbookWindow Window;
        internal TestViews Views;

        /// <summary>
        /// The views need the window before they attach, and the viewport is set before the queued
        /// jobs run and the first paint, so every test starts from a window already painted at the
        /// given size.
        /// </summary>
        internal static async Task<Host> OpenAsync(int width = 800, int height = 600)
        {
            var host = new Host();
            host.Window = await host.Session.Closer.ApplyResultAsync(host.Session.Job, host.Session.Workbook, true);
            host.Views = new TestViews(host.Window);
            host.Window.Attach(host.Views, null);
            host.Views.SetViewport(new PixelRect(0, 0, width, height));
            await host.Window.RunJobsAsync();
            await host.PaintAsync();
            return host;
        }

        /// <summary>
        /// GetOptions is called on every access rather than cached, so each read reflects the
        /// invalidation pending at that moment.
        /// </summary>
        internal InvalidationState Options => Views.GetOptions();

        internal Task PaintAsync() => Window.DrawAsync(Session.Job, Canvas);

        /// <summary>
        /// The sheet is selected and the window's jobs run before the active target is checked;
        /// Assert.IsType then requires it to be exactly T.
        /// </summary>
        internal async Task<T> ShowAsync<T>(ISheet sheet) where T : SheetView
        {
            sheet.Select();
            await Window.RunJobsAsync();
            return Assert.IsType<T>(Views.GetActiveTarget());
        }

        /// <summary>
        /// Adds a chart sheet to the session workbook, sizes its chart in points and sets whether
        /// it sizes with the window, then shows it. At the canvas's 96 DPI a point is 4/3 of a
        /// pixel, so 300 by 150 points become 400 by 200 pixels.
        /// </summary>
        internal async Task<ChartSheetView> ShowChartAsync(double width, double height, bool sizeWithWindow = false)
        {
            var sheet = (ChartWindowHost)((StreamingWorkbook)Session.Workbook).AddSheet(SheetType.Chart);
            ((ChartImpl)sheet.Chart).SetChartSize(width, height);
            sheet.Window.SetSizeWithWindow(sizeWithWindow);
            return await ShowAsync<TestChartView>(sheet);
        }
    }

    [Fact]
    public async Task ChangesInvalidateTheSmallestArea()
    {
        Host host = await Host.OpenAsync();
        IWorksheet sheet = host.Session.Sheet;

        // Rows and columns come back zero-based: B2:C3 is rows 1 to 2 and columns 1 to 2. A value
        // change marks only those cells, not the layout or any overlay.
        sheet.Cells["B2:C3"].Value = 5.0;
        CellRange cells = host.Options.GetCells();
        Assert.Equal(new[] { 1, 1, 2, 2 }, new[] { cells.GetRow1(), cells.GetColumn1(), cells.GetRow2(), cells.GetColumn2() });
        Assert.True(host.Options.Has(InvalidateFlags.Cells));
        Assert.False(host.Options.Has(InvalidateFlags.Layout));
        Assert.Equal(OverlayFlags.None, host.Options.GetOverlays());

        // Painting between steps lets each following check see only the change made after it; once
        // the chart is added, the picture overlay is pending and no cell range is.
        await host.PaintAsync();
        IChart chart = sheet.Shapes.AddChart(10, 10, 200, 100).Chart;
        Assert.Equal(OverlayFlags.Pictures, host.Options.GetOverlays());
        Assert.Null(host.Options.GetCells());

        await host.PaintAsync();
        ((ChartImpl)chart).SetChartSize(300, 200);
        Assert.Equal(ChartParts.Series | ChartParts.PlotArea | ChartParts.ChartArea, host.Options.GetChartParts());
        Assert.Equal(OverlayFlags.None, host.Options.GetOverlays());

        await host.PaintAsync();
        // Adding a worksheet is reported as a layout change, with no cell or chart invalidation.
        host.Session.Workbook.Worksheets.Add();
        Assert.True(host.Options.Has(InvalidateFlags.Layout));
        Assert.False(host.Options.Has(InvalidateFlags.Cells));
        Assert.Equal(ChartParts.None, host.Options.GetChartParts());
    }

    [Fact]
    public async Task ActivatingAChartSheetSwitchesTheTarget()
    {
        Host host = await Host.OpenAsync();
        Assert.IsType<TestSheetView>(host.Views.GetActiveTarget());

        // While a chart sheet is active, the views have no sheet target; switching back makes the
        // worksheet view the sheet target again and leaves the chart view without a source.
        ChartSheetView chartView = await host.ShowChartAsync(300, 200);
        Assert.Equal("Chart1", chartView.Source().GetSheet().Name);
        Assert.Null(host.Views.GetSheetTarget());

        var sheetView = await host.ShowAsync<TestSheetView>(host.Session.Sheet);
        Assert.Same(sheetView, host.Views.GetSheetTarget());
        Assert.Null(chartView.Source());
    }

    [Fact]
    public async Task ViewportFollowsTheView()
    {
        Host host = await Host.OpenAsync();
        // Right and bottom are derived from the rectangle: 10 + 640 = 650 and 20 + 480 = 500.
        // Moving the viewport asks for a full repaint.
        host.Views.SetViewport(new PixelRect(10, 20, 640, 480));

        Assert.Equal(new[] { 10, 20, 640, 480, 650, 500 }, new[] { host.Views.GetViewportLeft(), host.Views.GetViewportTop(), host.Views.GetViewportWidth(), host.Views.GetViewportHeight(), host.Views.GetViewportRight(), host.Views.GetViewportBottom() });
        Assert.Equal(RepaintFlags.All, host.Options.GetRepaint());
    }

    [Fact]
    public async Task PlaceholderPaintsWhyASheetIsNotShown()
    {
        Host host = await Host.OpenAsync();
        // A dialog sheet is shown by the placeholder, which paints a single line of text giving
        // the reason.
        PlainSheet dialog = ((StreamingWorkbook)host.Session.Workbook).AddSheet(SheetType.DialogSheet);
        await host.ShowAsync<TestPlaceholder>(dialog);

        await host.PaintAsync();
        Assert.Equal("Dialog Sheet Not Supported", Assert.Single(host.Canvas.Texts));
    }

    [Fact]
    public async Task ChartSheetViewCentresASmallChartWithinItsMargin()
    {
        Host host = await Host.OpenAsync();
        await host.ShowChartAsync(300, 150);

        await host.PaintAsync();
        // 300 by 150 points are 400 by 200 pixels; with 32 pixels of margin on each side the chart
        // takes 464 by 264 of the 800 by 600 view.
        Assert.Equal((200, 200, 400, 200), Assert.Single(host.Canvas.Charts));
    }

    [Fact]
    public async Task ChartSheetViewZoomsToFitWhenTheWindowSaysSo()
    {
        // The view is 480 by 540 pixels, and a 720 by 540 point chart is 960 by 720 pixels.
        // Without size-with-window the zoom stays 100; with it the zoom is 50, which makes the
        // chart 480 pixels wide, the viewport's width. A 36 by 36 point chart, 48 pixels square,
        // gets zoom 200.
        Host host = await Host.OpenAsync(480, 540);
        await host.ShowChartAsync(720, 540);
        Assert.Equal(100, WindowOf(host).ZoomLevel);

        await host.ShowChartAsync(720, 540, true);
        Assert.Equal(50, WindowOf(host).ZoomLevel);

        await host.ShowChartAsync(36, 36, true);
        Assert.Equal(200, WindowOf(host).ZoomLevel);
    }

    private static RangeAdapter.WorksheetWindowInfo WindowOf(Host host) => ((ChartWindowHost)host.Session.Workbook.ActiveSheet).Window;

    [Fact]
    public async Task ChartSheetViewScrollsALargeChartByPageAndLine()
    {
        Host host = await Host.OpenAsync();
        // 900 by 600 points are 1200 by 800 pixels, larger than the 800 by 600 view, so the chart
        // is drawn from the view's corner with no centring.
        ChartSheetView view = await host.ShowChartAsync(900, 600);
        await host.PaintAsync();
        Assert.Equal((0, 0, 1200, 800), host.Canvas.Charts[0]);

        // The first argument picks the direction: false moves x and true moves y, as the recorded
        // positions show. These two forward scrolls leave the chart 50 pixels left and 30 pixels
        // up.
        Assert.True(view.Scroll(false, RefreshMode.Forward, true, 1));
        Assert.True(view.Scroll(true, RefreshMode.Forward, false, 3));
        await host.PaintAsync();
        Assert.Equal((-50, -30, 1200, 800), host.Canvas.Charts[1]);

        // An absolute scroll to 1000 ends at 432 pixels, which equals the 1200-pixel chart plus a
        // 32-pixel margin less the 800-pixel view. A further forward scroll then reports false.
        Assert.True(view.Scroll(false, RefreshMode.Absolute, false, 1000));
        Assert.False(view.Scroll(false, RefreshMode.Forward, false, 1));
        await host.PaintAsync();
        Assert.Equal((-432, -30, 1200, 800), host.Canvas.Charts[2]);
    }

    [Fact]
    public async Task ChartSheetViewRunsItsAsyncBodies()
    {
        Host host = await Host.OpenAsync();
        ChartSheetView view = await host.ShowChartAsync(300, 200);
        // TestChartView's hit tests always answer HitResult.None, so resolving the value yields
        // that same instance; protecting the chart sheet's contents then makes it refuse editing.
        Assert.Same(HitResult.None, await view.ResolveValueAsync(host.Session.Job));

        ((ChartWindowHost)host.Session.Workbook.ActiveSheet).ProtectContents = true;
        Assert.False(await ((IShapeViewHost)view).CanEditAsync(host.Session.Job, null));
    }

    [Fact]
    public async Task ChartSheetViewNamesTheSelectedElement()
    {
        Host host = await Host.OpenAsync();
        ChartSheetView view = await host.ShowChartAsync(300, 200);
        Assert.Equal("Chart Area", view.GetSelectionName());
    }
}

/// <summary>
/// The host's views of a window.
/// </summary>
internal sealed class TestViews : SheetCommandBase
{
    /// <summary>
    /// Each Create method supplies the view for one kind of sheet: worksheets get TestSheetView,
    /// chart sheets TestChartView, and others, such as the dialog sheet in
    /// PlaceholderPaintsWhyASheetIsNotShown, TestPlaceholder. CreateAction returns a new
    /// RecordingCanvas, separate from the one Host paints with.
    /// </summary>
    internal TestViews(CellFormat window) : base(window) { }
    internal override Canvas CreateAction() => new RecordingCanvas();
    protected override SheetView CreateChartTarget() => new TestChartView(this);
    protected override SheetView CreateWorkbookTarget() => new TestPlaceholder(this);
    protected override SheetView CreateSheetTarget() => new TestSheetView(this);
}

internal sealed class TestSheetView : WorksheetTarget
{
    internal TestSheetView(SheetCommandBase host) : base(host) { }
    /// <summary>
    /// Dirtiness and invalidation go through the active range, and Refresh invalidates everything;
    /// rendering, layout and drawing are empty here.
    /// </summary>
    internal override IWorksheetWindowInfo GetWorksheetWindowInfo() => ((IWorksheet)ActiveSheet()).WindowInfo;
    internal override bool IsDirty() => ActiveRange().IsPending();
    internal override void Render(RenderContext context) { }
    internal override ScrollBarManager CreateHitTester() => new TestPaneLayout(Host().GetContext().GetScrollLayout());
    internal override void Refresh() => InvalidateAll();
    internal override void Layout(RenderArgs args) { }
    internal override Task DrawAsync(UiJob job, RenderArgs args, bool fullRedraw) => Task.CompletedTask;
    internal override void Invalidate(RepaintFlags flags) => ActiveRange().Invalidate(flags);
    internal override Task CommitAsync(UiJob job) => Style().CommitAsync(job);
    internal override Client CreateDefaultResult() => new KeyboardTests.GridKeys(Host().GetContext());
    // Whether the keys of selected shapes go to the worksheet's handler of them (WorksheetShapeKeyHandler), else ShapeKeyHandler.
    internal bool WorksheetShapeKeys;
    internal override ShapeEditorBase CreateShapeEditor() => new TestShapeEditor(Host(), this);
}

internal sealed class TestChartView : ChartSheetView
{
    /// <summary>
    /// Both hit tests answer HitResult.None, there is no scroll-bar manager, and the key handler
    /// task completes with null.
    /// </summary>
    internal TestChartView(SheetCommandBase host) : base(host) { }
    internal override ShapeTarget CreateDefaultTarget() => new ChartElementHandler(this);
    internal override ShapeEditorBase CreateSheetState() => new TestShapeEditor(Host(), this);
    internal override HitResult HitTestPoint(HitTesting.Location location, IShape shape) => HitResult.None;
    internal override HitResult HitTestBounds(HitTesting.Location location, IShape shape) => HitResult.None;
    internal override void Render(RenderContext context) { }
    internal override ScrollBarManager CreateHitTester() => null;
    internal override Task<Client> GetKeyHandlerAsync(UiJob job) => Task.FromResult<Client>(null);
}

internal sealed class TestPlaceholder : AsyncValueReader
{
    /// <summary>
    /// The placeholder's keys go to KeyboardTests.SimpleKeys, it has no pointer state, and Refresh
    /// invalidates the whole view.
    /// </summary>
    internal TestPlaceholder(SheetCommandBase host) : base(host) { }
    internal override Client CreateDefaultResult() => new KeyboardTests.SimpleKeys(Host().GetContext());
    internal override PointerState CreateDefaultState() => null;
    internal override void Render(RenderContext context) { }
    internal override ScrollBarManager CreateHitTester() => new EmptyScrollLayout(Host().GetContext().GetScrollLayout());
    internal override void Refresh() => InvalidateAll();
}

/// <summary>
/// The host's canvas at 96 DPI: records the texts and the charts drawn, in view coordinates.
/// </summary>
internal sealed class RecordingCanvas : Canvas
{
    /// <summary>
    /// Texts collects every string passed to DrawText and Charts every rectangle passed to
    /// DrawChart; x and y hold the offset built up by Translate, which SaveState snapshots and
    /// RestoreState puts back.
    /// </summary>
    internal readonly List<string> Texts = new List<string>();
    internal readonly List<(int, int, int, int)> Charts = new List<(int, int, int, int)>();
    private double x, y;

    private sealed class Device : DeviceContext
    {
        internal override double DpiX() => 96;
        internal override double DpiY() => 96;
    }

    private sealed class Brush : CanvasBrush { }

    private sealed class Saved : CanvasState
    {
        internal double X, Y;
    }

    internal override DeviceContext GetDeviceContext() => new Device();
    internal override void SetBackground(IRenderable background) { }
    internal override CanvasState SaveState(StateParts parts) => new Saved { X = x, Y = y };
    internal override void RestoreState(CanvasState state) { x = ((Saved)state).X; y = ((Saved)state).Y; }
    internal override void Translate(double dx, double dy) { x += dx; y += dy; }
    internal override CanvasBrush GetSystemBrush(SystemColor color) => new Brush();
    internal override void Prepare() { }
    internal override void FillRectangle(PixelRect bounds, CanvasBrush brush) { }
    /// <summary>
    /// Text is measured at 7 pixels per character and 16 pixels high, so "Dialog Sheet Not
    /// Supported", 26 characters, measures 182 by 16.
    /// </summary>
    internal override PixelRect MeasureText(TextPainter painter) => new PixelRect(0, 0, painter.GetText().Length * 7, 16);
    internal override void DrawText(TextPainter painter, int left, int top) => Texts.Add(painter.GetText());
    /// <summary>
    /// The chart's left and top are shifted by the current translation, truncated to whole pixels,
    /// so Charts holds view coordinates.
    /// </summary>
    internal override void DrawChart(IChart chart, PixelRect bounds) => Charts.Add(((int)x + bounds.Left(), (int)y + bounds.Top(), bounds.Width(), bounds.Height()));

    // ---- What the grid's elements paint, recorded by kind: shade, frame, dashed, rectangle, line, image.
    internal readonly List<(string, int, int, int, int)> Drawn = new List<(string, int, int, int, int)>();
    private readonly Saved current = new Saved();
    /// <summary>
    /// Scale is a percentage, 100 until SetScale changes it.
    /// </summary>
    private int scale = 100;
    private sealed class Pen : CanvasPen { }
    private sealed class Image : DrawingImage { }
    private void Draw(string kind, PixelRect r) => Drawn.Add((kind, r.Left(), r.Top(), r.Width(), r.Height()));
    internal override CanvasState State() => current;
    internal override int Scale() => scale;
    internal override void SetScale(int percent) => scale = percent;
    internal override bool IsVisible(PixelRect bounds) => true;
    internal override void PushClip(PixelRect bounds) { }
    internal override void PopClip() { }
    internal override CanvasPen GetPen(PenKind kind) => new Pen();
    internal override CanvasPen GetColorPen(Color color) => new Pen();
    internal override CanvasBrush GetAccentBrush(AccentColor color) => new Brush();
    internal override DrawingImage GetImage(ImageKind kind) => new Image();
    internal override void DrawRectangle(CanvasPen pen, PixelRect bounds) => Draw("rectangle", bounds);
    /// <summary>
    /// A line is stored as the rectangle PixelRect.FromLTRB builds from its two end points.
    /// </summary>
    internal override void DrawLine(CanvasPen pen, int x1, int y1, int x2, int y2) => Draw("line", PixelRect.FromLTRB(x1, y1, x2, y2));
    internal override void DrawImage(DrawingImage image, CanvasPen pen, PixelRect bounds) => Draw("image", bounds);
    internal override void DrawFrame(PixelRect bounds, CanvasBrush brush) => Draw("frame", bounds);
    /// <summary>
    /// A frame drawn with one brush is recorded as "frame", and one drawn with an alternate second
    /// brush as "dashed".
    /// </summary>
    internal override void DrawFrame(PixelRect bounds, CanvasBrush brush, CanvasBrush alternate) => Draw("dashed", bounds);
    /// <summary>
    /// A filled path adds one "shade" entry per rectangle it yields, so a single fill can add
    /// several entries.
    /// </summary>
    internal override void FillPath(CanvasBrush brush, CanvasPath path) { foreach (PixelRect r in path.Rectangles()) Draw("shade", r); }
}
