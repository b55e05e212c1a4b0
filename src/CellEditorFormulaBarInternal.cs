/*
 * Edits one reference held inside a larger formula text. _StartEdit stores the full text with an
 * indent length and a tail length, and the editable "view" is the substring between them.
 * _InsertReference and TryParseReference rebuild that view and push the whole text back to the
 * IEditTarget with a caret or a selection. A source tracker is attached at start and may be
 * redirected to another tracker; Reset detaches whichever is held. The flags set here are passed
 * to NameValidator.BuildReferenceText to shape the reference text.
 */
using SpreadsheetGear;
using RangeSelection = SheetRange;
using WorkbookSet = WorkbookSetImpl;

internal class CellEditorFormulaBarInternal
{
    // The editor target we are communicating to.
    private IEditTarget _EditorSite;

    // The tracker the edit started on.
    private IReferenceTracker _EditorRedirectionSource;

    // The tracker the edit has been redirected to, if any.
    private IReferenceTracker _RedirectedSource;

    // The actual text that we begin editing with.
    private string _Text;

    // The indent and tail length relative to the base text
    // that should be accounted for when extracting the view text as a substring of the text.
    private int _IndentLength;
    /// <summary>
    /// Set by _StartEdit as text length minus view length minus indent and kept fixed afterwards,
    /// so the view grows or shrinks with replacements.
    /// </summary>
    private int _TailLength;

    /// <summary>
    /// All of these flags are cleared by both _StartEdit and Reset.
    /// </summary>
    private bool _IsTrackingEnabled;
    private bool _IsCommitPending;
    private bool _HasPendingState;
    private bool _IsReferenceActive;
    private bool _SelectInserted;

    internal CellEditorFormulaBarInternal(IEditTarget editorSite)
    {
        _EditorSite = editorSite;
    }

    internal bool HasPendingState
    {
        // Reads true whenever a reference is active, even if the stored field is false; the setter
        // changes only the stored field.
        get { return _IsReferenceActive || _HasPendingState; }
        set { _HasPendingState = value; }
    }

    internal bool IsReferenceActive
    {
        get { return _IsReferenceActive; }
        set { _IsReferenceActive = value; }
    }

    internal bool IsTrackingEnabled
    {
        get { return _IsTrackingEnabled; }
        set { _IsTrackingEnabled = value; }
    }

    internal bool IsCommitPending
    {
        get { return _IsCommitPending; }
        set { _IsCommitPending = value; }
    }

    internal void _StartEdit(IReferenceTracker source, string text, int indentLength, int viewLength, bool selectInserted, bool shouldAttach)
    {
        // Restarts only for a different source object, so calling again with the same tracker
        // keeps the current text. A null source just resets.
        if (!object.ReferenceEquals(_EditorRedirectionSource, source))
        {
            Reset();
            if (source != null)
            {
                _EditorRedirectionSource = source;
                _Text = text;
                _IndentLength = indentLength;
                // Example: text "=SUM(A1)" with indent 5 and view length 2 gives a tail of
                // 8-2-5=1, so the view is "A1".
                _TailLength = _Text.Length - viewLength - _IndentLength;
                _SelectInserted = selectInserted;
                _IsTrackingEnabled = _IsCommitPending = _HasPendingState = _IsReferenceActive = false;
                if (shouldAttach)
                {
                    // Reset detaches the source later whether or not it was attached here.
                    _EditorRedirectionSource.Attach(this);
                }
            }
        }
    }

    internal void Reset()
    {
        if (_EditorRedirectionSource != null)
        {
            _EditorRedirectionSource.Detach();
            _EditorRedirectionSource = null;
        }
        _ClearRedirectionState();
        _Text = null;
        _IndentLength = _TailLength = 0;
        _IsTrackingEnabled = _IsCommitPending = _HasPendingState = _IsReferenceActive = _SelectInserted = false;
    }

    internal void _Redirect(IReferenceTracker source)
    {
        // Does nothing before an edit has started or when the redirection target is unchanged.
        if (_EditorRedirectionSource != null && !object.ReferenceEquals(_RedirectedSource, source))
        {
            _ClearRedirectionState();
            if (object.ReferenceEquals(source, _EditorRedirectionSource))
            {
                // Redirecting back to the original source clears the redirection and reattaches
                // the original. Any other non-null source is attached while the original is
                // detached. A null source clears the redirection without reattaching the original.
                _EditorRedirectionSource.Attach(this);
                return;
            }
            if (source != null)
            {
                _RedirectedSource = source;
                _RedirectedSource.Attach(this);
                _EditorRedirectionSource.Detach();
            }
        }
    }

