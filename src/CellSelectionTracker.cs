using System.Threading.Tasks;

/// <summary>
/// The cells of a worksheet view: a press ends the edit under way and selects the cell under the
/// pointer (Shift stretches the selection from the active cell, Ctrl adds an area), a move stretches
/// it from the active cell to the cell under the pointer, the ticks of a press held past the pane's
/// edge scroll the pane first, and a release keeps it. While a formula edit can point, the press
/// and its moves go to the editor instead, which points at the cells as the arrow keys do.
/// </summary>
internal sealed class CellSelectionTracker : DocumentCommandItem
{
    private bool selecting, pointing;
    private string kept;

    internal CellSelectionTracker(GridInteraction host, Document view) : base(host, view)
    {
    }

    internal override Task<bool> AcceptsAsync(UiJob job, PointerInput point)
    {
        return Task.FromResult(Document.Viewport().Contains(point.PixelX, point.PixelY));
    }

    internal override async Task<PointerState> PressAsync(UiJob job, PointerInput point)
    {
        PointerState result = await base.PressAsync(job, point);
        PointerInput cell = AtCell(point, point.ShiftDown);
        pointing = Editor().IsTracking() && Editor().Target()?._HasInitialFocus == true;
        if (pointing)
            await Editor().HandlePointerAsync(job, this, cell);
        selecting = !pointing && !CellEditor().IsLocked() && await CellEditor().TryEndEditAsync(job);
        if (!selecting)
            return result;
        kept = point.ControlDown ? Range.Address + Adapter.Set.GetCulture().GetListSeparator() : "";
        if (!point.ShiftDown)
            Worksheet.Cells[cell.Row, cell.Column].Select();
        CellEditor().SelectShapes(null);
        await MoveAsync(job, point);
        return result;
    }

    internal override Task MoveAsync(UiJob job, PointerInput point)
    {
        if (pointing)
            return Editor().HandlePointerAsync(job, this, AtCell(point, true));
        return selecting ? GetRunner().RunAsync(point, Parent, kept) : Task.CompletedTask;
    }

    internal override async Task TickAsync(UiJob job, PointerInput point, int ticks)
    {
        if (!selecting && !pointing || ticks < 5)
            return;
        await Host().AutoScrollAsync(job, point, true, true);
        await MoveAsync(job, point);
    }

    private EditController Editor() { return (EditController)CellEditor().GetCloser().Editor(); }

    /// <summary>
    /// The cell under the point (its row and column), with the modifier keys of the point and
    /// Shift as asked.
    /// </summary>
    private PointerInput AtCell(PointerInput point, bool shift)
    {
        CellPosition cell = Parent.GetLayout().HitTestCell(point.PixelX, point.PixelY, out PixelRect bounds);
        return new PointerInput(point.Button, 0, cell.Row(), cell.Column(), 0, point.ControlDown, point.AltDown, shift);
    }
}
