using System.Threading.Tasks;

/// <summary>
/// The asynchronous methods which are used for the KeyDown events on navigating and shapes.
/// </summary>
internal abstract partial class 譴 : 觫
{
	/// <summary>
	/// Runs the first step and, when the first item allows it, the second step.
	/// </summary>
	internal async Task ConditionalRunAsync(AsyncContext context)
	{
		// The first step is awaited before the condition is read, so the check sees the state
		// after that step has run.
		await AsyncBridge.鲁<bool>(context, 鼐().鴄(context));
		if (腍.ꀖ(鯾()[0]))
		{
			await AsyncBridge.鴄(context, 鲁(context));
		}
	}

	/// <summary>
	/// The Left/Up/Right/Down arrow keys move the selection by one cell in the corresponding direction.
	/// </summary>
	/// <returns>True if the selection was moved.</returns>
	private async Task<bool> MoveSelectionAsync(AsyncContext context, KeyboardParameter keys)
	{
		// With either modifier held, the arrow key is left unhandled here and no offset is
		// applied.
		if (keys.麍() || keys.鸊())
		{
			return false;
		}
		int columnOffset = 0;
		int rowOffset = 0;
		// Exactly one of the two offsets becomes nonzero. For Left, the column offset is -1 and
		// the row offset is 0.
		switch (keys.鲁())
		{
		case 攓.Left:
			columnOffset = -1;
			break;
		case 攓.Right:
			columnOffset = 1;
			break;
		case 攓.Up:
			rowOffset = -1;
			break;
		case 攓.Down:
			rowOffset = 1;
			break;
		}
		// This call comes before the move that follows, and the move passes the same offsets for
		// both pairs of arguments.
		鶇().鲁();
		鶇().鯾(columnOffset, rowOffset, columnOffset, rowOffset, 稣.鶇);
		await AsyncBridge.鴄(context, 鶇().鲁(context));
		return true;
	}

