using System.Threading;
using System.Threading.Tasks;
using AsyncContext = UiJob;
using KeyboardParameter = KeyInput;

/// <summary>
/// The asynchronous methods which are used for the KeyDown events on navigating and shapes.
/// </summary>
internal abstract partial class WorksheetShapeKeyHandler : Client
{
	/// <summary>
	/// Runs the first step and, when the first item allows it, the second step.
	/// </summary>
	internal async Task ConditionalRunAsync(AsyncContext context)
	{
		// The first step is awaited before the condition is read, so the check sees the state
		// after that step has run.
		await AsyncBridge.Join<bool>(context, GetEditor().CommitEditAsync(context));
		if (ShapeSelectionHelper.HoldsText(GetSelectedShapes()[0]))
		{
			await AsyncBridge.Join(context, BeginTextEditAsync(context));
		}
	}

	/// <summary>
	/// The Left/Up/Right/Down arrow keys move the selected shapes by one point in the corresponding direction.
	/// </summary>
	/// <returns>True if the selection was moved.</returns>
	private async Task<bool> MoveSelectionAsync(AsyncContext context, KeyboardParameter keys)
	{
		// With either modifier held, the arrow key is left unhandled here and no offset is
		// applied.
		if (keys.AltDown() || keys.ShiftDown())
		{
			return false;
		}
		int columnOffset = 0;
		int rowOffset = 0;
		// Exactly one of the two offsets becomes nonzero. For Left, the column offset is -1 and
		// the row offset is 0.
		switch (keys.Key())
		{
		case KeyCode.Left:
			columnOffset = -1;
			break;
		case KeyCode.Right:
			columnOffset = 1;
			break;
		case KeyCode.Up:
			rowOffset = -1;
			break;
		case KeyCode.Down:
			rowOffset = 1;
			break;
		}
		// The shapes move by one point, and the view shows them where they now are.
		GetView().MoveShapes(columnOffset, rowOffset);
		await AsyncBridge.Await(context, GetView().UpdateAsync(context, GetView().ShapeRange()));
		return true;
	}

	/// <summary>
	/// Pressing the Back or Delete key clears the selected shapes when allowed; the D key is handled when its modifier condition is met.
	/// </summary>
	/// <returns>True if the key was handled.</returns>
	private async Task<bool> EditKeyAsync(AsyncContext context, KeyboardParameter keys)
	{
		bool handled = await AsyncBridge.Await(context, HandleEditKeyAsync(context, keys));
		// The handler that runs first takes precedence. The shape commands are tried only when it
		// declined, no modifier blocks them, and edit commands are allowed.
		if (handled || keys.AltDown() || !GetView().AllowEditCommands)
		{
			return handled;
		}
		KeyCode key = keys.Key();
		if (key == KeyCode.Back || key == KeyCode.Delete)
		{
			if ((await AsyncBridge.Await<CommandState>(context, GetEditStateAsync(context))).CanDeleteShapes())
			{
				SpreadsheetGear.Commands.Command command = new ShapeRangeCommand.ClearShapesCommand(GetView().ShapeRange());
				await AsyncBridge.Await(context, ExecuteCommandAsync(context, command, true));
				handled = true;
			}
		}
		else if (key == KeyCode.D && keys.ControlDown() && !keys.ShiftDown() && (await AsyncBridge.Await<CommandState>(context, GetEditStateAsync(context))).CanDeleteShapes())
		{
			handled = true;
		}
		return handled;
	}

	/// <summary>
	/// The Tab key selects the next visible shape, or the previous one with Shift. The Enter key is not handled.
	/// </summary>
	/// <returns>False for the Enter key, otherwise true.</returns>
	private async Task<bool> CycleShapeAsync(AsyncContext context, KeyboardParameter keys)
	{
		if (keys.Key() == KeyCode.Enter)
		{
			return false;
		}
		if (GetView().IsEditing())
		{
			await AsyncBridge.Await(context, GetView().ConfirmAsync(context, CancellationToken.None));
			return true;
		}
		SpreadsheetGear.Shapes.IShapes shapes = GetView().Worksheet().Shapes;
		int count = shapes.Count;
		// With zero or one shape there is nothing to cycle to. The key is still reported as
		// handled.
		if (count > 1)
		{
			SpreadsheetGear.Shapes.IShape activeShape = GetView().ShapeRange()[0];
			int startIndex = ShapeSelectionHelper.IndexOf(shapes, activeShape);
			int index = startIndex;
			do
			{
				// Shift reverses the direction. The index wraps at either end, so the walk reaches
				// every other shape once before it returns to the start.
				if (keys.ShiftDown())
				{
					index--;
					if (index < 0)
					{
						index = count - 1;
					}
				}
				else
				{
					index++;
					if (index > count - 1)
					{
						index = 0;
					}
				}
				SpreadsheetGear.Shapes.IShape shape = shapes[index];
				if (shape.Visible)
				{
					GetView().SelectShapes(shapes.Range(index));
					break;
				}
			}
			while (index != startIndex);
		}
		return true;
	}

