/*
 * Holds an AxisController's busy, closed, state and mode fields and its accessors, which reach the
 * workbook, document and command through the CellFormat server. Changes of state are passed to the
 * server. ResetAsync, RefreshAxesAsync and ApplyItemsAsync each fill a state machine and start it,
 * and AsyncBridge.Step then runs the matching body and completes the returned task when that body
 * ends.
 */
using CommandTarget = SheetView;
using SheetServer = CellFormat;
using WorkbookModel = SpreadsheetGear.IWorkbook;

internal abstract partial class AxisController
{
	private bool isBusy;
	private bool isClosed;
	private HandlerState state;
	private HandlerMode mode;

	protected abstract void OnApplyItems(object sender, ItemsArgs args);

	protected abstract void OnReset();

	/// <summary>
	/// A new controller allows horizontal and vertical panning and zoom.
	/// </summary>
	internal AxisController(SheetServer server)
	{
		this.server = server;
		set_Mode(HandlerMode.AllBits);
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal bool get_IsBusy()
	{
		return isBusy;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal void set_IsBusy(bool value)
	{
		isBusy = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal bool get_IsClosed()
	{
		return isClosed;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal void set_IsClosed(bool value)
	{
		isClosed = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal WorkbookModel get_Workbook()
	{
		return get_Document().ActiveWorkbook();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal Document get_Document()
	{
		// The cast gives null when the active target is not a Document, and get_Workbook goes
		// through this result.
		return get_Command().GetActiveTarget() as Document;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal CommandTarget get_Target()
	{
		return get_Command().GetActiveTarget();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal SheetCommandBase get_Command()
	{
		return server.GetSheetCommand();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal WorkbookCloser get_Closer()
	{
		return server.GetCloser();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal HandlerState get_State()
	{
		return state;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal void set_State(HandlerState value)
	{
		// Only a real change is stored and reported, so setting the same state twice notifies the
		// server once.
		if (state != value)
		{
			state = value;
			server.OnStateChanged(state);
		}
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal HandlerMode get_Mode()
	{
		return mode;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal void set_Mode(HandlerMode value)
	{
		mode = value;
	}

	internal System.Threading.Tasks.Task ResetAsync(UiJob job, object sender, ResetArgs args)
	{
		ResetStateMachine stateMachine = new ResetStateMachine();
		stateMachine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
		stateMachine.owner = this;
		stateMachine.job = job;
		stateMachine.args = args;
		// State -1 tells Step that the body has not started; Start calls MoveNext on this thread,
		// so the body begins before the task is returned.
		stateMachine.state = -1;
		stateMachine.builder.Start<ResetStateMachine>(ref stateMachine);
		return stateMachine.builder.Task;
	}

	internal System.Threading.Tasks.Task RefreshAxesAsync(UiJob job, object sender, AxesArgs args)
	{
		RefreshAxesStateMachine stateMachine = new RefreshAxesStateMachine();
		stateMachine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
		stateMachine.owner = this;
		stateMachine.job = job;
		stateMachine.args = args;
		stateMachine.state = -1;
		stateMachine.builder.Start<RefreshAxesStateMachine>(ref stateMachine);
		return stateMachine.builder.Task;
	}

	internal System.Threading.Tasks.Task ApplyItemsAsync(UiJob job, object sender, ItemsArgs args)
	{
		ApplyItemsStateMachine stateMachine = new ApplyItemsStateMachine();
		stateMachine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
		stateMachine.owner = this;
		stateMachine.job = job;
		stateMachine.sender = sender;
		stateMachine.args = args;
		stateMachine.state = -1;
		stateMachine.builder.Start<ApplyItemsStateMachine>(ref stateMachine);
		return stateMachine.builder.Task;
	}

	[System.Runtime.CompilerServices.SpecialName]
	private SheetView get_View()
	{
		return server.GetSheetView();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal virtual bool IsStateActive()
	{
		HandlerState current = get_State();
		// Pending has the same value as Running, so a pending manipulation also counts as active.
		return current == HandlerState.Starting || current == HandlerState.Running;
	}

	internal virtual System.Threading.Tasks.Task HandleAsync(UiJob job, object sender, HandledArgs args)
	{
		// This default marks the request handled and finishes at once; a subclass can override it.
		args.set_Handled(true);
		return AsyncBridge.CompletedTask;
	}
}
