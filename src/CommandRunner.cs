using System.Threading.Tasks;
using System;

internal partial class CommandRunner
{
	/// <summary>
	/// Commit runs only after the handler's task completes, so an exception from the handler or
	/// Execute skips it.
	/// </summary>
	internal async Task RunAndCommit(UiJob job, CommandContext context)
	{
		CommandHandler handler = await AsyncBridge.WrapResult(job, this.GetHandler(job));
		await AsyncBridge.Wrap(job, handler.Execute(job, context));
		this.GetCommitter().Commit(context);
	}

	/// <summary>
	/// Runs the alternate path, and unlike the other two methods never commits the context.
	/// </summary>
	internal async Task Run(UiJob job, CommandContext context)
	{
		CommandHandler handler = await AsyncBridge.WrapResult(job, this.GetHandler(job));
		await AsyncBridge.Wrap(job, handler.ExecuteAlternate(job, context));
	}

	internal async Task RunAndCommitAlt(UiJob job, CommandContext context)
	{
		CommandHandler handler = await AsyncBridge.WrapResult(job, this.GetHandler(job));
		await AsyncBridge.Wrap(job, handler.ExecuteAlternate(job, context));
		this.GetCommitter().Commit(context);
	}
}
