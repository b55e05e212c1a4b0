using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SpreadsheetGear.Commands
{
	/// <summary>
	/// Executes commands and keeps their undo and redo history. A command that supports undo fully
	/// is recorded; one with no undo support makes the history untrustworthy, so it is cleared; one
	/// that is ignored leaves the history as it is.
	/// </summary>
	public sealed class CommandManager : IDisposable
	{
		readonly List<Command> _undo = new List<Command>();
		readonly List<Command> _redo = new List<Command>();
		readonly IPlatformServices _platform;
		readonly CommandState _validator;
		Command _executing;

		internal CommandManager(IPlatformServices platform, CommandState validator)
		{
			_platform = platform;
			_validator = validator;
			UndoSupported = true;
		}

		/// <summary>
		/// The validator that says which commands are enabled for the active window's selection.
		/// </summary>
		internal CommandState ActiveValidator
		{
			get { return _validator; }
		}

		internal Task<CommandState> GetActiveValidatorAsync(UiJob job)
		{
			return Task.FromResult(_validator);
		}

		/// <summary>
		/// Gets or sets whether executed commands are recorded for undo.
		/// </summary>
		public bool UndoSupported { get; set; }

		/// <summary>
		/// True when the last recorded command can be undone.
		/// </summary>
		public bool UndoEnabled
		{
			get { return _undo.Count > 0 && _undo[_undo.Count - 1].HasValidUndoState; }
		}

		/// <summary>
		/// True when an undone command can be redone.
		/// </summary>
		public bool RedoEnabled
		{
			get { return _redo.Count > 0; }
		}

		internal IPlatformServices CommandManagerDelegate
		{
			get { return _platform; }
		}

		/// <summary>
		/// The command being executed or redone, null between commands.
		/// </summary>
		internal Command ExecutingCommand
		{
			get { return _executing; }
		}

		internal async Task<bool> ExecuteAsync(UiJob job, Command command)
		{
			bool done;
			try
			{
				done = await RunAsync(job, command, false);
			}
			catch (Exception exception) when (command.DisplayException)
			{
				command.UIManager.ShowError(AsyncBridge.GetMessage(exception));
				done = false;
			}
			if (!done || command.UndoSupport == CommandUndoSupport.Ignore)
			{
				command.Dispose();
				return done;
			}
			if (command.UndoSupport == CommandUndoSupport.Full && UndoSupported)
			{
				Clear(_redo);
				_undo.Add(command);
			}
			else
			{
				// A change that cannot be undone invalidates everything recorded before it.
				Clear(_undo);
				Clear(_redo);
				command.Dispose();
			}
			return done;
		}

		internal async Task<bool> UndoAsync(UiJob job)
		{
			if (!UndoEnabled)
				return false;
			Command command = Pop(_undo);
			await command.BeforeUndoAsync(job);
			try
			{
				if (command.RunUndo())
					_redo.Add(command);
				else
					command.Dispose();
			}
			finally
			{
				_validator.MarkRefreshPending();
			}
			return true;
		}

		internal async Task<bool> RedoAsync(UiJob job)
		{
			if (!RedoEnabled)
				return false;
			Command command = Pop(_redo);
			bool done = await RunAsync(job, command, true);
			if (done)
				_undo.Add(command);
			else
				command.Dispose();
			return done;
		}

		/// <summary>
		/// Forgets the commands that could be redone.
		/// </summary>
		internal void ClearCommandsRedos()
		{
			Clear(_redo);
		}

		/// <summary>
		/// Forgets the commands of the window's workbook, which is going away.
		/// </summary>
		internal void ClearCommands(CellFormat window)
		{
			IWorkbook workbook = window.Workbook();
			foreach (List<Command> commands in new[] { _undo, _redo })
				commands.RemoveAll(command =>
				{
					if (command.Workbook != workbook)
						return false;
					command.Dispose();
					return true;
				});
		}

		/// <summary>
		/// Forgets the whole history.
		/// </summary>
		public void Dispose()
		{
			Clear(_undo);
			Clear(_redo);
		}

		async Task<bool> RunAsync(UiJob job, Command command, bool redo)
		{
			Command outer = _executing;
			_executing = command;
			try
			{
				await command.BeforeExecuteAsync(job, redo);
				return await command.DoWorkAsync(job, redo);
			}
			finally
			{
				_executing = outer;
				_validator.MarkRefreshPending();
			}
		}

		static Command Pop(List<Command> commands)
		{
			Command command = commands[commands.Count - 1];
			commands.RemoveAt(commands.Count - 1);
			return command;
		}

		static void Clear(List<Command> commands)
		{
			foreach (Command command in commands)
				command.Dispose();
			commands.Clear();
		}
	}
}
