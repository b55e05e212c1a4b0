using System;
using SpreadsheetGear;
using SpreadsheetGear.Controls;
using ApplicationContext = CellFormat;
using RenderContext = Canvas;
using FormatPalette = SpreadsheetGear.IColors;
using HitTestProvider = ScrollBarManager;
using RangeSelectionState = InvalidationState;
using SheetSource = ViewHost;
using ViewCommand = SpreadsheetGear.Commands.Command;
using ViewportInfo = PixelRect;

/// <summary>
/// Base for sheet views. Viewport members need Attach to have run first, because viewport stays
/// null until then.
/// </summary>
internal abstract class SheetView : ViewTree.Node
{
    private SheetCommandBase host;
    private SheetSource source;
    private ViewportInfo viewport;
    private HitTestProvider hitTester;

    internal abstract IWorksheetWindowInfo GetWorksheetWindowInfo();

    internal abstract bool IsDirty();

    internal abstract void Render(RenderContext context);

    internal abstract HitTestProvider CreateHitTester();

    internal abstract void Refresh();

    protected SheetView(SheetCommandBase host)
    {
        this.host = host;
        // Runs in the base constructor, before derived constructors, so overrides must not rely on
        // derived fields.
        hitTester = CreateHitTester();
    }

    /// <summary>
    /// The viewport is the view's rectangle in pixels: ViewportLeft and ViewportTop are its left and
    /// top, ViewportWidth and ViewportHeight its width and height, ViewportRight and ViewportBottom
    /// its right and bottom.
    /// </summary>
    internal ViewportInfo Viewport() { return viewport; }

    internal void SetViewport(ViewportInfo value) { viewport = value; }

    internal int ViewportLeft() { return viewport.Left(); }

    internal int ViewportTop() { return viewport.Top(); }

    internal int ViewportWidth() { return viewport.Width(); }

    internal int ViewportHeight() { return viewport.Height(); }

    internal int ViewportBottom() { return viewport.Bottom(); }

    internal int ViewportRight() { return viewport.Right(); }

    internal ViewStyle Style() { return HostContext().GetStyle(); }

    internal bool HasSource() { return Source() != null; }

    /// <summary>
    /// Reference comparison: true only when the host's active target is this same view.
    /// </summary>
    internal bool IsActive() { return Host().GetActiveTarget() == this; }

    internal ShapeCollection Shapes() { return AppContext().GetShapes(); }

    internal RangeSelectionState ActiveRange() { return Host().GetOptions(); }

    internal ExecutionState Execution() { return AppContext().GetExecution(); }

    internal HitTestProvider HitTester() { return hitTester; }

    internal DocumentState Document() { return AppContext().GetDocument(); }

    internal virtual string Caption() { return ""; }

    internal virtual string Description() { return ""; }

    /// <summary>
    /// Null when nothing is attached.
    /// </summary>
    internal ISheet ActiveSheet()
    {
        if (!HasSource())
            return null;
        return Source().GetSheet();
    }

    internal SheetCommandBase Host() { return host; }

    internal WorkbookCloser HostContext() { return Host().GetWorkbook(); }

    internal IWorkbook ActiveWorkbook()
    {
        if (!HasSource())
            return null;
        return Source().GetWorkbook();
    }

    internal ApplicationContext AppContext() { return Host().GetContext(); }

    internal SheetSource Source() { return source; }

    /// <summary>
    /// Both clamps rely on ViewHelpers.Clamp and the viewport set by Attach.
    /// </summary>
    internal int ClampX(int x)
    {
        return Math.Clamp(x, ViewportLeft(), ViewportRight());
    }

    internal int ClampY(int y)
    {
        return Math.Clamp(y, ViewportTop(), ViewportBottom());
    }

    internal virtual void OnLayout()
    {
    }

    internal FormatPalette GetFormatPalette()
    {
        return AppContext().GetPalette();
    }

    internal void Suspend()
    {
    }

    internal void Redraw()
    {
        AppContext().Redraw();
    }

    internal virtual IRange GetSelectedRange(out bool includesRows, out bool includesColumns)
    {
        includesRows = includesColumns = false;
        return null;
    }

    internal virtual IRange GetBorderRange(BorderStyle.Side side)
    {
        return null;
    }

    /// <summary>
    /// Execution state is reset before the new source and viewport take effect.
    /// </summary>
    internal virtual void Attach(SheetSource source, ViewportInfo viewport)
    {
        Execution().Reset();
        this.source = source;
        this.viewport = viewport;
    }

    internal void Execute(ViewCommand command)
    {
        Host().Execute(command);
    }

    internal void Execute(ViewCommand command, CommandArgs args)
    {
        Host().Execute(command, args);
    }

    internal virtual void OnCommand(CommandArgs args)
    {
    }

    internal virtual void OnSheetEvent(SheetEventArgs e, EventPhase phase, EventSource eventSource)
    {
    }

    internal virtual void OnActivate()
    {
    }

    internal virtual void OnDeactivated()
    {
    }

    internal virtual void OnEnter()
    {
    }

    internal virtual void OnLeave()
    {
    }

    internal virtual void InvalidateCells(int row1, int column1, int row2, int column2, bool includeHeaders, bool immediate)
    {
        ActiveRange().Include(row1, column1, row2, column2);
    }

