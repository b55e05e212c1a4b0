using System.Runtime.CompilerServices;
using System.Threading.Tasks;

/// <summary>
/// The window an AxisController runs in, the item of the active view a manipulation moves, and the
/// state machines its Reset, RefreshAxes and ApplyItems stubs start, which run the bodies of
/// AxisController.cs.
/// </summary>
internal abstract partial class AxisController
{
    private readonly CellFormat server;
    private AxisItem primary;

    /// <summary>
    /// The item of the active view, made again when another view becomes active.
    /// </summary>
    internal AxisItem GetPrimaryItem()
    {
        if (primary == null || primary.View() != get_View())
            primary = new AxisItem(get_View());
        return primary;
    }

    /// <summary>
    /// The items a manipulation may end on, the primary one among them.
    /// </summary>
    internal AxisLayout GetLayout() { return new AxisLayout(GetPrimaryItem()); }

    internal struct ResetStateMachine : IAsyncStateMachine
    {
        internal AsyncTaskMethodBuilder builder;
        internal AxisController owner;
        internal UiJob job;
        internal ResetArgs args;
        internal int state;
        private TaskAwaiter awaiter;

        public void MoveNext()
        {
            AxisController controller = owner;
            UiJob run = job;
            ResetArgs request = args;
            AsyncBridge.Step(ref this, ref builder, ref awaiter, ref state, () => controller.Reset(request, run));
        }

        public void SetStateMachine(IAsyncStateMachine machine) { builder.SetStateMachine(machine); }
    }

    internal struct RefreshAxesStateMachine : IAsyncStateMachine
    {
        internal AsyncTaskMethodBuilder builder;
        internal AxisController owner;
        internal UiJob job;
        internal AxesArgs args;
        internal int state;
        private TaskAwaiter awaiter;

        public void MoveNext()
        {
            AxisController controller = owner;
            UiJob run = job;
            AxesArgs request = args;
            AsyncBridge.Step(ref this, ref builder, ref awaiter, ref state, () => controller.RefreshAxes(request, run));
        }

        public void SetStateMachine(IAsyncStateMachine machine) { builder.SetStateMachine(machine); }
    }

    internal struct ApplyItemsStateMachine : IAsyncStateMachine
    {
        internal AsyncTaskMethodBuilder builder;
        internal AxisController owner;
        internal UiJob job;
        internal object sender;
        internal ItemsArgs args;
        internal int state;
        private TaskAwaiter awaiter;

        public void MoveNext()
        {
            AxisController controller = owner;
            UiJob run = job;
            object context = sender;
            ItemsArgs request = args;
            AsyncBridge.Step(ref this, ref builder, ref awaiter, ref state, () => controller.ApplyItems(request, run, context));
        }

        public void SetStateMachine(IAsyncStateMachine machine) { builder.SetStateMachine(machine); }
    }
}

/// <summary>
/// Where a manipulation stands: idle, starting, running (its moves are pending until it ends on an
/// item), applied, or reset. It runs in the window while starting or running.
/// </summary>
internal enum HandlerState { Idle, Starting, Running, Pending = Running, Applied, Reset }

/// <summary>
/// What a manipulation may do: pan along either axis, and zoom.
/// </summary>
[System.Flags]
internal enum HandlerMode { None = 0, Horizontal = 1, Vertical = 2, Zoom = 4, AllBits = 7 }
