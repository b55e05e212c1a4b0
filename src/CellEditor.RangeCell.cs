/*
 * Binds an in-cell editing session to the active worksheet cell and drives that edit from start to
 * finish. The nested RangeCell captures the document, the selection and the active cell when it is
 * built. It loads the starting text, reduces the cell's format to the editor's alignment and wrap,
 * and lays out the editor rectangle by measuring the text twice and growing across rows and
 * columns. The outer async methods move through the stages of an edit: BeginEditAsync checks and
 * approves the edit, ApplyTextAsync validates the text, ExecuteEditAsync commits it through an
 * entry command, and ExitEditAsync moves to Point. Every mode change goes through SetModeAsync,
 * which handles auto-complete, ends the edit on Ready and clears the editor once editing is
 * inactive.
 */
using System;
using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Advanced.Cells;
using CellBlock = CellRange;
using CellEntryCommand = RangeCommand.CellEntryCommand;
using DFormulaCaret = CaretPlacement;
using FormulaCellValue = EditSession;
using IChartFormulaEditorView = EntryType;
using IDefaultCellValue = ICellEditor;
using TextRun = RichRun;
using UpdateCellDetails = EditRequest;

abstract partial class CellEditor : FormulaCellValue, IDefaultCellValue
{
    /// <summary>
    /// Cell-format queries all read _cell, the active cell, while SelectedRange keeps the whole
    /// selection for the entry command and for the edit events.
    /// </summary>
    internal class RangeCell : FormulaCellValue.Flusher
    {
        Document _document;
        IRange _range;
        IRange _cell;
        /// <summary>
        /// For percent-formatted cells, both flags are set in the constructor. EndEditBegin clears
        /// _autoFitting once the text holds a '%' or after it appends one, so the suffix is added
        /// at most once per session.
        /// </summary>
        bool _autoFitting;
        bool _wrapping;

        internal RangeCell(FormulaCellValue parent, Document document, DFormulaCaret formulaCaret, EditMode editMode, String initialValue) : base(parent, document.Window())
        {
            _document = document;
            _range = document.GetSelectedRange();
            _cell = document.GetActiveCell();

            // A null initialValue means the text comes from the cell. Enter then becomes Edit when
            // that text is non-empty, so an existing value opens in Edit mode. A non-null value
            // keeps the mode that was passed in.
            if (initialValue == null)
            {
                initialValue = NameValidator.GetString(_cell, false);

                if (editMode == EditMode.Enter && !String.IsNullOrEmpty(initialValue))
                    editMode = EditMode.Edit;
            }

            // Percent-formatted cells enable auto-fitting so EndEditBegin can append '%' to a
            // plain number typed into them.
            if (_cell.NumberFormatType == NumberFormatType.Percent)
            {
                IsAutoFitting = true;
                IsWrapping = true;
            }

            Set(formulaCaret);
            Set(editMode);
            SetString(initialValue);
        }

        internal IRange GetCellRange() { return _cell; }

        internal override Color CellBackground
        {
            get
            {
                // Only a fully opaque interior colour (alpha 255) is used. A fill with any other
                // alpha, such as 0, falls back to the system window colour.
                Color color = WpfUtil.ToColor(GetCellRange().Interior);
                if (color.A == 255)
                    return color;
                return SystemColors.Window;
            }
        }

        internal override Color FormulaEditorBackground { get { return Colors.Empty; } }
        internal override Color FormulaEditorForeground { get { return WpfUtil.ToColor(GetCellRange().Font); } }
        internal override FontStyle FormulaEditorFontStyle { get { return NameValidator.GetFontStyle(GetCellRange()).WpfValue; } }

