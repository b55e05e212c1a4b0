/*
 * Gives SheetJobRunner its accessors, its three async entry points and its constructor. Each
 * accessor reaches, directly or through another, the server passed to the constructor: the view,
 * the editor through the closer, the command, and the command's active target. Each entry point
 * fills a struct state machine with the runner, job and request and starts it with an
 * AsyncTaskMethodBuilder. That machine's MoveNext passes the matching RunAndCommit, Run or
 * RunAndCommitAlt call to AsyncBridge.Step.
 */
using CommandTarget = SheetView;
using CommitRequest = CommandContext;
using JobResult = Client;
using RunRequest = CommandContext;
using SheetServer = CellFormat;

internal partial class SheetJobRunner
{
	[System.Runtime.CompilerServices.SpecialName]
	internal SheetView get_View()
	{
		return get_Server().GetSheetView();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal SelectionEditorBase get_Editor()
	{
		return get_Server().GetCloser().Editor();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal CommandTarget get_Target()
	{
		// The target is looked up again on each call, so ExecuteAsync reaches whichever target is
		// active at that moment.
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
	}

	internal System.Threading.Tasks.Task RunAndCommitAsync(UiJob job, CommitRequest request)
	{
		RunAndCommitStateMachine stateMachine = new RunAndCommitStateMachine();
		stateMachine.builder = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
		stateMachine.owner = this;
		stateMachine.job = job;
		stateMachine.request = request;
		stateMachine.state = -1;
		// Start runs the first MoveNext at once on the calling thread, so the work begins before
		// the task is returned.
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
		return get_Target().GetKeyHandlerAsync(job);
	}

	internal SheetJobRunner(SheetServer server)
	{
		// The server is the runner's only state, and every accessor above goes through it.
		this.server = server;
	}
}
