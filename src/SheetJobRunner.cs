/*
 * Runs a sheet job by first getting a command handler from ExecuteAsync and then executing the
 * context's command. The three variants differ only in the flag passed to the handler and in
 * whether the editor commits afterwards.
 */
using System.Threading.Tasks;
using System;
using CommandHandler = Client;

internal partial class SheetJobRunner
{
	internal async Task RunAndCommit(UiJob job, CommandContext context)
	{
		CommandHandler handler = await AsyncBridge.WrapResult(job, this.ExecuteAsync(job));
		await AsyncBridge.Wrap(job, handler.ExecuteCommandAsync(job, context.GetCommand(), false));
		// The commit runs only after the command has finished.
		this.get_Editor().Commit();
	}

	internal async Task Run(UiJob job, CommandContext context)
	{
		CommandHandler handler = await AsyncBridge.WrapResult(job, this.ExecuteAsync(job));
		// This variant passes true and does not commit.
		await AsyncBridge.Wrap(job, handler.ExecuteCommandAsync(job, context.GetCommand(), true));
	}

	internal async Task RunAndCommitAlt(UiJob job, CommandContext context)
	{
		CommandHandler handler = await AsyncBridge.WrapResult(job, this.ExecuteAsync(job));
		await AsyncBridge.Wrap(job, handler.ExecuteCommandAsync(job, context.GetCommand(), true));
		this.get_Editor().Commit();
	}
}