    private void _ClearRedirectionState()
    {
        if (_RedirectedSource != null)
        {
            _RedirectedSource.Detach();
            _RedirectedSource = null;
        }
    }

    internal void _InsertReference(RangeSelection selection)
    {
        // The worksheet is passed only while state is pending or a reference is active; otherwise
        // null.
        IWorksheet worksheet = HasPendingState ? _Worksheet : null;
        string text = NameValidator.BuildReferenceText(_WorkbookSet, worksheet, selection, IsReferenceActive, IsTrackingEnabled, IsCommitPending);
        _ReplaceViewText(text);
    }

    internal bool TryParseReference()
    {
        string text = _ViewText;
        string sheetPrefix = null;
        // Splits at the last '!' so the sheet prefix is kept verbatim; "Sheet1!$A1" yields the
        // prefix "Sheet1!" and the text "$A1".
        int index = text.LastIndexOf("!");
        if (index != -1)
        {
            sheetPrefix = text.Substring(0, index + 1);
            text = text.Substring(index + 1);
        }

        RangeParseInfo info = new RangeParseInfo(text);
        SheetRangeParser parser = new SheetRangeParser(_WorkbookSet.RangeConvention, info);
        SheetRange sheetRange;
        if (parser.TryParse(0, 0, out sheetRange, ReferenceStyle.A1, true, false))
        {
            CellReference reference = sheetRange.Reference;
            bool isRowRelative = !reference.RowIsAbsolute;
            bool isColumnRelative = !reference.ColumnIsAbsolute;
            // Example: "$A1" has an absolute column and a relative row, so IsTrackingEnabled is
            // false (the two differ) and IsCommitPending is true.
            IsTrackingEnabled = isRowRelative == isColumnRelative;
            IsCommitPending = !isColumnRelative;

            string replacement = NameValidator.BuildReferenceText(_WorkbookSet, null, sheetRange, false, IsTrackingEnabled, IsCommitPending);
            if (sheetPrefix != null)
            {
                replacement = sheetPrefix + replacement;
            }
            _ReplaceViewText(replacement);
            return true;
        }

        return false;
    }

    private void _ReplaceViewText(string replacement)
    {
        _Text = _Text.Remove(_ViewStart, _ViewTextLength);
        _Text = _Text.Insert(_ViewStart, replacement);
        int length = replacement.Length;
        // Example: with view start 5 and the replacement "$A$1", the inserted text is selected as
        // 5 plus length 4 when _SelectInserted is set, or the caret goes to 9.
        int selectionStart = _SelectInserted ? _ViewStart : _ViewStart + length;
        int selectionLength = _SelectInserted ? length : 0;
        _EditorSite.SetEditText(_Text, selectionStart, selectionLength);
    }

    private int _ViewStart
    {
        get { return _IndentLength; }
    }

    private int _ViewTextLength
    {
        // Derived from the current text, so after a replacement it matches the new reference
        // length.
        get { return _Text.Length - _TailLength - _IndentLength; }
    }

    private string _ViewText
    {
        get { return _Text.Substring(_ViewStart, _ViewTextLength); }
    }

    private IWorksheet _Worksheet
    {
        get { return _ActiveSource.Worksheet; }
    }

    private IWorkbook _Workbook
    {
        get { return _Worksheet.Workbook; }
    }

    private WorkbookSet _WorkbookSet
    {
        get { return (WorkbookSet)_Worksheet.WorkbookSet; }
    }

    private IReferenceTracker _ActiveSource
    {
        // The redirected tracker wins when one is set; the worksheet and workbook set are read
        // from it.
        get
        {
            if (!_IsRedirected)
                return _Source;

            return _Redirection;
        }
    }

    private IReferenceTracker _Source
    {
        get { return _EditorRedirectionSource; }
    }

    private IReferenceTracker _Redirection
    {
        get { return _RedirectedSource; }
    }

    private bool _IsRedirected
    {
        get { return _Redirection != null; }
    }

    internal interface IEditTarget
    {
        void SetEditText(string text, int selectionStart, int selectionLength);
    }

    internal interface IReferenceTracker
    {
        void Attach(CellEditorFormulaBarInternal editor);
        void Detach();
        IWorksheet Worksheet { get; }
    }
}
