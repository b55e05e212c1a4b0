using System.Threading;
using System.Threading.Tasks;

internal abstract partial class Client
{
    /// <summary>
    /// Returns true only when a Ctrl shortcut (without Shift) actually ran its command; a false
    /// result leaves the key for other handlers.
    /// </summary>
    async Task<bool> HandleEditKeyAsync(KeyRequest request,
        CancellationToken cancellationToken)
    {
        bool ret = false;

        // Any Alt chord, or a view that disallows edit commands, returns false before any key is
        // examined, so no shortcut below runs.
        if (request.IsAlt() || !GetView().AllowEditCommands)
            return ret;

        switch (request.Key())
        {
            case KeyCode.X:
                {
                    bool canCut = request.IsControl() && !request.IsShift();
                    if (canCut)
                    {
                        // Edit state is fetched only after the modifier check passes, so plain X,
                        // C or V keystrokes never trigger this query.
                        EditState state = await AsyncBridge.RunAsync(
                            cancellationToken,
                            GetEditStateAsync(cancellationToken));
                        canCut = state.CanCut();
                    }
                    if (canCut)
                    {
                        // The key is claimed before the command is awaited, so a cancelled or
                        // failed cut still surfaces as an exception rather than a false result.
                        ret = true;
                        await AsyncBridge.RunAsync(cancellationToken,
                            GetView().CutAsync(cancellationToken));
                    }
                }
                break;
            case KeyCode.C:
                {
                    bool canCopy = request.IsControl() && !request.IsShift();
                    if (canCopy)
                    {
                        EditState state = await AsyncBridge.RunAsync(
                            cancellationToken,
                            GetEditStateAsync(cancellationToken));
                        canCopy = state.CanCopy();
                    }
                    if (canCopy)
                    {
                        ret = true;
                        await AsyncBridge.RunAsync(cancellationToken,
                            GetView().CopyAsync(cancellationToken));
                    }
                }
                break;
            case KeyCode.V:
                {
                    bool canPaste = request.IsControl() && !request.IsShift();
                    if (canPaste)
                    {
                        EditState state = await AsyncBridge.RunAsync(
                            cancellationToken,
                            GetEditStateAsync(cancellationToken));
                        // Paste availability is itself asynchronous, unlike cut and copy, so it
                        // needs a second awaited call.
                        canPaste = await AsyncBridge.RunAsync(
                            cancellationToken, state.CanPasteAsync());
                    }
                    if (canPaste)
                    {
                        ret = true;
                        await AsyncBridge.RunAsync(cancellationToken,
                            GetView().PasteAsync(cancellationToken));
                    }
                }
                break;
            case KeyCode.Z:
                // Ctrl+Shift+Z is not treated as redo here; only Ctrl+Y redoes.
                if (request.IsControl() && !request.IsShift() &&
                    GetUndoManager().UndoEnabled)
                {
                    ret = true;
                    await AsyncBridge.RunAsync(cancellationToken,
                        GetUndoManager().UndoAsync(cancellationToken));
                }
                break;
            case KeyCode.Y:
                if (request.IsControl() && !request.IsShift() &&
                    GetUndoManager().RedoEnabled)
                {
                    ret = true;
                    await AsyncBridge.RunAsync(cancellationToken,
                        GetUndoManager().RedoAsync(cancellationToken));
                }
                break;
        }

        return ret;
    }

    /// <summary>
    /// Ctrl+PageUp/PageDown switches sheet tabs; otherwise pages scroll vertically, or horizontally
    /// when Alt is held.
    /// </summary>
    async Task<bool> HandlePageKeyAsync(KeyRequest request,
        CancellationToken cancellationToken)
    {
        bool ret = false;
        bool vertical = !request.IsAlt();
        bool next = request.Key() == KeyCode.PageDown;

        if (request.IsControl())
        {
            await AsyncBridge.RunAsync(cancellationToken,
                GetView().GetSheetTabs().MoveAsync(cancellationToken, next));
            ret = true;
        }
        else if (request.CanScroll())
        {
            // With Shift held the key is still reported handled, but no scroll happens here.
            if (!request.IsShift())
            {
                await AsyncBridge.RunAsync(cancellationToken,
                    GetScroller().ScrollPageAsync(cancellationToken, vertical,
                        next ? RefreshMode.Next : RefreshMode.Previous,
                        true, 1));
            }
            ret = true;
        }

        return ret;
    }

    async Task HandleNavigationKeyAsync(KeyRequest request,
        CancellationToken cancellationToken)
    {
        // A closed owner gets no key handling and the key is not marked handled.
        if (GetOwner().IsClosed())
            return;

        if (!request.IsSuppressed())
        {
            await AsyncBridge.RunAsync(cancellationToken,
                HandleKeyAsync(cancellationToken, request));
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