    internal virtual bool TryHit(int x, int y, out bool handled)
    {
        handled = false;
        return false;
    }

    internal virtual void OnDetach()
    {
    }

    /// <summary>
    /// Only worksheet views support cell lookup; overrides must replace these throwing defaults.
    /// </summary>
    internal virtual IRange GetCell(int row, int column)
    {
        throw new InvalidOperationException("Operation is only valid on worksheets.");
    }

    internal virtual void GetCellLocation(double x, double y, out double left, out double top, RangeLocationFlags flags)
    {
        throw new InvalidOperationException("Operation is only valid on worksheets.");
    }

    internal virtual void GetRangeLocation(double x, double y, out double left, out double top, RangeLocationFlags flags)
    {
        throw new InvalidOperationException("Operation is only valid on worksheets.");
    }

    internal void UpdateLayout()
    {
        AppContext().UpdateLayout();
    }

    // ---- What the controller and the hosted views ask of every view.

    private Canvas measuringCanvas;
    private IndexMap indexMap;
    private int refreshDepth;

    /// <summary>
    /// The window the view shows.
    /// </summary>
    internal CellFormat Window() { return AppContext(); }

    internal int ViewportOriginX() { return viewport.Left(); }

    internal bool HasChanges() { return IsDirty(); }

    /// <summary>
    /// The device of a canvas the host makes for measuring, until ReleaseDeviceContext.
    /// </summary>
    internal DeviceContext AcquireDeviceContext()
    {
        measuringCanvas = Host().CreateAction();
        return measuringCanvas.GetDeviceContext();
    }

    internal void ReleaseDeviceContext()
    {
        measuringCanvas?.Dispose();
        measuringCanvas = null;
    }

    /// <summary>
    /// Whether the sheet shown lets its contents be edited.
    /// </summary>
    internal bool IsEditable()
    {
        ISheet sheet = ActiveSheet();
        return sheet is IWorksheet worksheet ? !worksheet.ProtectContents : sheet is IChartSheet chartSheet && !chartSheet.ProtectContents;
    }

    internal bool CanEditShapes()
    {
        ISheet sheet = ActiveSheet();
        return sheet is IWorksheet worksheet ? !worksheet.ProtectDrawingObjects : sheet is IChartSheet chartSheet && !chartSheet.ProtectDrawingObjects;
    }

    /// <summary>
    /// The view no longer shows its sheet.
    /// </summary>
    internal virtual void Release()
    {
        OnDetach();
        source = null;
    }

    internal void Invalidate(InvalidateFlags flags)
    {
        ActiveRange().Set(flags);
    }

    internal void Invalidate(RefreshArea area, InvalidateFlags flags)
    {
        if (area != RefreshArea.None)
            ActiveRange().Set(flags);
    }

    internal void InvalidateLayers(SheetEventArgs sheet, OverlayFlags overlays, ChartParts parts)
    {
        ActiveRange().InvalidateLayers(sheet, overlays, parts);
    }

    /// <summary>
    /// Forgets what the view has laid out.
    /// </summary>
    internal void Reset()
    {
        Refresh();
    }

    internal void BeginRefresh()
    {
        refreshDepth++;
    }

    /// <summary>
    /// The outermost end of a refresh asks for one redraw.
    /// </summary>
    internal void EndRefresh()
    {
        if (--refreshDepth == 0)
            Redraw();
    }

    /// <summary>
    /// Measures the rows again; true when any of them is shown. A view without rows shows none.
    /// </summary>
    internal virtual bool RefreshRows(int row1, int row2, out bool headersChanged)
    {
        headersChanged = false;
        return false;
    }

    internal void Attach(IndexMap map)
    {
        indexMap = map;
    }

    /// <summary>
    /// The map of the sheet change being committed, for views that translate indexes.
    /// </summary>
    internal IndexMap GetIndexMap() { return indexMap; }

    /// <summary>
    /// Applies a committed sheet change, whose indexes the map translates, and lays the view out
    /// again when asked.
    /// </summary>
    internal virtual System.Threading.Tasks.Task ApplyAsync(UiJob job, IndexMap map, bool relayout)
    {
        Refresh();
        if (relayout)
            UpdateLayout();
        return System.Threading.Tasks.Task.CompletedTask;
    }

    // ---- The pointer over the view's shapes, and the jobs of the host's controls on the view.

    /// <summary>
    /// The pointer state that takes a press at the point, none by default.
    /// </summary>
    internal virtual System.Threading.Tasks.Task<PointerState> GetHandlerAsync(UiJob job, PointerInput point)
    {
        return System.Threading.Tasks.Task.FromResult<PointerState>(null);
    }

    /// <summary>
    /// Queues the callback as a job of the view's window, of the kind asked.
    /// </summary>
    internal void Enqueue(UiJob.Kind kind, Action<UiJob> callback)
    {
        Window().Post(async job =>
        {
            await job.EnterAsync(kind);
            try
            {
                callback(job);
            }
            finally
            {
                await job.ExitAsync();
            }
        });
    }

    /// <summary>
    /// The window's input goes to its active view.
    /// </summary>
    internal bool IsFocused() { return IsActive(); }
}

internal enum EventPhase { Before, After }

internal enum EventSource { Model, View }