        /// <summary>
        /// Reduces the cell's alignment to Left, Center or Right horizontally and to Top, Center or
        /// Bottom vertically, and reports whether text wraps.
        /// </summary>
        internal void GetCellFormat(out HAlign hAlign, out VAlign vAlign, out bool wrap)
        {
            // While formulas are displayed, horizontal alignment stays Left whatever the format.
            // Vertical alignment and wrap come from the cell in both cases.
            hAlign = HAlign.Left;
            vAlign = GetCellRange().VerticalAlignment;
            wrap = GetCellRange().WrapText;

            if (!Panel.DisplayFormulas)
            {
                hAlign = GetCellRange().HorizontalAlignment;
                // General alignment follows the value type. A value of 42 aligns right, TRUE or an
                // error value centres, and text aligns left.
                if (hAlign == HAlign.General)
                {
                    IValue cellValue = NameValidator.GetValue(GetCellRange());
                    // A missing value or a formula aligns left, whatever it would evaluate to.
                    if (cellValue == null || cellValue.HasFormula)
                    {
                        hAlign = HAlign.Left;
                    }
                    else
                    {
                        switch (cellValue.Type)
                        {
                            case SpreadsheetGear.Advanced.Cells.ValueType.Number:
                                hAlign = HAlign.Right;
                                break;
                            case SpreadsheetGear.Advanced.Cells.ValueType.Logical:
                            case SpreadsheetGear.Advanced.Cells.ValueType.Error:
                                hAlign = HAlign.Center;
                                break;
                            default:
                                hAlign = HAlign.Left;
                                break;
                        }
                    }
                }
            }

            // CenterAcrossSelection and Distributed collapse to Center. Justify becomes Left and
            // turns wrap on. Every other value, including General when formulas are displayed,
            // becomes Left.
            switch (hAlign)
            {
                case HAlign.Center:
                case HAlign.CenterAcrossSelection:
                case HAlign.Distributed:
                    hAlign = HAlign.Center;
                    break;
                case HAlign.Right:
                    hAlign = HAlign.Right;
                    break;
                case HAlign.Justify:
                    hAlign = HAlign.Left;
                    wrap = true;
                    break;
                default:
                    hAlign = HAlign.Left;
                    break;
            }

            // Values other than Center, Distributed and Bottom, including Justify, become Top.
            switch (vAlign)
            {
                case VAlign.Center:
                case VAlign.Distributed:
                    vAlign = VAlign.Center;
                    break;
                case VAlign.Bottom:
                    vAlign = VAlign.Bottom;
                    break;
                default:
                    vAlign = VAlign.Top;
                    break;
            }
        }

        internal override void GetTouchedInfo(out TObjectRef[] refs)
        {
            IRange range = GetCellRange();
            // Converts the active cell's row and column into object references through the
            // worksheet adapter.
            WpfUtil.ToTObjectRefs(VFImpl, range.Row, range.Column, out refs);
        }

        internal override bool IsEditable
        {
            get
            {
                // Editing is refused only when the sheet protects contents and the active cell is
                // locked.
                return !Owner.ProtectContents || !GetCellRange().Locked;
            }
        }

        internal bool IsAutoFitting
        {
            get { return _autoFitting; }
            set { _autoFitting = value; }
        }

        internal bool IsWrapping
        {
            get { return _wrapping; }
            set { _wrapping = value; }
        }

        internal IRange SelectedRange { get { return _range; } }

        internal IWorksheet Owner { get { return base.Panel.Worksheet(); } }

        /// <summary>
        /// The 'as' cast yields null when the worksheet is not a RangeAdapter.
        /// </summary>
        internal RangeAdapter VFImpl { get { return Owner as RangeAdapter; } }

        /// <summary>
        /// Hides the base ValuesObject with the captured Document. GetValue still reads
        /// base.ValuesObject.
        /// </summary>
        internal new Document ValuesObject { get { return _document; } }

        internal new IWorksheetWindowInfo Panel { get { return base.Panel.WindowInfo(); } }

