using System;
using SpreadsheetGear;
using SpreadsheetGear.Controls;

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

    internal abstract IWorksheetWindowInfo WindowInfo { get; }

    internal abstract bool IsWorksheetView { get; }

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

    internal ViewportInfo Viewport
    {
        get { return viewport; }
        set { viewport = value; }
    }

    internal int ViewportTop { get { return viewport.GetTop(); } }

    internal int ViewportLeft { get { return viewport.GetLeft(); } }

    internal int ViewportFirstRow { get { return viewport.GetFirstRow(); } }

    internal int ViewportFirstColumn { get { return viewport.GetFirstColumn(); } }

    internal int ViewportVisibleRows { get { return viewport.GetVisibleRows(); } }

    internal int ViewportVisibleColumns { get { return viewport.GetVisibleColumns(); } }

    internal ViewStyle Style { get { return HostContext.GetStyle(); } }

    internal bool HasSource { get { return Source != null; } }

    /// <summary>
    /// Reference comparison: true only when the host's active target is this same view.
    /// </summary>
    internal bool IsActive { get { return (object)Host.GetActiveTarget() == this; } }

    internal ShapeCollection Shapes { get { return AppContext.GetShapes(); } }

    internal RangeSelectionState ActiveRange { get { return Host.GetOptions(); } }

    internal ExecutionState Execution { get { return AppContext.GetExecution(); } }

    internal HitTestProvider HitTester { get { return hitTester; } }

    internal DocumentState Document { get { return AppContext.GetDocument(); } }

    internal virtual string Caption { get { return ""; } }

    internal virtual string Description { get { return ""; } }

    /// <summary>
    /// Null when nothing is attached.
    /// </summary>
    internal ISheet ActiveSheet
    {
        get
        {
            if (!HasSource)
                return null;
            return Source.GetSheet();
        }
    }

    internal SheetCommandBase Host { get { return host; } }

    internal WorkbookCloser HostContext { get { return Host.GetWorkbook(); } }

    internal IWorkbook ActiveWorkbook
    {
        get
        {
            if (!HasSource)
                return null;
            return Source.GetWorkbook();
        }
    }

    internal ApplicationContext AppContext { get { return Host.GetContext(); } }

    internal SheetSource Source { get { return source; } }

    /// <summary>
    /// Both clamps rely on ViewHelpers.Clamp and the viewport set by Attach.
    /// </summary>
    internal int ClampColumn(int column)
    {
        return ViewHelpers.Clamp(ViewportTop, column, ViewportVisibleColumns);
    }

    internal int ClampRow(int row)
    {
        return ViewHelpers.Clamp(ViewportLeft, row, ViewportVisibleRows);
    }

    internal virtual void OnLayout()
    {
    }

    internal FormatPalette GetFormatPalette()
    {
        return ((CellFormat)AppContext).GetPalette();
    }

    internal void Suspend()
    {
    }

    internal void Redraw()
    {
        AppContext.Redraw();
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
        Execution.Reset();
        this.source = source;
        this.viewport = viewport;
    }

    internal void Execute(ViewCommand command)
    {
        Host.Execute(command);
    }

    internal void Execute(ViewCommand command, CommandArgs args)
    {
        Host.Execute(command, args);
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

    internal virtual void OnDeactivate()
    {
    }

    internal virtual void OnEnter()
    {
    }

    internal virtual void OnLeave()
    {
    }

    internal virtual void Invalidate(int row1, int column1, int row2, int column2, bool includeHeaders, bool immediate)
    {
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
        AppContext.UpdateLayout();
    }
}
