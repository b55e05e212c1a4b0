/*
 * Handles keyboard and text input for an in-cell editor. Preview marks a fixed set of navigation
 * and function keys as handled and suppressed. Dispatch then deals with each key in one of three
 * ways: it handles it inline (Alt+Enter), defers it by queuing a copy on the workbook, or routes
 * it to a mode change (F2, F4). Typed text may step over a trailing '%' and then switches to Edit
 * mode when LastOutcome is set. The CellEditorFormulaBarInternal built in the constructor uses
 * this editor as its IEditTarget and writes rebuilt reference text back through SetEditText.
 */
using System.Threading.Tasks;
using CellContent = EditRequest;
using EditKey = KeyCode;
using EditorHost = WorkbookCloser;
using EditorPart = EditSession;
using EditStateArgs = ChangeEventArgs;
using KeyArgs = KeyInput;
using KeyCharArgs = TextInput;

internal abstract partial class CellEditor : EditorPart, CellEditorFormulaBarInternal.IEditTarget
{
    /// <summary>
    /// Assigned only in the constructor, with this editor as the target that receives rewritten
    /// text.
    /// </summary>
    private CellEditorFormulaBarInternal _ReferenceEditorState;

    internal CellEditor(EditorHost host) : base(host)
    {
        _ReferenceEditorState = new CellEditorFormulaBarInternal(this);
    }

    internal RangeCell _RangeCell => Cell;
    internal override CellType _CellType { get { return CellType.Editor; } }
    /// <summary>
    /// True when LastOutcome is set or the caret sits right after a formula activation character;
    /// this also decides whether Ctrl+Space and Shift+Space are deferred.
    /// </summary>
    internal override bool _HasInitialFocus { get { return LastOutcome || _IsAfterFormulaActivationChar; } }

    /// <summary>
    /// Formula UI changes are forwarded to the worksheet only while editing; otherwise an already
    /// completed task is returned.
    /// </summary>
    internal override Task _OnCellFormulaUIChanged(UiJob job)
    {
        if (IsEditing)
        {
            return AsyncBridge._ContinueWithResult(job, Worksheet._OnFormulaChanged(job));
        }

        return AsyncBridge.Complete;
    }

    internal override Task _OnDispatchKey(UiJob job, object sender, KeyArgs onNext)
    {
        switch (onNext.Key())
        {
            case EditKey.Enter:
                // Alt+Enter inserts a line break into the cell text and stops the key; plain Enter
                // is deferred.
                if (onNext.AltDown())
                {
                    TextBox._InsertLineBreak();
                    onNext.SetHandled(true);
                    onNext.SetSuppressed(true);
                }
                else
                {
                    _DeferKey(onNext);
                }
                break;

            case EditKey.Tab:
            case EditKey.Escape:
            case EditKey.PageUp:
            case EditKey.PageDown:
                _DeferKey(onNext);
                break;

            case EditKey.End:
            case EditKey.Home:
            case EditKey.Left:
            case EditKey.Up:
            case EditKey.Right:
            case EditKey.Down:
                // While the editor is enabled, arrows, Home and End stay with the text box for
                // caret movement; they are deferred only when it is disabled.
                if (!IsEnabled)
                {
                    _DeferKey(onNext);
                }
                break;

            case EditKey.Space:
                // Plain Space is left alone; a Ctrl or Shift chord is deferred only when the
                // editor has initial focus, otherwise it is dropped here.
                if (onNext.ControlDown() || onNext.ShiftDown())
                {
                    if (_HasInitialFocus)
                    {
                        _DeferKey(onNext);
                    }
                }
                break;

            case EditKey.F2:
            case EditKey.F4:
            case EditKey.F5:
                // F2, F4 and F5 go to _OnPostDispatchKey, which acts only on unmodified F2 and F4.
                return AsyncBridge._ContinueWithResult(job, _OnPostDispatchKey(job, onNext));
        }

        return AsyncBridge.Complete;
    }

