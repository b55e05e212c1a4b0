using CommandTarget = SheetView;
using CommitRequest = CommandContext;
using EditState = SelectionEditorBase;
using JobResult = Client;
using RunRequest = CommandContext;
using SheetServer = CellFormat;
using WorkbookModel = SpreadsheetGear.IWorkbook;

internal partial class SheetJobRunner
{
	[System.Runtime.CompilerServices.SpecialName]
	internal SheetView get_View()
	{
		return get_Server().GetSheetView();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal EditState get_Editor()
	{
		return get_Server().GetCloser().Editor();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal CommandTarget get_Target()
	{
		// Nothing is cached here, so two calls can return different targets if the active one
		// changes in between.
		return get_Command().GetActiveTarget();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal SheetCommandBase get_Command()
	{
		return get_Server().GetSheetCommand();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal SheetServer get_Server()
	{
		return server;
	}

	internal void Reset()
	{
		// Intentionally does nothing; the runner holds no per-job state to clear.
		return;
	}

	internal System.Threading.Tasks.Task RunAndCommitAsync(UiJob job, CommitRequest request)
	{
		RunAndCommitStateMachine stateMachine = new RunAndCommitStateMachine();
		stateMachine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
		stateMachine.owner = this;
		stateMachine.job = job;
		stateMachine.request = request;
		stateMachine.state = -1;
		// State -1 marks the machine as not yet started. Start runs the body on the calling thread
		// up to the first await that is not complete, so work can begin before this method
		// returns.
		stateMachine.builder.Start<RunAndCommitStateMachine>(ref stateMachine);
		return stateMachine.builder.Task;
	}

	internal System.Threading.Tasks.Task RunAsync(UiJob job, RunRequest request)
	{
		RunStateMachine stateMachine = new RunStateMachine();
		stateMachine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
		stateMachine.owner = this;
		stateMachine.job = job;
		stateMachine.request = request;
		stateMachine.state = -1;
		stateMachine.builder.Start<RunStateMachine>(ref stateMachine);
		// The returned task finishes only when the whole job body ends, and it carries any
		// exception thrown there.
		return stateMachine.builder.Task;
	}

	internal System.Threading.Tasks.Task RunAndCommitAltAsync(UiJob job, CommitRequest request)
	{
		RunAndCommitAltStateMachine stateMachine = new RunAndCommitAltStateMachine();
		stateMachine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
		stateMachine.owner = this;
		stateMachine.job = job;
		stateMachine.request = request;
		stateMachine.state = -1;
		stateMachine.builder.Start<RunAndCommitAltStateMachine>(ref stateMachine);
		return stateMachine.builder.Task;
	}

	private System.Threading.Tasks.Task<JobResult> ExecuteAsync(UiJob job)
	{
		// The target is looked up again on each call, so the job runs against whatever target is
		// active at that moment.
		return get_Target().GetKeyHandlerAsync(job);
	}

	internal SheetJobRunner(SheetServer server)
	{
		this.server = server;
	}
}
internal abstract partial class AxisController
{
	private bool isBusy;
	private bool isClosed;
	private HandlerState state;
	private HandlerMode mode;

	protected abstract void OnApplyItems(object sender, ItemsArgs args);

	protected abstract void OnReset();

	internal AxisController(SheetServer server)
	{
		this.server = server;
		// A new handler starts with every mode bit set. Unlike State, a mode change never notifies
		// the server.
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
		// `as` yields null when the active target is not a Document, and get_Workbook then throws
		// a NullReferenceException.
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
		// The server is told only when the value actually changes, so setting the same state again
		// raises nothing. The field is assigned first, so the server's handler already reads the
		// new state.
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
		stateMachine.state = -1;
		stateMachine.builder.Start<ResetStateMachine>(ref stateMachine);
		// Callers await this task to know when the reset has finished.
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
		// Active means Starting or Running only; every other state counts as inactive.
		HandlerState current = get_State();
		return current == HandlerState.Starting || current == HandlerState.Running;
	}

	internal virtual System.Threading.Tasks.Task HandleAsync(UiJob job, object sender, HandledArgs args)
	{
		// By default the event is marked handled and the task is already complete, so callers
		// never wait here.
		args.set_Handled(true);
		return AsyncBridge.CompletedTask;
	}
}
internal abstract class CancelableArgs
{
	[System.Runtime.CompilerServices.SpecialName]
	internal abstract bool get_Cancel();

	[System.Runtime.CompilerServices.SpecialName]
	internal abstract void set_Cancel(bool value);
}
internal abstract class ResetArgs
{
	[System.Runtime.CompilerServices.SpecialName]
	internal abstract bool get_Handled();

	[System.Runtime.CompilerServices.SpecialName]
	internal abstract void set_Handled(bool value);

	[System.Runtime.CompilerServices.SpecialName]
	internal abstract SpreadsheetGear.IRange get_Range();

	internal abstract void Complete();

	internal abstract RequestStage GetStage();
}
internal abstract class AxesArgs
{
	[System.Runtime.CompilerServices.SpecialName]
	internal abstract AxisInfo get_OldAxis();

	[System.Runtime.CompilerServices.SpecialName]
	internal abstract AxisInfo get_NewAxis();

	[System.Runtime.CompilerServices.SpecialName]
	internal abstract bool get_Handled();

	[System.Runtime.CompilerServices.SpecialName]
	internal abstract void set_Handled(bool value);

	[System.Runtime.CompilerServices.SpecialName]
	internal abstract bool get_IsRows();

	[System.Runtime.CompilerServices.SpecialName]
	internal abstract SpreadsheetGear.IRange get_Range();

	internal abstract void Complete();

	// ---- What the axis controller asks of a move of the manipulation: its stage, whether it goes
	// on by inertia, and how far it moved.

	internal abstract RequestStage GetStage();

	internal abstract bool IsRepeatable();

	internal abstract void Repeat();

	internal AxisInfo GetDelta()
	{
		return get_NewAxis().Minus(get_OldAxis());
	}
}
internal abstract class HandledArgs
{
	[System.Runtime.CompilerServices.SpecialName]
	internal abstract bool get_Handled();

	[System.Runtime.CompilerServices.SpecialName]
	internal abstract void set_Handled(bool value);
}
