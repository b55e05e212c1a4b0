using System.Threading.Tasks;

/// <summary>
/// The controller as the host of the text editors: the window edits happen in, the editing options,
/// typed text, how the last edit ended, and the messages and sounds of editing.
/// </summary>
internal sealed partial class WorkbookCloser
{
    private readonly EditorOptions editorOptions = new EditorOptions();
    private EditOutcome lastOutcome;

    internal CellFormat GetEditContext() { return ActiveWindow; }

    internal EditorOptions GetOptions() { return editorOptions; }

    /// <summary>
    /// Whether arrow keys point at cells while a formula is typed.
    /// </summary>
    internal bool IsTracking() { return editorOptions.TracksReferences; }

    internal EditOutcome LastOutcome() { return lastOutcome; }

    internal void SetLastOutcome(EditOutcome value) { lastOutcome = value; }

    /// <summary>
    /// The active window, whose grid a formula points into.
    /// </summary>
    internal CellFormat _ActiveGrid { get { return ActiveWindow; } }

    /// <summary>
    /// Types the text into the edit, starting one in the active window in Enter mode when none runs.
    /// </summary>
    internal async Task TypeText(UiJob job, string text)
    {
        EditController editor = (EditController)Editor();
        if (editor.IsActive() || await editor.BeginEditAsync(job, EditTrigger.Typing, CaretPlacement.End, EditEnd.Commit, ""))
            await editor.HandleKeyPressAsync(job, this, new TextInput(text));
    }

    /// <summary>
    /// The active window's views are not redrawn until the updates end.
    /// </summary>
    internal void BeginUpdate() { ActiveWindow?.GetSheetCommand()?.GetOptions().Suspend(); }

    internal void EndUpdate() { ActiveWindow?.GetSheetCommand()?.GetOptions().Resume(); }

    internal Task InfoAsync(UiJob job, string message) { return ShowMessageAsync(job, message, MessageButtons.Ok); }

    /// <summary>
    /// Whether messages can be shown for the owner: the host gave the controller its dialogs.
    /// </summary>
    internal bool CanShow(object owner) { return HasDialogs(); }
}