    internal override Task _OnDispatchTextInput(UiJob job, object sender, KeyCharArgs onNext)
    {
        if (onNext.Text() == "%" && _RangeCell.IsWrapping)
        {
            int caretPos = TextBox._Caret;
            string text = TargetText;
            int textLength = text.Length;
            // Checks that the last character is already '%' with the caret just before it. For
            // example, with text "12%" and the caret at 2, the keystroke is swallowed and the
            // caret moves to 3, so no second '%' is typed.
            if (textLength > 0 && caretPos == textLength - 1 && text[caretPos] == '%')
            {
                onNext.SetHandled(true);
                TextBox._SetCaretAndSelection(caretPos + 1, 0);
            }
        }

        // Runs even when the '%' was consumed above.
        return AsyncBridge._ContinueWithResult(job, _ProcessTextChangedOpportunity(job));
    }

    internal override void _OnDispatchPreviewKey(object sender, KeyArgs onNext)
    {
        switch (onNext.Key())
        {
            case EditKey.Tab:
            case EditKey.Enter:
            case EditKey.Escape:
            case EditKey.Space:
            case EditKey.PageUp:
            case EditKey.PageDown:
            case EditKey.End:
            case EditKey.Home:
            case EditKey.Left:
            case EditKey.Up:
            case EditKey.Right:
            case EditKey.Down:
            case EditKey.F2:
            case EditKey.F4:
            case EditKey.F5:
                onNext.SetHandled(true);
                onNext.SetSuppressed(true);
                break;
        }
    }

    /// <summary>
    /// A change to the active cell's value while edits are pending switches the editor to Enter
    /// mode.
    /// </summary>
    internal override Task _OnActiveCellValueChanged(UiJob job, object sender, EditStateArgs e)
    {
        if (HasChanges)
        {
            return AsyncBridge._ContinueWithResult(job, SetModeAsync(job, EditMode.Enter));
        }

        return AsyncBridge.Complete;
    }

    private CellEditorFormulaBarInternal.IReferenceTracker _GridTracker
    {
        get { return this.WorkbookView._ActiveGrid._ReferenceTracker; }
    }

    private bool _IsAfterFormulaActivationChar
    {
        get
        {
            if (IsSuspended && Cell.IsSelected)
            {
                int caretPos = TextBox._Caret;
                if (caretPos > 0)
                {
                    // Example: "=A1+" with the caret at 4 searches back from index 3, finds '+' at
                    // 3, and 3 == 4-1 gives true. Because isRange is false, ')' never counts here.
                    return _TryFindFormulaActivationChar(TargetText, caretPos, true/*backward*/, false) == caretPos - 1;
                }
            }

            return false;
        }
    }

    private CellEditorFormulaBarInternal.IReferenceTracker _CellTracker
    {
        get
        {
            // Callers get null rather than the cell's tracker when tracking is off.
            if (!IsTracking)
                return null;

            return _RangeCell.ReferenceTracker;
        }
    }

    private CellEditorFormulaBarInternal _ReferenceEditor
    {
        get { return _ReferenceEditorState; }
    }

    private Task _ProcessTextChangedOpportunity(UiJob job)
    {
        if (LastOutcome)
        {
            return AsyncBridge._ContinueWithResult(job, SetModeAsync(job, EditMode.Edit));
        }

        return AsyncBridge.Complete;
    }

    /// <summary>
    /// Copies the key and its modifiers into a new KeyArgs, marks the original handled and
    /// suppressed, and replays the copy later through handlers.ReplayKeyAsync at input priority. If
    /// Workbook is null, the key is swallowed and never replayed.
    /// </summary>
    private void _DeferKey(KeyArgs onNext)
    {
        AsyncHandlers handlers = new AsyncHandlers();
        handlers.Editor = this;
        handlers.Key = new KeyArgs(onNext.Key(), onNext.AltDown(), onNext.ControlDown(), onNext.ShiftDown());
        onNext.SetSuppressed(true);
        onNext.SetHandled(true);
        handlers.Queue = Workbook;
        if (handlers.Queue != null)
        {
            AsyncBridge._Observe(false, handlers.Queue._Enqueue(UiJob.Priority.Input, handlers.ReplayKeyAsync));
        }
    }

