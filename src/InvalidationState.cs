using CellBlock = CellRange;
using System;

/// <summary>
/// What a window's views must redraw: the cells, layers and parts invalidated since the last paint,
/// the scroll bars, headers and grid to lay out again, and whether updates are suspended. The views
/// and their controller record here; the paint reads it and clears it.
/// </summary>
internal sealed class InvalidationState
{
    /// <summary>
    /// Whether an edit waits to be applied to the workbook.
    /// </summary>
    [Flags]
    internal enum EditState { None = 0, Applied = 1 }

    private InvalidateFlags flags;
    private ScrollFlags scroll;
    private HeaderFlags headers;
    private GridFlags grid;
    private RepaintFlags repaint;
    private RepaintFlags updates;
    private SheetEventArgs sheetLayers;
    private OverlayFlags overlays;
    private ChartParts chartParts;
    private CellBlock cells;
    private EditState edits;
    private int suspended;
    private bool showsHandles;

    internal void Set(InvalidateFlags value) { flags |= value; }

    internal void Set(ScrollFlags value) { scroll |= value; }

    internal void Set(HeaderFlags value) { headers |= value; }

    internal void Set(GridFlags value) { grid |= value; }

    internal void Clear(InvalidateFlags value) { flags &= ~value; }

    internal void Clear(EditState value) { edits &= ~value; }

    internal bool Has(InvalidateFlags value) { return (flags & value) != 0; }

    internal void Invalidate(InvalidateFlags value) { Set(value); }

    internal void Invalidate(RepaintFlags value) { repaint |= value; }

    /// <summary>
    /// Asks for the status text and scroll bars (and whatever else is given) to be brought up to
    /// date, without repainting the content.
    /// </summary>
    internal void Update(RepaintFlags value) { updates |= value; }

    internal void Include(int row1, int column1, int row2, int column2)
    {
        if (cells == null)
            cells = new CellBlock(row1, column1, row2, column2);
        else
            cells.Include(row1, column1, row2, column2);
    }

    internal void InvalidateLayers(SheetEventArgs sheet, OverlayFlags overlay, ChartParts parts)
    {
        sheetLayers |= sheet;
        overlays |= overlay;
        chartParts |= parts;
    }

    internal CellBlock GetCells() { return cells; }

    internal OverlayFlags GetOverlays() { return overlays; }

    internal ChartParts GetChartParts() { return chartParts; }

    internal RepaintFlags GetRepaint() { return repaint; }

    internal bool HasChanges()
    {
        return flags != InvalidateFlags.None || scroll != ScrollFlags.None || headers != HeaderFlags.None || grid != GridFlags.None
            || cells != null || sheetLayers != SheetEventArgs.None || overlays != OverlayFlags.None || chartParts != ChartParts.None;
    }

    /// <summary>
    /// True while a repaint or an update of status and scroll bars is due.
    /// </summary>
    internal bool IsPending() { return repaint != RepaintFlags.None || updates != RepaintFlags.None; }

    internal bool HasPendingEdit() { return (edits & EditState.Applied) != 0; }

    internal bool ShowsHandles() { return showsHandles; }

    internal bool IsSuspended() { return suspended > 0; }

    internal void Suspend() { suspended++; }

    internal void Resume() { suspended--; }

    /// <summary>
    /// Everything invalidated has been painted; only a target still to be resolved stays.
    /// </summary>
    internal void Painted()
    {
        flags &= InvalidateFlags.Target;
        scroll = ScrollFlags.None;
        headers = HeaderFlags.None;
        grid = GridFlags.None;
        repaint = updates = RepaintFlags.None;
        sheetLayers = SheetEventArgs.None;
        overlays = OverlayFlags.None;
        chartParts = ChartParts.None;
        cells = null;
    }

    /// <summary>
    /// Whether the scroll bars wait to be brought up to date: asked for through Update, or to be
    /// laid out again.
    /// </summary>
    internal bool HasPendingUpdate() { return (updates & RepaintFlags.ScrollBars) != 0 || scroll != ScrollFlags.None; }

    internal void ClearPending(RepaintFlags value)
    {
        updates &= ~value;
        if ((value & RepaintFlags.ScrollBars) != 0)
            scroll = ScrollFlags.None;
    }
}

[Flags]
internal enum InvalidateFlags { None = 0, Cells = 1, Headers = 2, Layout = 4, Scroll = 8, Extent = 16, Selection = 32, Target = 64, Zoom = 128, All = 255 }

[Flags]
internal enum ScrollFlags { None = 0, All = 1 }

[Flags]
internal enum HeaderFlags { None = 0, All = 1 }

[Flags]
internal enum GridFlags { None = 0, All = 1 }

/// <summary>
/// What of a view to repaint, or (through Update) to bring up to date.
/// </summary>
[Flags]
internal enum RepaintFlags { None = 0, Content = 1, Selection = 2, Shapes = 4, Handles = 8, Status = 16, ScrollBars = 32, Frame = 64, All = 127 }

/// <summary>
/// The layers of a sheet to redraw.
/// </summary>
[Flags]
internal enum SheetEventArgs { None = 0, Background = 1, Gridlines = 2, Headers = 4, Borders = 8, Outline = 16, All = 31 }

[Flags]
internal enum OverlayFlags { None = 0, Controls = 1, Pictures = 2, Shapes = 4, Comments = 8, All = 15 }

[Flags]
internal enum ChartParts { None = 0, Series = 1, DataLabels = 2, Axes = 4, PlotArea = 8, ChartArea = 16, Legend = 32, Title = 64, Style = 128, Gridlines = 256, All = 511 }

internal enum UpdateKind { Recalculated }

internal enum UpdateReason { Viewport }