        internal CellEntryCommand GetFormulaEditor(IChartFormulaEditorView editView, String formula)
        {
            // The command receives the whole selection, the active cell and the formula. The
            // rich-text content of the current details is attached so formatting runs travel with
            // the text.
            CellEntryCommand command = new CellEntryCommand(SelectedRange, GetCellRange(), formula, editView);
            command.RichText = ((ITextLayout)CurrentDetails).Content;
            return command;
        }

        internal override void TouchRectangle()
        {
            base.TouchRectangle();
            // After the base call, the captured document, selection and cell are dropped. From
            // then on, GetCellRange, SelectedRange and ValuesObject return null.
            _document = null;
            _range = null;
            _cell = null;
        }

        internal int IndentationChars()
        {
            Document document = ValuesObject;
            // Indent is read from the top-left cell of the active cell's merge area, so every cell
            // of a merged block reports the same indent.
            IRange mergeArea = GetCellRange().MergeArea;
            return document.GetCell(mergeArea.Row, mergeArea.Column, CellDataKind.Text, true).GetIndent();
        }

        /// <summary>
        /// Resets the layout bounds on every call and returns CurrentDetails either way. When
        /// measure is true, it computes the editor rectangle and the text box. These come from the
        /// merge area of the active cell, the cell format, the visible area and two text
        /// measurements: one on a single line and one wrapped.
        /// </summary>
        internal UpdateCellDetails Set(bool measure, Rect minBounds)
        {
            ((ILayoutBounds)CurrentDetails).Reset();
            if (measure)
            {
                DValue value = GetValue();
                try
                {
                    Document document = ValuesObject;
                    IRange mergeCells = GetCellRange().MergeArea;
                    CellData valFormat = document.GetCell(mergeCells.Row, mergeCells.Column, CellDataKind.Text, true);
                    BorderStyle borders = valFormat.GetBorderStyle();
                    CellBlock block = NameValidator.GetCellBlock(mergeCells);
                    CurrentDetails.SetIndentationChars(valFormat.GetIndent());
                    // If the borders cannot be prepared for layout, no bounds or alignment are
                    // set, and the details keep only the earlier reset.
                    if (borders.Prepare(block.Row, block.Column, block.Row, block.Column, BorderStyle.LoadMode.Layout))
                    {
                        Rect innerRect = EditView.GetBounds(borders, block);
                        int left = innerRect.Left;
                        int top = innerRect.Top;
                        int right = innerRect.Right;
                        int bottom = innerRect.Bottom;
                        // minBounds can widen the rectangle to the left, to the top and to the
                        // right, but never lowers the bottom. For example, a cell spanning
                        // 100..160 with minBounds spanning 80..150 gives 80..160.
                        if (!minBounds.IsEmpty)
                        {
                            left = Math.Min(left, minBounds.Left);
                            top = Math.Min(top, minBounds.Top);
                            right = Math.Max(right, minBounds.Right);
                        }

                        HAlign wpfHAlign;
                        VAlign wpfVAlign;
                        bool wrap;
                        GetCellFormat(out wpfHAlign, out wpfVAlign, out wrap);

                        int visibleLeft, visibleTop, visibleRight, visibleBottom;
                        // The visible bounds depend on the cell data and on wrap. The rectangle is
                        // clipped to them after the minBounds merge, so the starting rectangle
                        // never extends past the visible area.
                        EditView.GetVisibleBounds(valFormat, wrap, left, right, out visibleLeft, out visibleTop, out visibleRight, out visibleBottom);
                        left = Math.Max(left, visibleLeft);
                        top = Math.Max(top, visibleTop);
                        right = Math.Min(right, visibleRight);
                        bottom = Math.Min(bottom, visibleBottom);
                        int height = bottom - top;
                        // centerX is taken before any growth, and the centre spill below stays
                        // symmetric around this point.
                        int centerX = (left + right) / 2;

                        // OFFSET: where the text starts relative to the cell; COLUMNS: the width the text may use.
                        int offset, columns;
                        switch (wpfHAlign)
                        {
                            // Takes the smaller free space on either side so the text area stays
                            // symmetric around the cell. For example, with a cell at 100..160 and
                            // a visible area of 40..300, space is 60, the area runs 40..220,
                            // offset is -60 and columns is 180.
                            case HAlign.Center:
                                {
                                    int spaceLeft = left - visibleLeft;
                                    int spaceRight = visibleRight - right;
                                    int space = Math.Min(spaceLeft, spaceRight);
                                    visibleLeft = left - space;
                                    visibleRight = right + space;
                                    offset = visibleLeft - left;
                                    columns = visibleRight - visibleLeft;
                                    break;
                                }
                            // The text area runs from the visible left edge to the cell's right
                            // edge. Because left was clipped to visibleLeft, offset is zero or
                            // negative.
                            case HAlign.Right:
                                offset = visibleLeft - left;
                                columns = right - visibleLeft;
                                break;
                            default:
                                // Left-aligned text starts at the cell. For example, with left 100
                                // and visibleRight 300, columns is 200.
                                offset = 0;
                                columns = visibleRight - left - offset;
                                break;
                        }

                        // Measure the text on a single line first, then wrapped to the available width.
                        ((ILayoutBounds)CurrentDetails).Reset();
                        ((ITextLayout)CurrentDetails).SetWrapped(false);
                        // The first measurement is unwrapped, and its height gives the height of a
                        // single line.
                        value.Measure(CurrentDetails);
                        int singleLineHeight = (int)((ITextLayout)CurrentDetails).Height;
                        double singleLineWidth = ((ITextLayout)CurrentDetails).Width;

                        ((ILayoutBounds)CurrentDetails).Reset();
                        ((ITextLayout)CurrentDetails).SetWrapWidth(columns);
                        ((ITextLayout)CurrentDetails).SetWrapped(true);
                        // The second measurement wraps to columns. Its ContentWidth is used later
                        // to decide how far unwrapped text spills.
                        value.Measure(CurrentDetails);
                        int wrappedWidth = (int)((ITextLayout)CurrentDetails).ContentWidth;
                        int wrappedHeight = (int)((ITextLayout)CurrentDetails).Height;
                        ((ITextLayout)CurrentDetails).SetWrapped(((ITextLayout)CurrentDetails).Width > singleLineWidth);

                        // With wrap on, the text fits when its wrapped height is within the cell
                        // height. Without wrap, it fits when wrapping to columns adds no line,
                        // that is, when both heights are equal.
                        bool fits = wrap ? wrappedHeight <= height : singleLineHeight == wrappedHeight;

                        int textTop;
                        // For example, with height 40 and a single line of 16, Center gives 12 and
                        // Bottom gives 24. Text taller than the cell gives a negative textTop.
                        switch (wpfVAlign)
                        {
                            case VAlign.Center:
                                textTop = (height - (wrap ? wrappedHeight : singleLineHeight)) / 2;
                                break;
                            case VAlign.Bottom:
                                textTop = height - (wrap ? wrappedHeight : singleLineHeight);
                                break;
                            default:
                                textTop = 0;
                                break;
                        }
                        if (wrap)
                        {
                            // Wrapped text is never placed above the cell top, while unwrapped
                            // text may start above it and is handled next.
                            textTop = Math.Max(textTop, 0);
                        }
                        // innerRows is the height left for text, from the text top down to the
                        // visible bottom.
                        int innerRows = visibleBottom - top - textTop;

                        // Grow the editor upwards when centred or bottom aligned text would start above it.
                        if (!wrap)
                        {
                            int textStart = top + textTop;
                            // The block is extended up to the row under the text start, and
                            // textTop grows by the distance the top moved. For example, top 100
                            // and textTop -10 give a start of 90; if the grown top is 80, textTop
                            // becomes 10.
                            if (top > textStart)
                            {
                                CellHit hit = EditView.HitTest(borders, left, textStart);
                                block.SetFirstRow(hit.Row);
                                Rect grown = EditView.GetBounds(borders, block);
                                textTop += top - grown.Top;
                                top = grown.Top;
                                bottom = grown.Bottom;
                            }
                        }

                        // Grow the editor downwards when the text does not fit.
                        int textEnd = top + textTop + wrappedHeight;
                        if (bottom < textEnd)
                        {
                            CellHit hit = EditView.HitTest(borders, left, textEnd);
                            block.SetLastRow(hit.Row);
                            Rect grown = EditView.GetBounds(borders, block);
                            top = grown.Top;
                            bottom = grown.Bottom;
                        }

                        // Text that does not wrap spills over into neighbouring columns depending on the alignment.
                        if (!wrap)
                        {
                            // Only unwrapped text spills into neighbouring columns, in the
                            // direction its alignment points.
                            switch (wpfHAlign)
                            {
                                case HAlign.Center:
                                    {
                                        // For example, with centerX 130 and a width of 100, the
                                        // text spans 80..180. A cell at 100..160 then grows on
                                        // both sides, and reach keeps the smaller distance from
                                        // the centre so the editor stays centred.
                                        int half = wrappedWidth / 2;
                                        int start = centerX - half;
                                        int end = centerX + half;
                                        if (left > start || right < end)
                                        {
                                            CellHit leftHit = EditView.HitTest(borders, start, top);
                                            CellHit rightHit = EditView.HitTest(borders, end, top);
                                            block.SetFirstColumn(leftHit.Column);
                                            block.SetLastColumn(rightHit.Column);
                                            Rect grown = EditView.GetBounds(borders, block);
                                            int grownLeft = Math.Max(grown.Left, visibleLeft);
                                            int grownRight = Math.Min(grown.Right, visibleRight);
                                            int reach = Math.Min(centerX - grownLeft, grownRight - centerX);
                                            left = centerX - reach;
                                            right = centerX + reach;
                                            offset = visibleLeft - left;
                                        }
                                        break;
                                    }
                                case HAlign.Right:
                                    {
                                        // Right-aligned text spills left. The block gains columns
                                        // back to the one under the start, and offset is
                                        // recomputed from the new left.
                                        int start = right - wrappedWidth;
                                        if (left > start)
                                        {
                                            block.SetFirstColumn(EditView.HitTest(borders, start, top).Column);
                                            Rect grown = EditView.GetBounds(borders, block);
                                            left = grown.Left;
                                            right = grown.Right;
                                            offset = visibleLeft - left;
                                        }
                                        break;
                                    }
                                default:
                                    {
                                        // Left-aligned text spills right, to the column under the
                                        // end of the text.
                                        int end = left + wrappedWidth;
                                        if (right < end)
                                        {
                                            CellHit hit = EditView.HitTest(borders, end, top);
                                            block.SetLastColumn(hit.Column);
                                            Rect grown = EditView.GetBounds(borders, block);
                                            left = grown.Left;
                                            right = grown.Right;
                                        }
                                        break;
                                    }
                            }
                        }

                        // Growth can pass the visible area, so the rectangle is clipped again
                        // before use.
                        left = Math.Max(left, visibleLeft);
                        top = Math.Max(top, visibleTop);
                        right = Math.Min(right, visibleRight);
                        bottom = Math.Min(bottom, visibleBottom);
                        int width = right - left;
                        height = bottom - top;
                        // Text that fits starts at the top of the box and uses its full height.
                        // Text that does not fit is forced to Top so that it begins at the top.
                        if (fits)
                        {
                            textTop = 0;
                            innerRows = height;
                        }
                        else
                        {
                            wpfVAlign = VAlign.Top;
                        }

                        // Clipping can leave an inverted rectangle, so negative sizes are clamped
                        // to zero.
                        width = Math.Max(0, width);
                        height = Math.Max(0, height);
                        columns = Math.Max(0, columns);
                        innerRows = Math.Max(0, innerRows);

                        ((ILayoutBounds)CurrentDetails).SetBounds(left, top, width, height);
                        CurrentDetails.SetTextBounds(new Rect(offset, textTop, columns, innerRows));
                        ((ITextLayout)CurrentDetails).SetAlignment(wpfHAlign);
                        ((ITextLayout)CurrentDetails).SetAlignment(wpfVAlign);
                    }
                }
                finally
                {
                    // Runs whether layout succeeds or throws.
                    _ResumeEvents();
                }
            }

            return CurrentDetails;
        }