    /// <summary>
    /// A backward search scans from pos-1 down to 0, and a forward search scans from pos to the
    /// end. It returns the index of the first activation character, or -1; a backward search from
    /// pos 0 returns -1 at once.
    /// </summary>
    private int _TryFindFormulaActivationChar(string text, int pos, bool backward, bool isRange)
    {
        if (backward)
        {
            int i = pos;
            while (i-- > 0)
            {
                char c = text[i];
                if (_IsFormulaActivationChar(c, isRange))
                    return i;
            }
        }
        else
        {
            for (int i = pos; i < text.Length; i++)
            {
                char c = text[i];
                if (_IsFormulaActivationChar(c, isRange))
                    return i;
            }
        }

        return -1;
    }

    private Task _OnPostDispatchKey(UiJob job, KeyArgs onNext)
    {
        bool alt = onNext.AltDown();
        bool control = onNext.ControlDown();
        bool shift = onNext.ShiftDown();

        switch (onNext.Key())
        {
            case EditKey.F2:
                // Only unmodified F2 and F4 are handled; modified chords fall through to a
                // completed task without being marked handled.
                if (!alt && !control && !shift)
                {
                    onNext.SetHandled(true);
                    return AsyncBridge._ContinueWithResult(job, _DoSetInFormulaBarAndToggleFormulaBarEditor(job));
                }
                break;

            case EditKey.F4:
                if (!alt && !control && !shift)
                {
                    onNext.SetHandled(true);
                    return AsyncBridge._ContinueWithResult(job, _DoCycleCellReferenceType(job));
                }
                break;
        }

        return AsyncBridge.Complete;
    }

    private bool _IsFormulaActivationChar(char c, bool isRange)
    {
        // The list separator is checked first, so if it is ',' or ';' the result is true even
        // though those characters return false in the switch below.
        if (c == this.Formats.GetListSeparator())
            return true;

        switch (c)
        {
            case ')'    :
                // A closing parenthesis counts only when a range is being searched.
                return isRange;

            case ' '    :
            case '!'    :
            case '&'    :
            case '('    :
            case '*'    :
            case '+'    :
            case '-'    :
            case '.'    :
            case '/'    :
            case ':'    :
            case '<'    :
            case '='    :
            case '>'    :
            case '^'    :
                return true;

            case '"':
            case '#':
            case '$':
            case '%':
            case '\'':
            case ',':
            case ';':
            default:
                return false;
        }
    }

    /// <summary>
    /// The text box is committed before IsEditing is read, so the worksheet is activated only if
    /// editing is still under way after the commit.
    /// </summary>
    private void _DoExitEditor()
    {
        TextBox._Commit();

        if (IsEditing)
        {
            Worksheet._Activate();
        }
    }

    private Task _DoSetInFormulaBarAndToggleFormulaBarEditor(UiJob job)
    {
        // F2 switches to Edit mode when the editor is enabled and to Enter mode otherwise.
        if (IsEnabled)
        {
            return AsyncBridge._ContinueWithResult(job, SetModeAsync(job, EditMode.Edit));
        }

        return AsyncBridge._ContinueWithResult(job, SetModeAsync(job, EditMode.Enter));
    }

    void CellEditorFormulaBarInternal.IEditTarget.SetEditText(string text, int selectionStart, int selectionLength)
    {
        // The new text is applied to the cell details before the caret is set, so the selection
        // indexes refer to the rewritten text.
        CellContent content = _RangeCell.CurrentDetails.WithText(text, false);
        SetDetails(null, content);
        TextBox._SetCaretAndSelection(selectionStart, selectionLength);
    }

    private sealed partial class AsyncHandlers
    {
        /// <summary>
        /// Holds the editor and the copied key for the deferred replay queued by _DeferKey.
        /// </summary>
        public CellEditor Editor;
        public KeyArgs Key;
    }
}