	/// <summary>
	/// Pressing the Back or Delete key clears the selected shapes when allowed; the D key is handled when its modifier condition is met.
	/// </summary>
	/// <returns>True if the key was handled.</returns>
	private async Task<bool> EditKeyAsync(AsyncContext context, KeyboardParameter keys)
	{
		bool handled = await AsyncBridge.鲁<bool>(context, 鴄(context, keys));
		// The handler that runs first takes precedence. The shape commands are tried only when it
		// declined, no modifier blocks them, and edit commands are allowed.
		if (handled || keys.麍() || !((觫)this).鯾().AllowEditCommands)
		{
			return handled;
		}
		攓 key = keys.鲁();
		if (key == 攓.Back || key == 攓.Delete)
		{
			if ((await AsyncBridge.鲁<亏>(context, ((觫)this).鯾(context))).쇜())
			{
				SpreadsheetGear.Commands.Command command = new 儞.ClearShapesCommand(鯾());
				await AsyncBridge.鲁<bool>(context, 鯾(context, command, true));
				handled = true;
			}
		}
		else if (key == 攓.D && keys.鼐() && !keys.鸊() && (await AsyncBridge.鲁<亏>(context, ((觫)this).鯾(context))).쇜())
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
		if (keys.鲁() == 攓.Enter)
		{
			return false;
		}
		if (鼐().侕())
		{
			await AsyncBridge.鴄(context, 鯾(context));
			return true;
		}
		SpreadsheetGear.Shapes.IShapes shapes = 鲁();
		int count = shapes.Count;
		// With zero or one shape there is nothing to cycle to. The key is still reported as
		// handled.
		if (count > 1)
		{
			SpreadsheetGear.Shapes.IShape activeShape = 鸊().龓();
			int startIndex = 腍.鲁(shapes, activeShape);
			int index = startIndex;
			do
			{
				// Shift reverses the direction. The index wraps at either end, so the walk reaches
				// every other shape once before it returns to the start.
				if (keys.鸊())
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
					await AsyncBridge.鴄(context, 鯾(context, shape, 檴.鲁, 樱.鲁));
					break;
				}
			}
			while (index != startIndex);
		}
		return true;
	}

	/// <summary>
	/// Runs one of two navigation steps, depending on the current state.
	/// </summary>
	internal async Task<bool> NavigateAsync(AsyncContext context)
	{
		if (鼐().侕())
		{
			await AsyncBridge.鴄(context, 鯾(context));
		}
		else
		{
			await AsyncBridge.鴄(context, 鲁(context));
		}
		return true;
	}

	/// <summary>
	/// Function keys are passed on first; an unhandled F6 with only the Shift modifier counts as handled when the shape explorer is allowed and present.
	/// </summary>
	/// <returns>True if the key was handled.</returns>
	private async Task<bool> ShapeExplorerKeyAsync(AsyncContext context, KeyboardParameter keys)
	{
		bool handled = await AsyncBridge.鲁<bool>(context, 鲁(context, keys));
		// F6 is claimed only with Shift alone, and only when the explorer is both allowed and
		// found by name.
		if (!handled && keys.鲁() == 攓.F6 && !keys.麍() && !keys.鼐() && keys.鸊() && ((觫)this).鯾().AllowShapeExplorer && ((觫)this).鯾("ShapeExplorer") != null)
		{
			handled = true;
		}
		return handled;
	}

	/// <summary>
	/// Dispatches a pressed key to its handler and stores whether it was handled.
	/// </summary>
	internal async Task DispatchKeyAsync(AsyncContext context, KeyboardParameter keys)
	{
		// The handled flag is set to true before dispatch, and every case below then overwrites it
		// with the handler's result.
		keys.鲁(true);
		switch (keys.鲁())
		{
		case 攓.Back:
		case 攓.Delete:
		case 攓.C:
		case 攓.D:
		case 攓.V:
		case 攓.X:
		case 攓.Y:
		case 攓.Z:
			keys.鲁(await AsyncBridge.鲁<bool>(context, EditKeyAsync(context, keys)));
			break;
		case 攓.Tab:
		case 攓.Enter:
			keys.鲁(await AsyncBridge.鲁<bool>(context, CycleShapeAsync(context, keys)));
			break;
		case 攓.Escape:
			keys.鲁(await AsyncBridge.鲁<bool>(context, 鶇(context, keys)));
			break;
		case 攓.PageUp:
		case 攓.PageDown:
			keys.鲁(await AsyncBridge.鲁<bool>(context, PageScrollAsync(context, keys)));
			break;
		case 攓.Left:
		case 攓.Up:
		case 攓.Right:
		case 攓.Down:
			keys.鲁(await AsyncBridge.鲁<bool>(context, MoveSelectionAsync(context, keys)));
			break;
		case 攓.ProcessKey:
			keys.鲁(await AsyncBridge.鲁<bool>(context, ꄜ(context, keys)));
			break;
		case 攓.F2:
		case 攓.F3:
		case 攓.F5:
		case 攓.F6:
		case 攓.F9:
		case 攓.F12:
			keys.鲁(await AsyncBridge.鲁<bool>(context, ShapeExplorerKeyAsync(context, keys)));
			break;
		default:
			keys.鲁(false);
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
		if (await AsyncBridge.鲁<bool>(context, 鯾(context, keys)))
		{
			return true;
		}
		bool unmodified = !keys.麍();
		bool pageDown = keys.鲁() == 攓.PageDown;
		// Each press scrolls one page, and the direction follows the key.
		await AsyncBridge.鲁<bool>(context, ((觫)this).鶇().鯾(context, unmodified, pageDown ? RefreshMode.Next : RefreshMode.Previous, true, 1));
		return true;
	}

	/// <summary>
	/// Runs a command with the given values and then the follow-up command.
	/// </summary>
	internal async Task RunSequentialCommandAsync(AsyncContext context, int firstValue, int secondValue, bool option)
	{
		// The follow-up command always runs after the first one, whatever the first one returns.
		await AsyncBridge.鲁<bool>(context, 鶇().鯾(context, firstValue, secondValue, option, 곡.All));
		await AsyncBridge.鲁<bool>(context, 鶇().鶇(context));
	}
}
