using System;
using System.Collections.Generic;
using SpreadsheetGear;

/// <summary>
/// Completes the name being typed in a formula from the defined names of the active workbook: shown
/// for a token of the text, it is complete when one name starts with it, and its commit writes that
/// name over the token.
/// </summary>
internal sealed class AutoComplete
{
    private readonly List<string> names = new List<string>();
    private string text;
    private int start;
    private int length;
    private bool keepTail;
    private bool open;

    internal bool IsOpen { get { return open; } }

    internal bool IsCompleted { get { return open && names.Count == 1; } }

    /// <summary>
    /// Finds the names that start with the token; with keepTail the text after the token stays when
    /// the name is written, and listOnly keeps the list without completing.
    /// </summary>
    internal void Show(WorkbookCloser host, string text, int start, int length, bool keepTail, bool listOnly)
    {
        this.text = text;
        this.keepTail = keepTail;
        this.start = start;
        this.length = listOnly ? 0 : length;
        string token = text.Substring(start, this.length);
        names.Clear();
        INames defined = host.ActiveWindow?.Workbook().Names;
        for (int i = 0; defined != null && i < defined.Count; i++)
            if (defined[i].Name.StartsWith(token, StringComparison.OrdinalIgnoreCase))
                names.Add(defined[i].Name);
        open = true;
    }

    internal void Hide()
    {
        open = false;
        names.Clear();
    }

    /// <summary>
    /// Writes the completed name over the token in the owner's text, with the caret after it.
    /// </summary>
    internal void Commit(EditSession owner)
    {
        if (!IsCompleted)
            return;
        string completed = text.Substring(0, start) + names[0] + (keepTail ? text.Substring(start + length) : "");
        EditRequest details = owner.GetFlusher().CurrentDetails.WithText(completed, false);
        details.MoveCaret(start + names[0].Length);
        owner.SetDetails(null, details);
        Hide();
    }
}