        internal DValue GetValue()
        {
            // Measures with base.ValuesObject rather than the captured Document.
            return base.ValuesObject.GetMeasurer();
        }

        internal void _ResumeEvents()
        {
        }

        internal override void EndEditBegin(UpdateCellDetails details)
        {
            // Formula mode is on when the text starts with '+', '-' or '='.
            string text = ((ITextLayout)details).Text;
            base.SetFormulaMode(text.Length > 0 && IsFormulaPrefix(text[0]));
            if (IsAutoFitting)
            {
                int length = text.Length;
                // A '%' anywhere in the text ends auto-fitting without changing the text.
                if (text.IndexOf('%') >= 0)
                {
                    IsAutoFitting = false;
                }
                else if (!Session().IsTyping() || EditView.Editor.SelectionStart == length)
                {
                    NumberParser parser = new NumberParser(Session().Culture(), text);
                    double number = 0d;
                    // Only text that parses completely as a number in the session culture
                    // qualifies. For example, "12" becomes "12%" with the caret at 2, before the
                    // '%'. "12a" stays as it is.
                    if (parser.TryParse(ref number) && parser.IsComplete())
                    {
                        UpdateCellDetails withPercent = new UpdateCellDetails();
                        // A copy is changed and passed on in place of details, so the caller's
                        // details keep the text as typed.
                        withPercent.CopyFrom(details);
                        TextRun run = ((ITextLayout)withPercent).Content.LastRun;
                        run.SetText(run.Text + "%");
                        withPercent.MoveCaret(length);
                        details = withPercent;
                        IsAutoFitting = false;
                    }
                }
            }
            base.EndEditBegin(details);
        }

