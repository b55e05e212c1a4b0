/*
 * Handles keys while shapes are the focus. Key-down sends each key to an escape, page, arrow, edit
 * or function-key handler, and the overridden handlers first ask the base implementation. Delete
 * clears the selected shapes through a command when the sheet's permission allows it. Escape
 * changes the shape selection through the session given at construction, and page keys scroll the
 * view. Key-up is always claimed, and text input does nothing.
 */
using System.Threading.Tasks;
using SpreadsheetGear.Commands;
using KeyHandler = Client;
using KeyHandlerHost = CellFormat;
using SelectionFlags = RefreshArea;
using ShapeSelection = SpreadsheetGear.Shapes.IShapeRange;
using ShapeSelectionInfo = CommandState;

abstract class ShapeKeyHandler : KeyHandler
{
  /// <summary>
  /// This session reads and changes the shape selection. It is set once in the constructor.
  /// </summary>
  private readonly CellFormat session;

  internal ShapeKeyHandler(KeyHandlerHost host, CellFormat session) : base(host)
  {
    this.session = session;
  }

  internal CellFormat Session() => session;

  internal override async Task<bool> HandleEditKeyAsync(UiJob job, KeyInput args)
  {
    bool handled = await AsyncBridge.Await(job, base.HandleEditKeyAsync(job, args));
    // Only a plain Delete, with no Alt or Ctrl and with edit commands allowed by the view, goes
    // on. A key the base already handled returns unchanged.
    if (handled || args.AltDown() || args.ControlDown() || !GetView().AllowEditCommands || args.Key() != KeyCode.Delete)
      return handled;
    ShapeSelection selection = CurrentSelection(job);
    if (selection is null)
      return handled;
    ShapePermission permission = ShapeSelectionHelper.PermissionOf(selection.Sheet);
    // Clearing goes ahead only when the sheet's permission is Full.
    if (permission == ShapePermission.None || permission != ShapePermission.Full)
      return handled;
    ShapeSelectionInfo shapes = await AsyncBridge.Await(job, GetEditStateAsync(job));
    if (!shapes.HasShapes())
      return handled;
    // The command takes its shapes from the edit state read above, not from the session selection.
    Command command = new ShapeRangeCommand.ClearShapesCommand(shapes.ShapeRange());
    await AsyncBridge.Await(job, ExecuteCommandAsync(job, command, true));
    // Once the clear command has run, Delete counts as handled.
    return true;
  }

  internal override async Task<bool> HandleFunctionKeyAsync(UiJob job, KeyInput args)
  {
    bool handled = await AsyncBridge.Await(job, base.HandleFunctionKeyAsync(job, args));
    // Ctrl+F6 is claimed when the chart explorer option is on and FindCommand finds the
    // "ChartExplorer" tool window, which it activates.
    if (!handled && args.Key() == KeyCode.F6 && !args.AltDown() && !args.ShiftDown() && args.ControlDown() && GetView().AllowChartExplorer && FindCommand(UiUtility.ChartExplorerName) != null)
      handled = true;
    return handled;
  }

  internal override async Task OnKeyDownAsync(UiJob job, KeyInput args)
  {
    // The key is claimed by default. Each listed case replaces this with its handler's answer, and
    // unlisted keys are released.
    args.SetHandled(true);
    switch (args.Key())
    {
      case KeyCode.Escape:
        args.SetHandled(await AsyncBridge.Await(job, HandleEscapeAsync(job, args)));
        break;
      case KeyCode.PageUp:
      case KeyCode.PageDown:
        args.SetHandled(await AsyncBridge.Await(job, HandlePageKeyAsync(job, args)));
        break;
      case KeyCode.Left:
      case KeyCode.Up:
      case KeyCode.Right:
      case KeyCode.Down:
        // An arrow is claimed unless Alt or Ctrl is held. Nothing else is done with it.
        args.SetHandled(IsArrowKeyHandled(args));
        break;
      case KeyCode.Delete:
      // These letter keys reach the edit handler, but the override above acts only on Delete, so
      // C, V, X, Y and Z rely on the base result.
      case KeyCode.C:
      case KeyCode.V:
      case KeyCode.X:
      case KeyCode.Y:
      case KeyCode.Z:
        args.SetHandled(await AsyncBridge.Await(job, HandleEditKeyAsync(job, args)));
        break;
      case KeyCode.F2:
      case KeyCode.F3:
      case KeyCode.F6:
      case KeyCode.F9:
      case KeyCode.F12:
        args.SetHandled(await AsyncBridge.Await(job, HandleFunctionKeyAsync(job, args)));
        break;
      default:
        args.SetHandled(false);
        break;
    }
  }

  internal override Task OnTextInputAsync(UiJob job, TextInput args)
  {
    return AsyncBridge.CompletedTask;
  }

  internal override Task OnKeyUpAsync(UiJob job, KeyInput args)
  {
    // Every key-up is claimed, whatever the key.
    args.SetHandled(true);
    return AsyncBridge.CompletedTask;
  }

  internal override async Task<bool> HandlePageKeyAsync(UiJob job, KeyInput args)
  {
    bool handled = await AsyncBridge.Await(job, base.HandlePageKeyAsync(job, args));
    if (!handled)
    {
      // Alt switches page keys to horizontal scrolling. For example, Alt+PageDown passes vertical
      // as false with RefreshMode.Forward.
      bool vertical = !args.AltDown();
      bool down = args.Key() == KeyCode.PageDown;
      await AsyncBridge.Await(job, GetView().GetScrollLayout().ApplyAsync(job, vertical, down ? RefreshMode.Forward : RefreshMode.Backward, true, 1));
      // Once the scroll has been applied, the key counts as handled.
      handled = true;
    }
    return handled;
  }

  private bool IsArrowKeyHandled(KeyInput args)
  {
    if (args.AltDown() || args.ControlDown())
      return false;
    return true;
  }

  private async Task<bool> HandleEscapeAsync(UiJob job, KeyInput args)
  {
    // Escape is claimed even when there is no selection to change.
    await AsyncBridge.Await(job, ClearSelectionAsync(job, SelectionAction.Clear, SelectionTarget.Shapes));
    return true;
  }

  private async Task ClearSelectionAsync(UiJob job, SelectionAction action, SelectionTarget target)
  {
    ShapeSelection selection = CurrentSelection(job);
    // With no current selection, nothing is changed.
    if (selection is null)
      return;
    // Passes the Clear action and Shapes target, zero for both numeric arguments and all refresh
    // flags, then calls UpdateAsync on the same selection.
    await AsyncBridge.Await(job, Session().SelectAsync(job, selection, 0, 0, action, target, SelectionFlags.All));
    await AsyncBridge.Await(job, Session().UpdateAsync(job, selection));
  }

  private ShapeSelection CurrentSelection(UiJob job)
  {
    return Session().GetSelection(job);
  }
}

/// <summary>
/// What the protection of a sheet lets be done to its shapes.
/// </summary>
internal enum ShapePermission { None, Full }

/// <summary>
/// What a change of the shape selection does, and to what.
/// </summary>
internal enum SelectionAction { Clear }

/// <summary>
/// Names which selected items a selection change applies to. Shapes is its only member.
/// </summary>
internal enum SelectionTarget { Shapes }
