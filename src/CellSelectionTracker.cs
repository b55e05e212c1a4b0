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

    internal override Task<bool> 瑭(UiJob job, 唶 point)
    {
        return Task.FromResult(Document.Viewport().Contains(point.EndRow, point.EndColumn));
    }

    internal override async Task<醘> 瓰(UiJob job, 唶 point)
    {
        醘 result = await base.瓰(job, point);
        唶 cell = AtCell(point, point.Expanded2);
        pointing = Editor().IsTracking() && Editor().Target()?._HasInitialFocus == true;
        if (pointing)
            await Editor().HandlePointerAsync(job, this, cell);
        selecting = !pointing && !CellEditor().IsLocked() && await CellEditor().TryEndEditAsync(job);
        if (!selecting)
            return result;
        kept = point.Ready2 ? Range.Address + Adapter.Set.GetCulture().GetListSeparator() : "";
        if (!point.Expanded2)
            Worksheet.Cells[cell.Row, cell.Column].Select();
        CellEditor().SelectShapes(null);
        await 窑(job, point);
        return result;
    }

    internal override Task 窑(UiJob job, 唶 point)
    {
        if (pointing)
            return Editor().HandlePointerAsync(job, this, AtCell(point, true));
        return selecting ? GetRunner().RunAsync(point, Parent, kept) : Task.CompletedTask;
    }

    internal override async Task 碅(UiJob job, 唶 point, int ticks)
    {
        if (!selecting && !pointing || ticks < 5)
            return;
        await Host().AutoScrollAsync(job, point, true, true);
        await 窑(job, point);
    }

    private EditController Editor() { return (EditController)CellEditor().GetCloser().Editor(); }

    /// <summary>
    /// The cell under the point (its row and column), with the modifier keys of the point and
    /// Shift as asked.
    /// </summary>
    private 唶 AtCell(唶 point, bool shift)
    {
        CellPosition cell = Parent.GetLayout().HitTestCell(point.EndRow, point.EndColumn, out PixelRect bounds);
        return new 唶(point.Frame2, 0, cell.Row(), cell.Column(), 0, point.Ready2, point.Selected2, shift);
    }
}