	/// <summary>
	/// Confirms the text edit that is open, else begins the edit of a shape's text.
	/// </summary>
	internal async Task<bool> ToggleTextEditAsync(AsyncContext context)
	{
		if (GetEditor().IsEditOpen())
		{
			await AsyncBridge.Join(context, ConfirmEditAsync(context));
		}
		else
		{
			await AsyncBridge.Join(context, BeginTextEditAsync(context));
		}
		return true;
	}

	/// <summary>
	/// Function keys are passed on first; an unhandled F6 with only the Shift modifier counts as handled when the shape explorer is allowed and present.
	/// </summary>
	/// <returns>True if the key was handled.</returns>
	private async Task<bool> ShapeExplorerKeyAsync(AsyncContext context, KeyboardParameter keys)
	{
		bool handled = await AsyncBridge.Await(context, HandleFunctionKeyAsync(context, keys));
		// F6 is claimed only with Shift alone, and only when the explorer is both allowed and
		// found by name.
		if (!handled && keys.Key() == KeyCode.F6 && !keys.AltDown() && !keys.ControlDown() && keys.ShiftDown() && GetView().AllowShapeExplorer && FindCommand(UiUtility.ShapeExplorerName) != null)
		{
			handled = true;
		}
		return handled;
	}

	/// <summary>
	/// Dispatches a pressed key to its handler and stores whether it was handled.
	/// </summary>
	internal override async Task OnKeyDownAsync(AsyncContext context, KeyboardParameter keys)
	{
		// The handled flag is set to true before dispatch, and every case below then overwrites it
		// with the handler's result.
		keys.SetHandled(true);
		switch (keys.Key())
		{
		case KeyCode.Back:
		case KeyCode.Delete:
		case KeyCode.C:
		case KeyCode.D:
		case KeyCode.V:
		case KeyCode.X:
		case KeyCode.Y:
		case KeyCode.Z:
			keys.SetHandled(await AsyncBridge.Await(context, EditKeyAsync(context, keys)));
			break;
		case KeyCode.Tab:
		case KeyCode.Enter:
			keys.SetHandled(await AsyncBridge.Await(context, CycleShapeAsync(context, keys)));
			break;
		case KeyCode.Escape:
			keys.SetHandled(await AsyncBridge.Await(context, HandleEscapeAsync(context, keys)));
			break;
		case KeyCode.PageUp:
		case KeyCode.PageDown:
			keys.SetHandled(await AsyncBridge.Await(context, PageScrollAsync(context, keys)));
			break;
		case KeyCode.Left:
		case KeyCode.Up:
		case KeyCode.Right:
		case KeyCode.Down:
			keys.SetHandled(await AsyncBridge.Await(context, MoveSelectionAsync(context, keys)));
			break;
		case KeyCode.ProcessKey:
			keys.SetHandled(await AsyncBridge.Await(context, HandleProcessKeyAsync(context, keys)));
			break;
		case KeyCode.F2:
		case KeyCode.F3:
		case KeyCode.F5:
		case KeyCode.F6:
		case KeyCode.F9:
		case KeyCode.F12:
			keys.SetHandled(await AsyncBridge.Await(context, ShapeExplorerKeyAsync(context, keys)));
			break;
		default:
			keys.SetHandled(false);
			break;
		}
	}

	/// <summary>
	/// The PageUp and PageDown keys scroll by one page when the key is not handled otherwise.
	/// </summary>
	/// <returns>Always true.</returns>
	private async Task<bool> PageScrollAsync(AsyncContext context, KeyboardParameter keys)
	{
		// Another handler gets the key first. When it handles the key, no page scroll takes place.
		if (await AsyncBridge.Await(context, HandlePageKeyAsync(context, keys)))
		{
			return true;
		}
		bool unmodified = !keys.AltDown();
		bool pageDown = keys.Key() == KeyCode.PageDown;
		// Each press scrolls one page, and the direction follows the key.
		await AsyncBridge.Await(context, GetView().GetScrollLayout().ApplyAsync(context, unmodified, pageDown ? RefreshMode.Next : RefreshMode.Previous, true, 1));
		return true;
	}

	/// <summary>
	/// Selects the shape at the point (extending the selection when asked), then ends the layer edit.
	/// </summary>
	internal async Task SelectAndEndEditAsync(AsyncContext context, int x, int y, bool extend)
	{
		// The follow-up command always runs after the first one, whatever the first one returns.
		await AsyncBridge.Join<bool>(context, GetView().GetShapeController().SelectAtAsync(context, x, y, extend, RefreshArea.All));
		await AsyncBridge.Join<bool>(context, GetView().GetShapeController().EndLayerEditAsync(context));
	}
}
