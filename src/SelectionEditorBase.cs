/// <summary>
/// The editor of the text in a cell or shape. This base is the editor when no text is being
/// edited: it has nothing to cut, copy, paste, format or commit.
/// </summary>
internal class SelectionEditorBase
{
    internal virtual bool IsEditing() { return IsActive(); }

    /// <summary>
    /// Whether a text is being edited, whether its edit stays when the selection moves on, and
    /// whether its text changed.
    /// </summary>
    internal virtual bool IsActive() { return false; }
    internal virtual bool IsPinned() { return false; }
    internal virtual bool IsModified() { return false; }
    internal virtual bool CanCut() { return IsEditing(); }
    internal virtual bool CanCopy() { return IsEditing(); }
    internal virtual bool CanPaste() { return IsEditing(); }
    internal virtual bool CanFormatText() { return IsEditing(); }
    internal virtual void Commit() { }

    /// <summary>
    /// The font of the text being edited; none when nothing is edited.
    /// </summary>
    internal virtual SpreadsheetGear.IFont EditFont() { return null; }

    /// <summary>
    /// The session of the text being edited; none when nothing is edited.
    /// </summary>
    internal virtual EditSession Target() { return null; }

    /// <summary>
    /// A key no command took; with nothing edited it has nothing to act on.
    /// </summary>
    internal virtual System.Threading.Tasks.Task HandleKeyDownAsync(UiJob job, object sender, KeyInput input) { return System.Threading.Tasks.Task.CompletedTask; }
}
