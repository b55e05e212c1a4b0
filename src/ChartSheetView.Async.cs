using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using SpreadsheetGear.Shapes;
using ResolvedValue = HitResult;
using SheetState = ShapeEditorBase;
using ValueProvider = ShapeTarget;
using ViewElement = SheetView;

internal abstract partial class ChartSheetView : ViewElement, IEditTarget, IValueSource
{
    /// <summary>
    /// Tries the shapes of the chart at the current position first; only when they yield nothing
    /// does it fall back to the result of no hit, with no position active.
    /// </summary>
    internal async Task<ResolvedValue> ResolvePositionValueAsync(UiJob job)
    {
        ResolvedValue value = await AsyncBridge.Await(job, GetSheetState().ResolveShapeAsync(job, chartView, position));
        if (value != null)
        {
            return value;
        }
        return GetSheetState().SetShapeIndex(-1);
    }

    /// <summary>
    /// Order of preference: the active provider while the interaction is active, then the default
    /// provider if it accepts the state, else null. The shapes of the chart come before both: the
    /// view offers the state of its shape editor first (GetHandlerAsync).
    /// </summary>
    internal async Task<ValueProvider> ResolveOrFallbackAsync(PointerInput state, UiJob job)
    {
        if (state.IsActive)
        {
            return executionTarget;
        }
        if (await AsyncBridge.Await(job, defaultTarget.CanHandleAsync(job, state)))
        {
            return defaultTarget;
        }
        return null;
    }

    /// <summary>
    /// Returns false without starting an edit when the sheet protects its contents or the window
    /// allows no edit commands; otherwise the edit of the chart's layer has already begun (the
    /// selection controller has its editor activate it) when true is returned.
    /// </summary>
    internal async Task<bool> CanEditAsync(UiJob job)
    {
        if (!IsEditable() || !Window().AllowEditCommands)
        {
            return false;
        }
        await AsyncBridge.Await(job, ((IShapeViewHost)Style()).BeginEditAsync(job));
        return true;
    }

    internal async Task RefreshHostAsync(UiJob job, RefreshArea area)
    {
        // The host refresh is awaited before invalidating so layout and selection are redrawn from
        // refreshed state.
        await AsyncBridge.Await(job, HostContext().RefreshAsync(job));
        Invalidate(area, InvalidateFlags.Layout | InvalidateFlags.Selection);
    }

    // ---- The sheet state, the position looked at, and the state machines of the async members of
    // ChartSheetView.cs, which run the bodies above.

    private SheetState sheetState;
    private int position;

    internal abstract SheetState CreateSheetState();

    internal struct ResolveValueStateMachine : IAsyncStateMachine
    {
        internal AsyncTaskMethodBuilder<ResolvedValue> builder;
        internal ChartSheetView owner;
        internal UiJob job;
        internal int state;
        private TaskAwaiter<ResolvedValue> awaiter;

        public void MoveNext()
        {
            ChartSheetView view = owner;
            UiJob run = job;
            Step(ref this, ref builder, ref awaiter, ref state, () => view.ResolvePositionValueAsync(run));
        }

        public void SetStateMachine(IAsyncStateMachine machine) { builder.SetStateMachine(machine); }
    }

    internal struct ResolveOrFallbackStateMachine : IAsyncStateMachine
    {
        internal AsyncTaskMethodBuilder<ShapeTarget> builder;
        internal ChartSheetView owner;
        internal UiJob job;
        internal PointerInput target;
        internal int state;
        private TaskAwaiter<ShapeTarget> awaiter;

        public void MoveNext()
        {
            ChartSheetView view = owner;
            UiJob run = job;
            PointerInput aim = target;
            Step(ref this, ref builder, ref awaiter, ref state, () => view.ResolveOrFallbackAsync(aim, run));
        }

        public void SetStateMachine(IAsyncStateMachine machine) { builder.SetStateMachine(machine); }
    }

    internal struct CanEditStateMachine : IAsyncStateMachine
    {
        internal AsyncTaskMethodBuilder<bool> builder;
        internal ChartSheetView owner;
        internal UiJob job;
        internal int state;
        private TaskAwaiter<bool> awaiter;

        public void MoveNext()
        {
            ChartSheetView view = owner;
            UiJob run = job;
            Step(ref this, ref builder, ref awaiter, ref state, () => view.CanEditAsync(run));
        }

        public void SetStateMachine(IAsyncStateMachine machine) { builder.SetStateMachine(machine); }
    }

    internal struct ApplyStateMachine : IAsyncStateMachine
    {
        internal AsyncTaskMethodBuilder builder;
        internal ChartSheetView owner;
        internal UiJob job;
        internal RefreshArea action;
        internal int state;
        private TaskAwaiter awaiter;

        public void MoveNext()
        {
            ChartSheetView view = owner;
            UiJob run = job;
            RefreshArea area = action;
            AsyncBridge.Step(ref this, ref builder, ref awaiter, ref state, () => view.RefreshHostAsync(run, area));
        }

        public void SetStateMachine(IAsyncStateMachine machine) { builder.SetStateMachine(machine); }
    }

    /// <summary>
    /// One step of a state machine above: the first starts the body and, while it runs, waits for
    /// it; the step after it ends completes the builder with its result.
    /// </summary>
    private static void Step<TMachine, T>(ref TMachine machine, ref AsyncTaskMethodBuilder<T> builder, ref TaskAwaiter<T> awaiter, ref int state, Func<Task<T>> body)
        where TMachine : IAsyncStateMachine
    {
        if (state == -1)
        {
            awaiter = body().GetAwaiter();
            state = 0;
            if (!awaiter.IsCompleted)
            {
                builder.AwaitUnsafeOnCompleted(ref awaiter, ref machine);
                return;
            }
        }
        try { builder.SetResult(awaiter.GetResult()); }
        catch (Exception e) { builder.SetException(e); }
    }
}