        private bool IsFormulaPrefix(char c)
        {
            switch (c)
            {
                case '+':
                case '-':
                case '=':
                    return true;
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// For an editable cell, notifies Starting and lets WillEditAsync approve the edit and possibly
    /// rewrite the formula. On approval, it sets the arrow, switches to the cell's initial mode,
    /// shows the editor and returns true. A locked cell gets the locked-cells message and false.
    /// </summary>
    internal async Task<bool> BeginEditAsync(UiJob job, Flusher cell)
    {
        if (cell.IsEditable)
        {
            RangeCell rangeCell = cell as RangeCell;
            await AsyncBridge.Run(job, rangeCell.ValuesObject.NotifyAsync(job, EditNotification.Starting));

            string formula = cell.Edited;
            Tuple<bool, string> result = await AsyncBridge.Run<Tuple<bool, string>>(job, cell.ValuesObject.WillEditAsync(job, cell.TargetCell, formula));
            bool canEdit = result.Item1;
            formula = result.Item2;
            // A rewritten formula is stored in the cell even when the edit is refused.
            if (!String.Equals(formula, cell.Edited))
            {
                cell.SetString(formula);
            }
            if (canEdit)
            {
                SetArrowToEditable(cell);
                await AsyncBridge.Run(job, SetModeAsync(job, cell.InitialMode));
                await ShowEditorAsync(job);
                return true;
            }
            return false;
        }

        await AsyncBridge.Run(job, Messages.InfoAsync(job, UiUtility.LockedCellsMessage));
        return false;
    }

    /// <summary>
    /// Validates the text through the edit events. It returns true at once if editing ended during
    /// the await. Rejected text without KeepEditing returns false and leaves the mode unchanged.
    /// Otherwise it updates the navigator, notifies Committed only when not keeping editing, and
    /// sets Ready.
    /// </summary>
    internal async Task<bool> ApplyTextAsync(UiJob job, EditFlags flags)
    {
        bool keepEditing = (flags & EditFlags.KeepEditing) != 0;
        Tuple<bool, string> result = await EditEvents.ValidateAsync(job, Cell.SelectedRange, Cell.GetCellRange(), Text);
        bool accepted = result.Item1;
        string text = result.Item2;
        // The await may end the edit, so the state is checked again before the text is touched.
        if (!IsEditActive)
            return true;

        // Replacement text from validation is written back and redrawn, whether or not it was
        // accepted.
        if (!String.Equals(text, Text))
        {
            UpdateCellDetails details = Cell.CurrentDetails.WithText(text, false);
            SetDetails(null, details);
            Invalidate();
        }
        if (!(accepted || keepEditing))
            return false;

        await AsyncBridge.Run(job, Navigator.UpdateAsync(job, !keepEditing));
        if (!keepEditing)
        {
            await AsyncBridge.Run(job, Cell.ValuesObject.NotifyAsync(job, EditNotification.Committed));
        }
        await AsyncBridge.Run(job, SetModeAsync(job, EditMode.Ready));
        return true;
    }

    internal async Task<bool> ExitEditAsync(UiJob job)
    {
        // Edit moves to Point, which shows auto-complete in SetModeAsync. The result is
        // IsAutoCompleteOpen as read after the commit.
        if (IsEditing)
        {
            await AsyncBridge.Run(job, SetModeAsync(job, EditMode.Point));
        }
        if (IsAutoCompleteOpen)
        {
            AutoComplete.Commit(EditorOwner);
        }
        return IsAutoCompleteOpen;
    }

    /// <summary>
    /// Outcomes work as follows. Editing ended during commit gives NotEditing. Rejected text
    /// without KeepEditing gives Rejected. A successful command gives Committed. A failed command
    /// is Cancelled under KeepEditing, when messages cannot be shown, or when the validation dialog
    /// answered Cancel; any other failure stays Rejected. Committed and Cancelled go to Ready, and
    /// Rejected goes back to Edit with focus.
    /// </summary>
    internal async Task<EditResult> ExecuteEditAsync(UiJob job, IChartFormulaEditorView editView, EditFlags flags)
    {
        bool keepEditing = (flags & EditFlags.KeepEditing) != 0;
        // The editor is captured before the awaits, so focus returns to the same editor after a
        // rejection.
        var editor = Editor;
        string text = Text;
        Tuple<bool, string> result = await AsyncBridge.Run<Tuple<bool, string>>(job, EditEvents.CommitAsync(job, Cell.SelectedRange, Cell.GetCellRange(), text));
        bool accepted = result.Item1;
        text = result.Item2;
        if (!IsEditActive)
            return EditResult.NotEditing;

        if (!String.Equals(text, Text))
        {
            UpdateCellDetails details = Cell.CurrentDetails.WithText(text, false);
            SetDetails(null, details);
            Invalidate();
        }

        EditResult outcome = EditResult.Rejected;
        if (accepted || keepEditing)
        {
            CellEntryCommand command = Cell.GetFormulaEditor(editView, text);
            // Under KeepEditing, the command neither shows exceptions nor leaves the cell edit.
            command.DisplayException = !keepEditing;
            command.ExitCellEdit = !keepEditing;
            if (await AsyncBridge.Run<bool>(job, Commands.ExecuteAsync(job, command)))
            {
                outcome = EditResult.Committed;
            }
            else if (keepEditing || !Messages.CanShow(this))
            {
                outcome = EditResult.Cancelled;
            }
            else if (command.HasValidationResult && command.ValidationResult.GetResult() == MessageResult.Cancel)
            {
                outcome = EditResult.Cancelled;
            }
        }

        if (IsEditActive)
        {
            // The navigator is refreshed only while an edit is still active.
            await AsyncBridge.Run(job, Navigator.UpdateAsync(job, true));
        }

        if (outcome == EditResult.Cancelled || outcome == EditResult.Committed)
        {
            await AsyncBridge.Run(job, SetModeAsync(job, EditMode.Ready));
        }
        else if (outcome == EditResult.Rejected)
        {
            await AsyncBridge.Run(job, SetModeAsync(job, EditMode.Edit));
            editor.Focus();
        }
        return outcome;
    }

    internal async Task SetModeAsync(UiJob job, EditMode mode)
    {
        // Setting the current mode again does nothing.
        if (_editMode == mode)
            return;

        bool wasActive = IsEditActive;
        // The field is assigned before the side effects, so EndEditAsync and the later
        // IsEditActive checks see the new mode.
        switch (_editMode = mode)
        {
            case EditMode.Ready:
                AutoComplete.Hide();
                await AsyncBridge.Run(job, EndEditAsync(job));
                break;
            case EditMode.Edit:
            case EditMode.Enter:
                AutoComplete.Hide();
                break;
            case EditMode.Point:
                // Point shows auto-complete over the current editor selection.
                AutoComplete.Show(EditorHost, EditorText, Editor.SelectionStart, Editor.SelectionLength, false, true);
                break;
        }

        // wasActive was read before the change, so the navigator updates only when the active
        // state flips. The editor is cleared whenever editing ends up inactive.
        if (wasActive != IsEditActive)
        {
            await AsyncBridge.Run(job, Navigator.UpdateAsync(job));
        }
        if (!IsEditActive)
        {
            ClearEditor();
        }
    }

    internal async Task AutoCompleteAsync(UiJob job)
    {
        // Runs inside an input-priority section of the job, which the finally block always leaves.
        await AsyncBridge.Run(job, job.EnterAsync(UiJob.Priority.Input));
        try
        {
            if (IsEditActive)
            {
                bool completed = false;
                if (IsAutoCompleteOpen)
                {
                    // An open auto-complete answers directly. Otherwise it is shown over the token
                    // at the caret, read, then hidden again.
                    completed = AutoComplete.IsCompleted;
                }
                else if (Navigator.IsEnabled)
                {
                    int selectionStart = Editor.SelectionStart;
                    if (selectionStart > 0)
                    {
                        string text = EditorText;
                        int selectionLength = Editor.SelectionLength;
                        int selectionEnd = selectionStart + selectionLength;
                        int length = text.Length;
                        // The token starts just after the nearest activation character before the
                        // selection start, or at 0 when the search returns -1. For example, an
                        // activation character at index 4 gives a start of 5.
                        int tokenStart = _TryFindFormulaActivationChar(text, selectionStart, true, true) + 1;
                        int tokenEnd = _TryFindFormulaActivationChar(text, selectionEnd, false, true);
                        // With no activation character after the selection end, the token runs to
                        // the end of the text. For example, a start of 5 in text of length 7 gives
                        // a token of length 2.
                        if (tokenEnd == -1)
                        {
                            tokenEnd = length;
                        }
                        if (tokenEnd > tokenStart)
                        {
                            AutoComplete.Show(EditorHost, text, tokenStart, tokenEnd - tokenStart, selectionStart != length, false);
                            completed = AutoComplete.IsCompleted;
                            AutoComplete.Hide();
                        }
                    }
                }
                if (!completed)
                {
                    // Beeps when no completion was found, including when the caret is at position
                    // 0.
                    Dialogs.Beep();
                }
            }
        }
        finally
        {
            await AsyncBridge.Run(job, job.LeaveAsync());
        }
    }
}
