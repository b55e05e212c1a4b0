/*
 * Hosts a chart sheet in the sheet view. It places the chart in a frame sized to the chart, with a
 * margin around it, and centres the frame in the viewport. When the frame is larger than the
 * viewport it scrolls instead, and it fits the zoom to the window when the sheet sizes with the
 * window. Layout recomputes the frame only while its bounds are unset, so Scroll, Refresh and
 * Attach clear them with ResetFrame and then invalidate. ScrollState holds the per-axis offset and
 * range that Layout and Scroll share. The chart view is created on first use, and the class hosts
 * it and shape editing, converting between chart and view coordinates through the frame's top-left
 * corner.
 */
using LayoutChange = InvalidateFlags;
using ResolvedValue = HitResult;
using SelectionInfo = ShapeSelectionController;
using SheetState = ShapeEditorBase;
using ViewChange = InvalidateFlags;

internal abstract partial class ChartSheetView : SheetView, IChartViewHost, IShapeViewHost {
    /// <summary>
    /// Chart bounds in view pixels; PixelRect.Unset means the next Layout must recompute them.
    /// </summary>
    private readonly ChartFrame frame;
    /// <summary>
    /// Created on first use by EnsureChartView; members that read the field directly, such as
    /// CancelEdit and the shape host's GetChartView, see null until then.
    /// </summary>
    private ChartView chartView;
    private BackgroundRenderer background;
    private ShapeTarget defaultTarget;
    private ShapeTarget executionTarget;
    /// <summary>
    /// Value-type field, so Layout and Scroll update it in place through the field; its offsets
    /// start at 0, not the -1 "no offset" marker, until Reset runs, which Attach does.
    /// </summary>
    private ChartSheetView.ScrollState scrollState;
    /// <summary>
    /// Margin kept on every side of the chart; 480 twips is a third of an inch, 32 pixels at 96
    /// DPI.
    /// </summary>
    private const int MarginTwips = 480;
    /// <summary>
    /// Zoom and size-with-window values seen by the previous layout; a change in either makes
    /// Layout move the scroll offsets to the margin.
    /// </summary>
    private bool lastSizeWithWindow;
    private int lastZoom;
    internal abstract ShapeTarget CreateDefaultTarget();
    internal abstract HitResult HitTestPoint(HitTesting.Location location, SpreadsheetGear.Shapes.IShape shape);
    internal abstract HitResult HitTestBounds(HitTesting.Location location, SpreadsheetGear.Shapes.IShape shape);
    /// <summary>
    /// CreateDefaultTarget is abstract, so a derived override runs here before the derived
    /// constructor's body has run.
    /// </summary>
    internal ChartSheetView(SheetCommandBase command) : base(command) {
        background = new BackgroundRenderer();
        frame = new ChartFrame();
        sheetState = CreateSheetState();
        defaultTarget = CreateDefaultTarget();
        executionTarget = new ExecutionShapeTarget(base.Execution(), false);
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal SheetState GetSheetState() {
        return sheetState;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal override SpreadsheetGear.IWorksheetWindowInfo GetWorksheetWindowInfo() {
        return WindowInfo();
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal bool HasValidLayout() {
        return this.GetFrameBounds().IsUnset();
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal override bool IsDirty() {
        // Asks the chart view's change tracker, creating the view if it does not exist yet.
        return EnsureChartView().GetChangeTracker().NeedsRepaint();
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal ChartSheetView.ScrollState GetScrollState() {
        return scrollState;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal override string GetStatusText() {
        return "";
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal override string GetSelectionName() {
        if (this.IsChartSelected() || ActiveSheet()) {
            return this.Style().GetDisplayName();
        }
        ElementId elementId;
        if (this.GetSheetState().HasStateChange() && chartView != null) {
            elementId = chartView.GetSelection().GetElementId();
        } else {
            elementId = GetChartElement().GetElementId();
        }
        return TextFormatter.Format(elementId);
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal SelectionInfo Style() {
        return this.GetSheetState().GetShapeCache();
    }
    /// <summary>
    /// Sizes the frame from the chart size in points plus the margin on both sides, then for each
    /// axis either scrolls or centres. Example: chart 600 px wide, margin 32, viewport 500. The
    /// total of 664 exceeds 500, so max is 164 and a fresh offset is 82, the middle; a changed zoom
    /// sets it to 32 instead; left ends at originX + 32 - offset. With a viewport of 800 the axis
    /// is reset and left gains (800 - 664) / 2 = 68.
    /// </summary>
    internal override void Layout(RenderArgs args) {
        if (HasValidLayout()) {
            DeviceContext context = args.GetCanvas().GetDeviceContext();
            ChartImpl.Size chartSize = this.GetChartImpl().GetChartSize();
            int chartWidth = context.PointsToPixelsX(chartSize.Width());
            int chartHeight = context.PointsToPixelsY(chartSize.Height());
            int viewWidth = ViewportWidth();
            int viewHeight = base.ViewportHeight();
            int marginX = context.TwipsToPixelsX(ChartSheetView.MarginTwips);
            int marginY = context.TwipsToPixelsY(ChartSheetView.MarginTwips);
            int totalWidth = chartWidth + marginX * 2;
            int totalHeight = chartHeight + marginY * 2;
            int left = base.ViewportOriginX() + marginX;
            if (totalWidth > viewWidth) {
                scrollState.SetHorizontalMax(totalWidth - viewWidth);
                if (!scrollState.HasHorizontalOffset()) {
                    // The first layout after a reset starts halfway through the range, which
                    // centres the chart.
                    scrollState.SetHorizontalOffset(scrollState.GetHorizontalMax() / 2);
                }
                // Tested after the default so that a zoom or sizing change overrides it, showing
                // the chart's top-left corner at the margin.
                if (lastZoom != WindowInfo().Zoom || this.lastSizeWithWindow != WindowInfo().SizeWithWindow()) {
                    scrollState.SetHorizontalOffset(marginX);
                }
                // Clamps an offset kept from a larger earlier range, for instance after the
                // viewport grew.
                scrollState.SetHorizontalOffset(System.Math.Min(scrollState.GetHorizontalOffset(), scrollState.GetHorizontalMax()));
                left -= scrollState.GetHorizontalOffset();
            } else {
                // The chart fits on this axis, so only the horizontal offset and range are
                // cleared, and a later overflow recentres.
                scrollState.Reset(true, false);
                left += (viewWidth - totalWidth) / 2;
            }
            int top = ViewportTop() + marginY;
            if (totalHeight > viewHeight) {
                scrollState.SetVerticalMax(totalHeight - viewHeight);
                if (!scrollState.HasVerticalOffset()) {
                    scrollState.SetVerticalOffset(scrollState.GetVerticalMax() / 2);
                }
                if (lastZoom != WindowInfo().Zoom || this.lastSizeWithWindow != WindowInfo().SizeWithWindow()) {
                    scrollState.SetVerticalOffset(marginY);
                }
                scrollState.SetVerticalOffset(System.Math.Min(scrollState.GetVerticalOffset(), scrollState.GetVerticalMax()));
                top -= scrollState.GetVerticalOffset();
            } else {
                scrollState.Reset(false, true);
                top += (viewHeight - totalHeight) / 2;
            }
            // Recorded only after both axes are done, so that both run the same change test.
            lastZoom = WindowInfo().Zoom;
            this.lastSizeWithWindow = WindowInfo().SizeWithWindow();
            int right = left + chartWidth;
            int bottom = top + chartHeight;
            PixelRect bounds = PixelRect.FromLTRB(left, top, right, bottom);
            frame.SetBounds(bounds);
            // The chart view is sized to the frame, not the viewport; DrawAsync shifts its drawing
            // by the frame corner.
            EnsureChartView().SetSize(bounds.Width(), bounds.Height());
        }
        // Runs on every call, including when the frame bounds were kept.
        this.Style().SyncSelection();
        InvalidateChart();
    }
    /// <summary>
    /// Moves one axis and reports whether the offset changed. Absolute mode turns the target
    /// position into a relative step: offset 100 with amount 40 becomes Backward 60, then -60.
    /// Other modes scale amount to 10 pixels per line or 50 per page, negated for Backward. The new
    /// offset is clamped to 0..max, and nothing moves when max is 0, meaning the chart fits on that
    /// axis.
    /// </summary>
    internal bool Scroll(bool vertical, RefreshMode mode, bool byPage, int amount) {
        bool changed = false;
        int offset = vertical ? scrollState.GetVerticalOffset() : scrollState.GetHorizontalOffset();
        int max = vertical ? scrollState.GetVerticalMax() : scrollState.GetHorizontalMax();
        if (mode == RefreshMode.Absolute) {
            if (amount < offset) {
                mode = RefreshMode.Backward;
                amount = offset - amount;
            } else {
                amount -= offset;
                mode = RefreshMode.Forward;
            }
        } else {
            amount = byPage ? amount * 50 : amount * 10;
        }
        if (mode == RefreshMode.Backward) {
            amount = -amount;
        }
        if (max > 0) {
            int newOffset = System.Math.Clamp(offset + amount, 0, max);
            if (offset != newOffset) {
                if (vertical) {
                    scrollState.SetVerticalOffset(newOffset);
                } else {
                    scrollState.SetHorizontalOffset(newOffset);
                }
                changed = true;
            }
        }
        // A change clears the frame bounds so the next Layout places the chart at the new offset,
        // then requests layout and repaint.
        if (changed) {
            ResetFrame();
            ActiveRange().Invalidate(LayoutChange.Layout);
            Invalidate(RepaintFlags.Content | RepaintFlags.Shapes);
            NotifyChanged(SheetEventArgs.None, ChangeKind.Layout, ChangeDetail.None);
        }
        return changed;
    }
    internal virtual void OnChartChanging(object args) {
    }
    internal virtual void OnChartChanged(object args) {
    }
    internal override void CancelEdit() {
        // Does nothing if the chart view was never created.
        if (chartView != null) {
            chartView.EndEdit(null);
        }
    }
    /// <summary>
    /// Async method built by hand: state -1 marks the machine as not started, Start runs it on the
    /// calling thread until its first await, and the builder's Task completes with its result.
    /// </summary>
    internal override System.Threading.Tasks.Task<ResolvedValue> ResolveValueAsync(UiJob job) {
        ChartSheetView.ResolveValueStateMachine stateMachine = default;
        stateMachine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<ResolvedValue>.Create();
        stateMachine.owner = this;
        stateMachine.job = job;
        stateMachine.state = -1;
        stateMachine.builder.Start<ChartSheetView.ResolveValueStateMachine>(ref stateMachine);
        return stateMachine.builder.Task;
    }
    /// <summary>
    /// Same pattern as ResolveValueAsync, with the pointer target also stored on the machine.
    /// </summary>
    internal override System.Threading.Tasks.Task<ShapeTarget> ResolveOrFallbackAsync(UiJob job, PointerInput target) {
        ChartSheetView.ResolveOrFallbackStateMachine stateMachine = default;
        stateMachine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<ShapeTarget>.Create();
        stateMachine.owner = this;
        stateMachine.job = job;
        stateMachine.target = target;
        stateMachine.state = -1;
        stateMachine.builder.Start<ChartSheetView.ResolveOrFallbackStateMachine>(ref stateMachine);
        return stateMachine.builder.Task;
    }
    /// <summary>
    /// Handles are repainted along with any request while the active range shows them; status and
    /// scroll bars are refreshed on every call.
    /// </summary>
    internal override void Invalidate(RepaintFlags flags) {
        ActiveRange().Invalidate(flags);
        if (ActiveRange().ShowsHandles()) {
            ActiveRange().Invalidate(RepaintFlags.Handles);
        }
        InvalidateChart();
    }
    /// <summary>
    /// After attaching, marks layout and every change kind dirty, resets both scroll axes so the
    /// first Layout centres the chart, clears the frame bounds and fits the zoom.
    /// </summary>
    internal override void Attach(ViewHost host, PixelRect bounds) {
        base.Attach(host, bounds);
        ActiveRange().Invalidate(LayoutChange.Layout);
        NotifyChanged(SheetEventArgs.None, ChangeKind.All, ChangeDetail.All);
        base.Style().SetActive(false);
        if (ShowsScrollBars()) {
            this.Style().Refresh();
        }
        scrollState.Reset(true, true);
        ResetFrame();
        ZoomToFit();
    }
    /// <summary>
    /// Feeds the change into the chart view's tracker, which decides what to repaint: content and
    /// shapes, selection and handles, or both.
    /// </summary>
    internal override void NotifyChanged(SheetEventArgs args, ChangeKind kind, ChangeDetail detail) {
        ChangeTracker tracker = EnsureChartView().GetChangeTracker();
        tracker.Apply(detail, kind);
        if (tracker.NeedsRepaint()) {
            Invalidate(RepaintFlags.Content | RepaintFlags.Shapes);
        }
        if (tracker.NeedsHandleRepaint()) {
            Invalidate(RepaintFlags.Selection | RepaintFlags.Handles);
        }
    }
    /// <summary>
    /// Same invalidation as a scroll, plus a frame repaint, then refits the zoom; scroll offsets
    /// are kept.
    /// </summary>
    internal override void Refresh() {
        ResetFrame();
        ActiveRange().Invalidate(LayoutChange.Layout);
        Invalidate(RepaintFlags.Frame);
        Invalidate(RepaintFlags.Content | RepaintFlags.Shapes);
        NotifyChanged(SheetEventArgs.None, ChangeKind.Layout, ChangeDetail.None);
        ZoomToFit();
    }
    internal override void ReleaseCapture() {
        base.Window().GetController().GetInputState().SetCaptured(false);
    }
    /// <summary>
    /// A text selection in the chart's editor also raises a selection change; the command change is
    /// raised on every call.
    /// </summary>
    internal override void UpdateCommands() {
        ChartView view = EnsureChartView();
        if (view.IsEditing() && view.GetEditor().HasTextSelection()) {
            NotifyChanged(SheetEventArgs.None, ChangeKind.Selection, ChangeDetail.None);
        }
        NotifyChanged(SheetEventArgs.None, ChangeKind.None, ChangeDetail.Commands);
    }
    internal override System.Threading.Tasks.Task CommitAsync(UiJob job) {
        return base.Style().CommitAsync(job);
    }
    internal override void OnDeactivated() {
    }
    /// <summary>
    /// Draws synchronously and returns a completed task. The background phase fills the whole
    /// viewport. Each phase then draws inside the frame with the canvas shifted to the frame's
    /// top-left corner, so the chart view draws in its own coordinates. The canvas is shifted back
    /// afterwards so later drawing stays in view coordinates.
    /// </summary>
    internal override System.Threading.Tasks.Task DrawAsync(UiJob job, RenderArgs args, bool fullRedraw) {
        Canvas canvas = args.GetCanvas();
        canvas.SetBackground(background);
        ((IRenderable.IBounded)frame).Prepare(canvas);
        PixelRect bounds;
        int offsetX, offsetY;
        if (args.GetPhase() == DrawPhase.Background) {
            CanvasState state = canvas.SaveState(StateParts.All);
            background.SetBounds(base.ViewportOriginX(), ViewportTop(), ViewportWidth(), base.ViewportHeight());
            ((IRenderable)background).Render(canvas, state, null);
        }
        ((IRenderable.IBounded)frame).BeginDraw(canvas, true);
        bounds = this.GetFrameBounds();
        offsetX = bounds.Left();
        offsetY = bounds.Top();
        switch (args.GetPhase()) {
        case DrawPhase.Background:
            canvas.Translate(offsetX, offsetY);
            ((IRenderable)EnsureChartView()).DrawUnder(canvas);
            canvas.Translate(-offsetX, -offsetY);
            break;
        case DrawPhase.Content:
            canvas.Translate(offsetX, offsetY);
            EnsureChartView().Draw(canvas);
            canvas.Translate(-offsetX, -offsetY);
            break;
        case DrawPhase.Overlay:
            ChartView view = EnsureChartView();
            if (view.IsEditing()) {
                TextEditor editor = view.GetEditor().GetTextEditor();
                canvas.Translate(offsetX, offsetY);
                // Blocks on the editor's asynchronous draw within the job so the overlay is
                // finished before EndDraw.
                AsyncBridge.Wait(job, ((IRenderable)editor).DrawAsync(job, canvas));
                canvas.Translate(-offsetX, -offsetY);
            }
            break;
        }
        ((IRenderable.IBounded)frame).EndDraw(canvas, true);
        return AsyncBridge.CompletedTask;
    }
    [System.Runtime.CompilerServices.SpecialName]
    private SpreadsheetGear.Charts.IChart GetChart() {
        return GetChartSheet().Chart;
    }
    [System.Runtime.CompilerServices.SpecialName]
    private ChartImpl GetChartImpl() {
        // The cast throws InvalidCastException if the sheet's chart is some other IChart
        // implementation.
        return (ChartImpl)this.GetChart();
    }
    [System.Runtime.CompilerServices.SpecialName]
    private PixelRect GetFrameBounds() {
        return frame.GetBounds();
    }
    [System.Runtime.CompilerServices.SpecialName]
    private SpreadsheetGear.IChartSheet GetChartSheet() {
        return base.Window().ChartSheet();
    }
    [System.Runtime.CompilerServices.SpecialName]
    private SpreadsheetGear.IChartSheetWindowInfo GetChartSheetWindowInfo() {
        return base.Window().ChartSheetWindowInfo();
    }
    [System.Runtime.CompilerServices.SpecialName]
    private ChartWindowHost.WindowInfo GetChartWindow() {
        return GetChartSheetWindowInfo() as ChartWindowHost.WindowInfo;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal bool ShowsScrollBars() {
        return this.GetSheetState().HasShapeCache();
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal bool ActiveSheet() {
        // True whenever the chart sheet window has a non-null shape selection.
        return AppContext() != null;
    }
    [System.Runtime.CompilerServices.SpecialName]
    private bool IsChartSelected() {
        return this.GetSheetState().IsChartSelected();
    }
    [System.Runtime.CompilerServices.SpecialName]
    private ChartImpl.ChartElement GetChartElement() {
        return this.GetChartImpl().GetChartArea();
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal SpreadsheetGear.Shapes.IShapeRange AppContext() {
        return GetChartSheetWindowInfo().ShapeSelection;
    }
    [System.Runtime.CompilerServices.SpecialName]
    private RangeAdapter.WorksheetWindowInfo WindowInfo() {
        return GetChartWindow().GetWorksheetWindowInfo();
    }
    private void InvalidateChart() {
        // Requests status and scroll bar updates only; content repaint is left to Invalidate.
        ActiveRange().Update(RepaintFlags.Status | RepaintFlags.ScrollBars);
    }
    private ChartView EnsureChartView() {
        if (chartView == null) {
            chartView = new ChartView(this);
        }
        return chartView;
    }
    /// <summary>
    /// Runs only when the sheet sizes with the window and the viewport has area. Converts chart
    /// points to pixels at 72 points per inch, takes the smaller fitting percentage and clamps it
    /// to 10..200. Example: 720 x 540 pt at 96 DPI is 960 x 720 px; a 480 x 480 viewport gives 50
    /// and 67, so the zoom is 50.
    /// </summary>
    private void ZoomToFit() {
        if (WindowInfo().SizeWithWindow() && ViewportWidth() > 0 && base.ViewportHeight() > 0) {
            DeviceContext context = base.AcquireDeviceContext();
            try {
                ChartImpl.Size chartSize = this.GetChartImpl().GetChartSize();
                double widthPoints = chartSize.Width();
                double heightPoints = chartSize.Height();
                double widthPixels = widthPoints * context.DpiX() / 72d;
                double heightPixels = heightPoints * context.DpiY() / 72d;
                double zoomX = System.Math.Round(ViewportWidth() * 100d / widthPixels);
                double zoomY = System.Math.Round(base.ViewportHeight() * 100d / heightPixels);
                ushort zoom = (ushort)System.Math.Min(zoomX, zoomY);
                if (zoom < 10) {
                    zoom = 10;
                }
                if (zoom > 200) {
                    zoom = 200;
                }
                // Writes and notifies only when the level changes, so repeated calls trigger no
                // repaint.
                if (WindowInfo().ZoomLevel != zoom) {
                    WindowInfo().ZoomLevel = zoom;
                    ActiveRange().Invalidate(ViewChange.Zoom);
                    NotifyChanged(SheetEventArgs.None, ChangeKind.Zoom, ChangeDetail.Zoom);
                }
            } finally {
                // Released in finally so that an exception while reading the chart size still
                // gives the device context back.
                base.ReleaseDeviceContext();
            }
        }
    }
    /// <summary>
    /// Clearing the bounds is what makes the next Layout recompute the frame and the scroll state.
    /// </summary>
    private void ResetFrame() {
        frame.SetBounds(PixelRect.Unset);
    }
    [System.Runtime.CompilerServices.SpecialName]
    SpreadsheetGear.Charts.IChart IChartViewHost.GetChart() {
        return this.GetChart();
    }
    [System.Runtime.CompilerServices.SpecialName]
    ChartImpl.ChartElement IChartViewHost.GetChartElement() {
        return GetChartElement();
    }
    void IChartViewHost.OnChartChanging(object args) {
        OnChartChanging(args);
    }
    void IChartViewHost.OnChartChanged(object args) {
        OnChartChanged(args);
    }
    HitResult IChartViewHost.HitTest(HitTesting.Location location, SpreadsheetGear.Shapes.IShape shape) {
        return HitTestPoint(location, shape);
    }
    HitResult IChartViewHost.HitTestBounds(HitTesting.Location location, SpreadsheetGear.Shapes.IShape shape) {
        return HitTestBounds(location, shape);
    }
    PixelRect IChartViewHost.GetClientBounds() {
        // The chart's own coordinate space: its origin is the frame's top-left corner and its size
        // is the frame's size.
        return new PixelRect(0, 0, this.GetFrameBounds().Width(), this.GetFrameBounds().Height());
    }
    PixelRect IChartViewHost.TransformBounds(PixelRect bounds, CoordinateSpace space) {
        // For window, client and screen spaces, returns the viewport rectangle relative to the
        // frame origin, whatever bounds were passed in; other spaces pass the bounds through.
        if (space == CoordinateSpace.Window || space == CoordinateSpace.Client || space == CoordinateSpace.Screen) {
            return new PixelRect(base.ViewportOriginX() - this.GetFrameBounds().Left(), ViewportTop() - this.GetFrameBounds().Top(), ViewportWidth(), base.ViewportHeight());
        }
        return bounds;
    }
    ShapeList IChartViewHost.GetShapes() {
        return this.Style().GetShapeList();
    }
    void IChartViewHost.ReleaseDeviceContext() {
        base.ReleaseDeviceContext();
    }
    void IChartViewHost.ToClient(int flags, ref int x, ref int y) {
        // Adds the frame corner to turn chart coordinates into view coordinates; flags is not
        // read.
        x = x + this.GetFrameBounds().Left();
        y = y + this.GetFrameBounds().Top();
    }
    /// <summary>
    /// The shape editing hooks do nothing here: editing never starts and no target is resolved.
    /// </summary>
    System.Threading.Tasks.Task IShapeViewHost.BeginEditAsync(UiJob job) {
        return AsyncBridge.CompletedTask;
    }
    System.Threading.Tasks.Task<bool> IShapeViewHost.TryEditAsync(UiJob job) {
        return AsyncBridge.FromResult(false);
    }
    System.Threading.Tasks.Task IShapeViewHost.EndEditAsync(UiJob job) {
        return AsyncBridge.CompletedTask;
    }
    System.Threading.Tasks.Task IShapeViewHost.CancelEditAsync(UiJob job) {
        return AsyncBridge.CompletedTask;
    }
    System.Threading.Tasks.Task<System.Tuple<bool, ShapeTarget>> IShapeViewHost.ResolveTargetAsync(UiJob job, ShapeLayerView view, PointerInput target, ShapeTarget current, bool force) {
        return AsyncBridge.FromResult<System.Tuple<bool, ShapeTarget>>(new System.Tuple<bool, ShapeTarget>(false, null));
    }
    ShapeLayerView IShapeViewHost.GetChartView(UiJob job, int position) {
        // Negative positions yield null; any other position returns the chart view field, which is
        // null if the view has not been created.
        if (position < 0) {
            return null;
        }
        return chartView;
    }
    SpreadsheetGear.Shapes.IShapeRange IShapeViewHost.GetShapeSelection() {
        return AppContext();
    }
    void IShapeViewHost.SetShapeSelection(SpreadsheetGear.Shapes.IShapeRange shapes) {
        // The cast throws InvalidCastException for any IShapeRange that is not a ShapeRangeImpl.
        WindowInfo().SetShapeSelection((ShapeRangeImpl)shapes);
    }
    DeviceContext IShapeViewHost.AcquireDeviceContext() {
        return base.AcquireDeviceContext();
    }
    void IShapeViewHost.ReleaseDeviceContext() {
        base.ReleaseDeviceContext();
    }
    PointerInput IShapeViewHost.Normalize(PointerInput target) {
        return target;
    }
    /// <summary>
    /// Same hand-built async pattern as ResolveValueAsync, producing a bool.
    /// </summary>
    System.Threading.Tasks.Task<bool> IShapeViewHost.CanEditAsync(UiJob job, ShapeLayerView view) {
        ChartSheetView.CanEditStateMachine stateMachine = default;
        stateMachine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<bool>.Create();
        stateMachine.owner = this;
        stateMachine.job = job;
        stateMachine.state = -1;
        stateMachine.builder.Start<ChartSheetView.CanEditStateMachine>(ref stateMachine);
        return stateMachine.builder.Task;
    }
    /// <summary>
    /// Same pattern for a task without a result, with the refresh action stored on the machine.
    /// </summary>
    System.Threading.Tasks.Task IShapeViewHost.ApplyAsync(UiJob job, RefreshArea action) {
        ChartSheetView.ApplyStateMachine stateMachine = default;
        stateMachine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
        stateMachine.owner = this;
        stateMachine.job = job;
        stateMachine.action = action;
        stateMachine.state = -1;
        stateMachine.builder.Start<ChartSheetView.ApplyStateMachine>(ref stateMachine);
        return stateMachine.builder.Task;
    }
    bool IShapeViewHost.CanEdit(PointerInput target) {
        return base.CanEditShapes();
    }
    /// <summary>
    /// Per-axis scroll position in pixels; an offset of -1 means none has been chosen yet, and a
    /// max of 0 means the axis does not scroll.
    /// </summary>
    internal struct ScrollState {
        private int horizontalOffset;
        private int horizontalMax;
        private int verticalOffset;
        private int verticalMax;
        [System.Runtime.CompilerServices.SpecialName]
        internal bool HasHorizontalOffset() {
            return !(horizontalOffset == -1);
        }
        [System.Runtime.CompilerServices.SpecialName]
        internal bool HasVerticalOffset() {
            return !(verticalOffset == -1);
        }
        [System.Runtime.CompilerServices.SpecialName]
        internal int GetHorizontalOffset() {
            return horizontalOffset;
        }
        [System.Runtime.CompilerServices.SpecialName]
        internal void SetHorizontalOffset(int value) {
            horizontalOffset = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        internal int GetHorizontalMax() {
            return horizontalMax;
        }
        [System.Runtime.CompilerServices.SpecialName]
        internal void SetHorizontalMax(int value) {
            horizontalMax = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        internal int GetVerticalOffset() {
            return verticalOffset;
        }
        [System.Runtime.CompilerServices.SpecialName]
        internal void SetVerticalOffset(int value) {
            verticalOffset = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        internal int GetVerticalMax() {
            return verticalMax;
        }
        [System.Runtime.CompilerServices.SpecialName]
        internal void SetVerticalMax(int value) {
            verticalMax = value;
        }
        /// <summary>
        /// The flags pick the axes to clear, so Layout can reset one axis and keep the other.
        /// </summary>
        internal void Reset(bool horizontal = true, bool vertical = true) {
            if (horizontal) {
                horizontalOffset = -1;
                horizontalMax = 0;
            }
            if (vertical) {
                verticalOffset = -1;
                verticalMax = 0;
            }
        }
    }
}
