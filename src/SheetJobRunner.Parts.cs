using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SpreadsheetGear;

/// <summary>
/// The window a SheetJobRunner runs for, the state machines of its stubs, and the stretch of the
/// selection a drag of a touch handle asks of it.
/// </summary>
internal partial class SheetJobRunner
{
    private readonly CellFormat server;

    /// <summary>
    /// A touch handle dragged past the threshold, or a press dragged over the cells: the active
    /// view's selection stretches from its active cell to the cell under the point in the pane,
    /// after the areas kept (their address and a list separator, or none).
    /// </summary>
    internal Task RunAsync(PointerInput point, Pane pane, string kept = "")
    {
        IWorksheetWindowInfo info = server.WindowInfo();
        CellPosition cell = pane.GetLayout().HitTestCell(point.PixelX, point.PixelY, out PixelRect bounds);
        IRange active = info.ActiveCell;
        int row = Math.Clamp(cell.Row(), 0, CellRange.MaxRow);
        int column = Math.Clamp(cell.Column(), 0, CellRange.MaxColumn);
        IRange range = active.Worksheet.Cells[kept + active.Worksheet.Cells[Math.Min(row, active.Row), Math.Min(column, active.Column), Math.Max(row, active.Row), Math.Max(column, active.Column)].Address];
        info.SetSelection(range, active, range.AreaCount - 1);
        get_Command().RaiseChanged(SelectionChange.Full);
        return Task.CompletedTask;
    }

    internal struct RunAndCommitStateMachine : IAsyncStateMachine
    {
        internal AsyncTaskMethodBuilder builder;
        internal SheetJobRunner owner;
        internal UiJob job;
        internal CommandContext request;
        internal int state;
        private TaskAwaiter awaiter;

        public void MoveNext()
        {
            SheetJobRunner runner = owner;
            UiJob run = job;
            CommandContext context = request;
            AsyncBridge.Step(ref this, ref builder, ref awaiter, ref state, () => runner.RunAndCommit(run, context));
        }

        public void SetStateMachine(IAsyncStateMachine machine) { builder.SetStateMachine(machine); }
    }

    internal struct RunStateMachine : IAsyncStateMachine
    {
        internal AsyncTaskMethodBuilder builder;
        internal SheetJobRunner owner;
        internal UiJob job;
        internal CommandContext request;
        internal int state;
        private TaskAwaiter awaiter;

        public void MoveNext()
        {
            SheetJobRunner runner = owner;
            UiJob run = job;
            CommandContext context = request;
            AsyncBridge.Step(ref this, ref builder, ref awaiter, ref state, () => runner.Run(run, context));
        }

        public void SetStateMachine(IAsyncStateMachine machine) { builder.SetStateMachine(machine); }
    }

    internal struct RunAndCommitAltStateMachine : IAsyncStateMachine
    {
        internal AsyncTaskMethodBuilder builder;
        internal SheetJobRunner owner;
        internal UiJob job;
        internal CommandContext request;
        internal int state;
        private TaskAwaiter awaiter;

        public void MoveNext()
        {
            SheetJobRunner runner = owner;
            UiJob run = job;
            CommandContext context = request;
            AsyncBridge.Step(ref this, ref builder, ref awaiter, ref state, () => runner.RunAndCommitAlt(run, context));
        }

        public void SetStateMachine(IAsyncStateMachine machine) { builder.SetStateMachine(machine); }
    }
}
