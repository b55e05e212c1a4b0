using System;
using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Commands;

/// <summary>
/// The header work of RowCol: the edge of a column (or row) header under the pointer, the guide marks a drag
/// of it shows, and the resize it ends with. Column headers lie above the view's cells, a standard
/// row high (300 twips); row headers at their left, a standard column wide (960 twips).
/// </summary>
internal abstract partial class RowCol
{
    private int index;
    private int origin;

    /// <summary>
    /// A point on a header within three pixels of the far edge of a column (or row): that column is
    /// measured and will be resized; none elsewhere.
    /// </summary>
    private Task<RenderResult> RenderAsync(UiJob job, PointerInput point)
    {
        Pane pane = Parent;
        PixelRect cells = pane.Bounds();
        int along = isColumn ? point.PixelX : point.PixelY;
        int across = isColumn ? point.PixelY : point.PixelX;
        int start = isColumn ? cells.Top() : cells.Left();
        int depth = isColumn ? pane.GetTextMetrics().ScaleY(300) : pane.GetTextMetrics().ScaleX(960);
        if (across >= start || across < start - depth)
            return Task.FromResult<RenderResult>(null);
        CellPosition cell = pane.GetLayout().HitTestCell(isColumn ? along - 3 : cells.Left(), isColumn ? cells.Top() : along - 3, out PixelRect bounds);
        int edge = isColumn ? bounds.Right() : bounds.Bottom();
        if (along + 3 < edge)
            return Task.FromResult<RenderResult>(null);
        index = isColumn ? cell.Column() : cell.Row();
        origin = isColumn ? bounds.Left() : bounds.Top();
        return Task.FromResult(pane.GetBand(!isColumn).Measure(new CellSpan(index, index)));
    }

    /// <summary>
    /// The marks stand at the start of the column and at the pointer, never before the start.
    /// </summary>
    private void UpdateMarks()
    {
        int pointer = isColumn ? Host().PointerX() : Host().PointerY();
        firstMark = new HeaderMark(origin, isColumn);
        secondMark = new HeaderMark(Math.Max(origin, pointer), isColumn);
    }

    /// <summary>
    /// The column gets the width between the marks (the row its height), or fits its cells.
    /// </summary>
    private Task<bool> ResizeAsync(UiJob job, bool autofit)
    {
        DeviceContext context = Document.AcquireDeviceContext();
        double zoom;
        double points;
        try
        {
            zoom = ((Document.GetWorksheetWindowInfo() as RangeAdapter.WorksheetWindowInfo)?.ZoomLevel ?? 100) / 100.0;
            points = (secondMark.Position() - origin) * 72.0 / (isColumn ? context.DpiX() : context.DpiY()) / zoom;
        }
        finally
        {
            Document.ReleaseDeviceContext();
        }
        Command command = isColumn
            ? new RangeCommand.ColumnWidthCommand(Worksheet.Cells[0, index].EntireColumn, (points / 0.75 - 5) / 7, autofit)
            : new RangeCommand.FormatRowHeight(Worksheet.Cells[index, 0].EntireRow, points, autofit);
        return ExecuteCommandAsync(job, command, false);
    }
}

/// <summary>
/// A guide mark of a header resize: a line across the cells at a position of the view (vertical for
/// a column's edge), or none.
/// </summary>
internal struct HeaderMark
{
    internal static readonly HeaderMark None = new HeaderMark();

    private readonly int position;
    private readonly bool vertical;
    private readonly bool shown;

    internal HeaderMark(int position, bool vertical)
    {
        this.position = position;
        this.vertical = vertical;
        shown = true;
    }

    internal int Position() { return position; }

    internal bool IsVertical() { return vertical; }

    internal bool IsShown() { return shown; }

    internal static bool Differs(HeaderMark a, HeaderMark b)
    {
        return a.shown != b.shown || a.position != b.position || a.vertical != b.vertical;
    }
}
