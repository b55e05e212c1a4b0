using System.Threading.Tasks;
using SpreadsheetGear.Commands;
using KeyRequest = KeyInput;

internal abstract partial class Client
{
    /// <summary>
    /// Returns true only when a Ctrl shortcut (without Shift) actually ran its command; a false
    /// result leaves the key for other handlers.
    /// </summary>
    internal virtual async Task<bool> HandleEditKeyAsync(UiJob job, KeyRequest request)
    {
        bool ret = false;

        // Any Alt chord, or a view that disallows edit commands, returns false before any key is
        // examined, so no shortcut below runs.
        if (request.AltDown() || !GetView().AllowEditCommands)
            return ret;

        switch (request.Key())
        {
            case KeyCode.X:
                {
                    bool canCut = request.ControlDown() && !request.ShiftDown();
                    if (canCut)
                    {
                        // Edit state is fetched only after the modifier check passes, so plain X,
                        // C or V keystrokes never trigger this query.
                        CommandState state = await AsyncBridge.Await(
                            job,
                            GetEditStateAsync(job));
                        canCut = state.CanCut();
                    }
                    if (canCut)
                    {
                        // The key is claimed before the command is awaited, so a cancelled or
                        // failed cut still surfaces as an exception rather than a false result.
                        ret = true;
                        await AsyncBridge.Await(job,
                            GetView().CutAsync(job));
                    }
                }
                break;
            case KeyCode.C:
                {
                    bool canCopy = request.ControlDown() && !request.ShiftDown();
                    if (canCopy)
                    {
                        CommandState state = await AsyncBridge.Await(
                            job,
                            GetEditStateAsync(job));
                        canCopy = state.CanCopy();
                    }
                    if (canCopy)
                    {
                        ret = true;
                        await AsyncBridge.Await(job,
                            GetView().CopyAsync(job));
                    }
                }
                break;
            case KeyCode.V:
                {
                    bool canPaste = request.ControlDown() && !request.ShiftDown();
                    if (canPaste)
                    {
                        CommandState state = await AsyncBridge.Await(
                            job,
                            GetEditStateAsync(job));
                        // Paste availability is itself asynchronous, unlike cut and copy, so it
                        // needs a second awaited call.
                        canPaste = await AsyncBridge.Await(
                            job, state.CanPasteAsync());
                    }
                    if (canPaste)
                    {
                        ret = true;
                        await AsyncBridge.Await(job,
                            GetView().PasteAsync(job));
                    }
                }
                break;
            case KeyCode.Z:
                // Ctrl+Shift+Z is not treated as redo here; only Ctrl+Y redoes.
                if (request.ControlDown() && !request.ShiftDown() &&
                    GetUndoManager().UndoEnabled)
                {
                    ret = true;
                    await AsyncBridge.Await(job,
                        GetUndoManager().UndoAsync(job));
                }
                break;
            case KeyCode.Y:
                if (request.ControlDown() && !request.ShiftDown() &&
                    GetUndoManager().RedoEnabled)
                {
                    ret = true;
                    await AsyncBridge.Await(job,
                        GetUndoManager().RedoAsync(job));
                }
                break;
        }

        return ret;
    }

    /// <summary>
    /// Ctrl+PageUp/PageDown switches sheet tabs; otherwise pages scroll vertically, or horizontally
    /// when Alt is held.
    /// </summary>
    internal virtual async Task<bool> HandlePageKeyAsync(UiJob job, KeyRequest request)
    {
        bool ret = false;
        bool vertical = !request.AltDown();
        bool next = request.Key() == KeyCode.PageDown;

        if (request.ControlDown())
        {
            await AsyncBridge.Await(job,
                GetView().MoveSheetAsync(job, next));
            ret = true;
        }
        else if (request.CanScroll())
        {
            // With Shift held the key is still reported handled, but no scroll happens here.
            if (!request.ShiftDown())
            {
                await AsyncBridge.Await(job,
                    GetView().GetScrollLayout().ApplyAsync(job, vertical,
                        next ? RefreshMode.Next : RefreshMode.Previous,
                        true, 1));
            }
            ret = true;
        }

        return ret;
    }

