using System.Threading.Tasks;
using SpreadsheetGear.Commands;

/// <summary>
/// The pointer state bound to a worksheet view that the view offers under the pointer. It asks the
/// view's window whether cells may be dragged, ends its edit, runs its commands and has it redrawn.
/// </summary>
abstract partial class DocumentCommandItem
{
    internal GridInteraction Host() { return GetHost(); }

    /// <summary>
    /// Whether the view is its window's active view.
    /// </summary>
    internal bool IsActive => Document.IsActive();

    /// <summary>
    /// Whether the tracking may stop, a hint may show, and a move may pass the state by.
    /// </summary>
    internal virtual bool CanStop(PointerInput point) { return true; }

    internal virtual bool CanShowHint(PointerInput point) { return true; }

    internal virtual bool CanSkip(PointerInput point) { return true; }

    internal bool AllowsDragFill() { return Document.AppContext().AllowDragFill; }

    internal bool AllowsCellDrag() { return Document.AppContext().AllowCellDrag; }

    /// <summary>
    /// The window, which ends the edit under way before cells are dragged.
    /// </summary>
    internal CellFormat CellEditor() { return Document.AppContext(); }

    internal WindowController.InputState InputState() { return Host().InputSnapshot(); }

    internal Task<WindowController.InputState> AcquireSnapshotAsync(UiJob job) { return Task.FromResult(InputState()); }

    /// <summary>
    /// The view draws again what the state shows over its selection, and its headers with all of
    /// it.
    /// </summary>
    internal void Invalidate(RedrawArea area, RedrawFlags flags)
    {
        Document.Invalidate((InvalidateFlags)flags | (area == RedrawArea.All ? InvalidateFlags.Headers : InvalidateFlags.None));
    }

    /// <summary>
    /// Runs the command through the command manager; with selectCells, the window's cells are
    /// selected afterwards.
    /// </summary>
    internal async Task<bool> ExecuteCommandAsync(UiJob job, Command command, bool selectCells)
    {
        bool done = await Document.AppContext().ExecuteCommand(job, command);
        if (selectCells)
            Document.AppContext().SelectShapes(null);
        return done;
    }
}

/// <summary>
/// What of a view a pointer state has drawn again: its panes, or everything with its headers.
/// </summary>
internal enum RedrawArea { Panes, All }

/// <summary>
/// What a pointer state draws over the selection: the range a fill covers, the guide marks of a
/// resize.
/// </summary>
internal enum RedrawFlags { FillRange = InvalidateFlags.Selection, Overlay = InvalidateFlags.Selection }
