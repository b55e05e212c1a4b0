/// <summary>
/// A command the host's window hands the editor: which one, and what gave it.
/// </summary>
internal sealed class CommandInput
{
	private readonly CommandKind command;
	private readonly CommandTrigger trigger;

	internal CommandInput(CommandKind command, CommandTrigger trigger)
	{
		this.command = command;
		this.trigger = trigger;
	}

	internal CommandKind Command() { return command; }

	internal CommandTrigger Trigger() { return trigger; }
}

/// <summary>
/// The commands the editor takes.
/// </summary>
internal enum CommandKind { Escape, CancelEdit }

/// <summary>
/// What gave a command: its key (Default), or a menu.
/// </summary>
internal enum CommandTrigger { Default, Menu }