    async Task HandleNavigationKeyAsync(UiJob job, KeyRequest request)
    {
        // A closed owner gets no key handling and the key is not marked handled.
        if (GetView().IsClosed())
            return;

        if (!request.IsSuppressed())
        {
            await AsyncBridge.Await(job,
                HandleKeyAsync(job, request));
        }

        // These keys are marked handled even when the request was suppressed, so the host does not
        // process them a second time.
        switch (request.Key())
        {
            case KeyCode.Back:
            case KeyCode.Tab:
            case KeyCode.Enter:
            case KeyCode.Escape:
            case KeyCode.PageUp:
            case KeyCode.PageDown:
            case KeyCode.End:
            case KeyCode.Home:
            case KeyCode.Left:
            case KeyCode.Up:
            case KeyCode.Right:
            case KeyCode.Down:
                request.SetHandled(true);
                break;
        }
    }
}

/// <summary>
/// The key handler of a window: the grid's keys here, a mode's keys
/// in the subclasses. The window routes the host's key events to the handler of its active view.
/// </summary>
internal abstract partial class Client
{
    private readonly CellFormat host;

    internal Client(CellFormat host)
    {
        this.host = host;
    }

    /// <summary>
    /// The window whose keys this handler takes: its options, clipboard commands, sheets, scroll
    /// bars and shapes.
    /// </summary>
    internal CellFormat GetView() { return host; }

    internal CommandManager GetUndoManager() { return host.GetCloser().GetCommandManager(); }

    internal Task<CommandState> GetEditStateAsync(UiJob job) { return GetUndoManager().GetActiveValidatorAsync(job); }

    /// <summary>
    /// The tool window (explorer) of the name, which the host's tool factory makes and activates;
    /// none without a factory.
    /// </summary>
    internal IWindow FindCommand(string name) { return host.GetCloser().HasToolFactory() ? host.GetCloser().GetWindow(host, name) : null; }

    /// <summary>
    /// Runs the command through the command manager; with selectCells, the window's cells are
    /// selected afterwards in place of the shapes it acted on.
    /// </summary>
    internal async Task<bool> ExecuteCommandAsync(UiJob job, Command command, bool selectCells)
    {
        bool done = await host.ExecuteCommand(job, command);
        if (selectCells)
            host.SelectShapes(null);
        return done;
    }

    /// <summary>
    /// While an edit is open the editor takes the key; otherwise the key moves the active cell.
    /// </summary>
    internal Task HandleKeyAsync(UiJob job, KeyRequest request)
    {
        return host.IsEditing() ? host.GetCloser().Editor().HandleKeyDownAsync(job, this, request) : host.MoveActiveCellAsync(job, request);
    }

    /// <summary>
    /// The grid's keys: the Ctrl shortcuts, the page keys and Delete (which clears the selected
    /// cells) count as handled when they ran; any other key goes to the open edit or moves the active cell, and the navigation keys count as
    /// handled.
    /// </summary>
    internal virtual async Task OnKeyDownAsync(UiJob job, KeyInput args)
    {
        switch (args.Key())
        {
            case KeyCode.C:
            case KeyCode.V:
            case KeyCode.X:
            case KeyCode.Y:
            case KeyCode.Z:
                args.SetHandled(await HandleEditKeyAsync(job, args));
                break;
            case KeyCode.PageUp:
            case KeyCode.PageDown:
                args.SetHandled(await HandlePageKeyAsync(job, args));
                break;
            case KeyCode.F2 when !host.IsEditing():
                args.SetHandled(await host.BeginEditAsync(job, EditTrigger.Key));
                break;
            case KeyCode.Delete when !host.IsEditing():
                args.SetHandled(host.AllowEditCommands && (await GetEditStateAsync(job)).CanClearContents()
                    && await host.ExecuteCommand(job, new CommandRange.ClearContents(host.Selection())));
                break;
            default:
                await HandleNavigationKeyAsync(job, args);
                break;
        }
    }

    /// <summary>
    /// The function keys are the host's unless a mode claims them.
    /// </summary>
    internal virtual Task<bool> HandleFunctionKeyAsync(UiJob job, KeyInput args)
    {
        return Task.FromResult(false);
    }

    /// <summary>
    /// Key-up is the host's unless a mode claims it.
    /// </summary>
    internal virtual Task OnKeyUpAsync(UiJob job, KeyInput args)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Typed text goes into the edit, which it starts when none runs.
    /// </summary>
    internal virtual Task OnTextInputAsync(UiJob job, TextInput args)
    {
        return host.GetCloser().TypeText(job, args.Text());
    }
}
