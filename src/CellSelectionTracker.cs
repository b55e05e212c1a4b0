using System.Threading.Tasks;

/// <summary>
/// The cells of a worksheet view: a press ends the edit under way and selects the cell under the
/// pointer (Shift stretches the selection from the active cell, Ctrl adds an area), a move stretches
/// it from the active cell to the cell under the pointer, the ticks of a press held past the pane's
/// edge scroll the pane first, and a release keeps it.
/// </summary>
internal sealed class CellSelectionTracker : DocumentCommandItem
{
    private bool selecting;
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
        selecting = !CellEditor().IsLocked() && await CellEditor().TryEndEditAsync(job);
        if (!selecting)
            return result;
        kept = point.Ready2 ? Range.Address + Adapter.Set.GetCulture().GetListSeparator() : "";
        if (!point.Expanded2)
        {
            CellPosition cell = Parent.GetLayout().HitTestCell(point.EndRow, point.EndColumn, out PixelRect bounds);
            Worksheet.Cells[cell.Row(), cell.Column()].Select();
        }
        CellEditor().SelectShapes(null);
        await 窑(job, point);
        return result;
    }

    internal override Task 窑(UiJob job, 唶 point)
    {
        return selecting ? GetRunner().RunAsync(point, Parent, kept) : Task.CompletedTask;
    }

    internal override async Task 碅(UiJob job, 唶 point, int ticks)
    {
        if (!selecting || ticks < 5)
            return;
        await Host().AutoScrollAsync(job, point, true, true);
        await 窑(job, point);
    }
}
