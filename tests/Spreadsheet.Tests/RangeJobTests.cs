/*
 * Checks that range commands change the sheet and that undo puts it back. Each test builds a
 * TestSession, sets cells through its indexer, and runs a RangeCommand with s.Run, whose bool
 * result says whether the command went through. It then checks the cells and calls
 * Commands.UndoAsync with the session's Job. Undo takes back the most recently run command first,
 * so the number and order of undos in a test must match the commands run before them. The dialog
 * answers a test queues are read by the next command that raises a validation alert.
 */
using System;
using System.Threading.Tasks;
using SpreadsheetGear;
using Xunit;

public class RangeJobTests
{
    /// <summary>
    /// Casts the session's sheet to RangeAdapter so tests can read row outline levels through its
    /// Xl member; the cast throws if the session holds another kind of sheet.
    /// </summary>
    static RangeAdapter Sheet(TestSession s) => (RangeAdapter)s.Sheet;

    [Fact]
    public async Task FillAutoFillAndDataSeries()
    {
        var s = new TestSession();
        s["A1"].Value = 7.0;
        s["A1"].Font.Bold = true;
        // Fill down copies the top cell's value and its bold font into A2:A3, so A3 gets both.
        Assert.True(await s.Run(new RangeCommand.FillDownCommand(s["A1:A3"])));
        Assert.Equal(7.0, s["A3"].Value);
        Assert.True(s["A3"].Font.Bold);
        await s.Run(new RangeCommand.FillRightCommand(s["A1:C1"]));
        Assert.Equal(7.0, s["C1"].Value);
        s["E3"].Value = 9.0;
        // Fill up copies the bottom cell, E3, into E1:E2; the fill left below then copies the
        // rightmost cell, E1, into D1.
        await s.Run(new RangeCommand.FillUpCommand(s["E1:E3"]));
        await s.Run(new RangeCommand.FillLeftCommand(s["D1:E1"]));
        Assert.Equal(9.0, s["D1"].Value);
        // Only the last command, the fill left, is undone, so D1 is empty again while E1 keeps the
        // value the fill up gave it.
        await s.Commands.UndoAsync(s.Job);
        Assert.Null(s["D1"].Value);
        Assert.Equal(9.0, s["E1"].Value);

        s["G1"].Value = 1.0;
        s["G2"].Value = 2.0;
        // Two seed values 1 and 2 give a step of 1, so the three cells past the seeds get 3, 4 and
        // 5.
        await s.Run(new RangeCommand.AutoFill(s["G1:G2"], s["G1:G5"], AutoFillType.FillDefault));
        Assert.Equal(new object[] { 3.0, 4.0, 5.0 }, new[] { s["G3"].Value, s["G4"].Value, s["G5"].Value });
        await s.Commands.UndoAsync(s.Job);
        Assert.Null(s["G3"].Value);
        s["I3"].Value = 1.0;
        s["I4"].Value = 2.0;
        // The target reaches above the seeds, so the series runs backward from I3 by the same
        // step: I2 = 1 - 1 = 0 and I1 = 0 - 1 = -1.
        await s.Run(new RangeCommand.AutoFill(s["I3:I4"], s["I1:I4"], AutoFillType.FillDefault));
        Assert.Equal(new object[] { -1.0, 0.0 }, new[] { s["I1"].Value, s["I2"].Value });

        s["H1"].Value = 2.0;
        // A linear series with step 3 and stop value 10 from H1 = 2 gives H2 = 5 and H3 = 8; the
        // next value, 11, is past the stop, so H4 stays empty.
        await s.Run(new RangeCommand.DataSeriesCommand(s["H1:H5"], DataSeriesType.Linear, DataSeriesDate.Day, true, false, 3, 10));
        Assert.Equal(new object[] { 5.0, 8.0, null }, new[] { s["H2"].Value, s["H3"].Value, s["H4"].Value });
        await s.Commands.UndoAsync(s.Job);
        Assert.Null(s["H2"].Value);
    }

    [Fact]
    public async Task DataSeriesByMonthCountsFromTheStartDate()
    {
        var s = new TestSession();
        s["A1"].Value = new DateTime(2024, 1, 31).ToOADate();
        // The stop value is double.MaxValue, so only the four cells of the range limit the series.
        await s.Run(new RangeCommand.DataSeriesCommand(s["A1:A4"], DataSeriesType.Date, DataSeriesDate.Month, true, false, 1, double.MaxValue));
        // The start is the 31st of a month, and each month is counted from that start rather than
        // from the cell before. A3 is two months on and A4 three months on, clamped to the 30th of
        // a 30-day month, so the day is not carried down after a short month.
        Assert.Equal(new object[] { new DateTime(2024, 3, 31).ToOADate(), new DateTime(2024, 4, 30).ToOADate() }, new[] { s["A3"].Value, s["A4"].Value });
    }

    [Fact]
    public async Task FormatCellsAndUndo()
    {
        var s = new TestSession();
        s["A1"].Value = "x";
        s["B1"].Value = "y";
        // The command's Logic collects the settings, and they take effect only when the command is
        // run.
        var alignment = new RangeCommand.AlignmentCommand(s["A1:B1"]);
        alignment.Logic.SetMerge(true);
        alignment.Logic.SetHorizontalAlignment(HAlign.Center);
        Assert.True(await s.Run(alignment));
        Assert.True(s["B1"].MergeCells);
        Assert.Equal(HAlign.Center, s["A1"].HorizontalAlignment);
        await s.Commands.UndoAsync(s.Job);
        Assert.False(s["A1"].MergeCells);
        Assert.Equal(HAlign.General, s["A1"].HorizontalAlignment);
        // Undoing the merge leaves B1's own value in place, not just A1's.
        Assert.Equal("y", s["B1"].Value);

        var borders = new RangeCommand.BordersCommand(s["B3:C4"]);
        borders.Logic.SetPositions(BorderPositions.All);
        borders.Logic.SetLineStyle(LineStyle.Continuous);
        borders.Logic.SetWeight(BorderWeight.Thick);
        // The ARGB literal is a uint above int.MaxValue, so the cast to int needs unchecked to
        // compile as a constant.
        borders.Logic.SetColor(new ColorValue(unchecked((int)0xFFFF0000)));
        await s.Run(borders);
        IBorder top = s["C3"].Borders[BordersIndex.EdgeTop];
        Assert.Equal((LineStyle.Continuous, BorderWeight.Thick, unchecked((int)0xFFFF0000)), (top.LineStyle, top.Weight, top.Color));
        // The assertion shows that All, as this command uses it, leaves the line inside the range
        // between B and C unset.
        Assert.Equal(LineStyle.None, s["B3:C4"].Borders[BordersIndex.InsideVertical].LineStyle);
        await s.Commands.UndoAsync(s.Job);
        Assert.Equal(LineStyle.None, s["C3"].Borders[BordersIndex.EdgeTop].LineStyle);

        var interior = new RangeCommand.FormatInterior(s["A5"]);
        interior.Logic.SetColor(unchecked((int)0xFF00FF00));
        var number = new RangeCommand.FormatNumberFormat(s["A5"]);
        number.Logic.SetFormatCode("0.0%");
        var font = new RangeCommand.FormatFormatConditionFont(s["A5"]);
        font.Logic.SetItalic(true);
        font.Logic.SetUnderline(UnderlineStyle.Double);
        var protection = new RangeCommand.FormatProtection(s["A5"]);
        protection.SetLockedValue(false);
        protection.SetFormulaHiddenValue(true);
        // Each command is run as its own step, which is why six undos follow.
        foreach (RangeCommand command in new RangeCommand[] { interior, number, font, protection, new RangeCommand.FormatRowHeight(s["A5"], 30, false), new RangeCommand.ColumnWidthCommand(s["A5"], 20, false) })
            Assert.True(await s.Run(command));
        IRange cell = s["A5"];
        Assert.Equal((unchecked((int)0xFF00FF00), "0.0%", true, UnderlineStyle.Double, false, true, 30.0, 20.0),
            (cell.Interior.Color, cell.NumberFormat, cell.Font.Italic, cell.Font.Underline, cell.Locked, cell.FormulaHidden, cell.RowHeight, cell.ColumnWidth));
        for (int i = 0; i < 6; i++)
            await s.Commands.UndoAsync(s.Job);
        // After all six undos the cell is back to no fill, the General format, no italic or
        // underline, locked and not hidden.
        Assert.Equal((0, "General", false, UnderlineStyle.None, true, false), (cell.Interior.Color, cell.NumberFormat, cell.Font.Italic, cell.Font.Underline, cell.Locked, cell.FormulaHidden));
        // Height and width are only checked to differ from the new sizes, because their default
        // values come from the sheet.
        Assert.NotEqual(30.0, cell.RowHeight);
        Assert.NotEqual(20.0, cell.ColumnWidth);
    }

    [Fact]
    public async Task BorderWeightKeepsTheDashes()
    {
        var s = new TestSession();
        var borders = new RangeCommand.BordersCommand(s["B5:C6"]);
        borders.Logic.SetPositions(BorderPositions.Top | BorderPositions.Bottom);
        borders.Logic.SetLineStyle(LineStyle.Dash);
        borders.Logic.SetWeight(BorderWeight.Medium);
        await s.Run(borders);
        IBorder top = s["C5"].Borders[BordersIndex.EdgeTop];
        // Setting a weight must not turn the dashed style back into a solid line.
        Assert.Equal((LineStyle.Dash, BorderWeight.Medium), (top.LineStyle, top.Weight));
    }

    [Fact]
    public async Task UndoOfBordersPutsBackTheNeighboursEdge()
    {
        var s = new TestSession();
        // B4's bottom edge is the same line as B5's top edge, so drawing a top border on B5:C6
        // overwrites it, and undo has to restore the neighbour's Double style.
        s["B4"].Borders[BordersIndex.EdgeBottom].LineStyle = LineStyle.Double;
        var borders = new RangeCommand.BordersCommand(s["B5:C6"]);
        borders.Logic.SetPositions(BorderPositions.Top);
        borders.Logic.SetLineStyle(LineStyle.Continuous);
        await s.Run(borders);
        await s.Commands.UndoAsync(s.Job);
        Assert.Equal(LineStyle.Double, s["B4"].Borders[BordersIndex.EdgeBottom].LineStyle);
    }

    [Fact]
    public async Task OutlineHideGroupDetailAndClear()
    {
        var s = new TestSession();
        for (int row = 0; row < 6; row++)
            s.Sheet.Cells[row, 0].Value = (double)row;
        // With true the command works on whole rows, as the EntireRow checks show.
        await s.Run(new RangeCommand.HideRowOrColumn(s["A2:A3"], true));
        Assert.True(s["A3"].EntireRow.Hidden);
        await s.Run(new RangeCommand.UnhideRowOrColumn(s["A2:A3"], true));
        Assert.False(s["A3"].EntireRow.Hidden);

        await s.Run(new RangeCommand.GroupRowOrColumn(s["A2:A4"], true));
        Assert.Equal(1, Sheet(s).Xl.Row(3).OutlineLevel);
        // The last argument picks hide (false) or show (true) for the detail rows of the group.
        await s.Run(new RangeCommand.HideShowGroupDetail(s["A2:A4"], s["A2:A4"], true, false));
        Assert.True(s["A3"].EntireRow.Hidden);
        await s.Run(new RangeCommand.HideShowGroupDetail(s["A2:A4"], s["A2:A4"], true, true));
        Assert.False(s["A3"].EntireRow.Hidden);

        await s.Run(new RangeCommand.ClearOutline(s["A1:A6"]));
        Assert.Equal(0, Sheet(s).Xl.Row(3).OutlineLevel);
        // Undo of ClearOutline restores the level it removed; the same holds for the ungroup
        // below.
        await s.Commands.UndoAsync(s.Job);
        Assert.Equal(1, Sheet(s).Xl.Row(3).OutlineLevel);
        await s.Run(new RangeCommand.UngroupRowOrColumn(s["A2:A4"], true));
        Assert.Equal(0, Sheet(s).Xl.Row(3).OutlineLevel);
        await s.Commands.UndoAsync(s.Job);
        Assert.Equal(1, Sheet(s).Xl.Row(3).OutlineLevel);
    }

    [Fact]
    public async Task UndoOfClearOutlinePutsBackGroupsPastTheUsedRows()
    {
        var s = new TestSession();
        // No cells in these rows hold values, so the group lies wholly outside the used rows, yet
        // undo still has to bring its levels back.
        await s.Run(new RangeCommand.GroupRowOrColumn(s["A400:A410"], true));
        await s.Run(new RangeCommand.ClearOutline(s["A300:A420"]));
        await s.Commands.UndoAsync(s.Job);
        Assert.Equal(1, Sheet(s).Xl.Row(405).OutlineLevel);
    }

    [Fact]
    public async Task CommentsHyperlinksAndValidation()
    {
        var s = new TestSession();
        await s.Run(new RangeCommand.CommentInsertCommand(s["A1"], "note"));
        Assert.Equal("note", s["A1"].Comment.Text);
        await s.Run(new RangeCommand.ClearComments(s["A1"]));
        Assert.Null(s["A1"].Comment);
        await s.Commands.UndoAsync(s.Job);
        // Undo of the clear brings back the comment with its text.
        Assert.Equal("note", s["A1"].Comment.Text);

        var add = new RangeCommand.FormatFormatConditionHyperlinks(s["B1"]);
        add.Logic.Address = "https://example.com/a";
        add.Logic.TextToDisplay = "site";
        await s.Run(add);
        var edit = new RangeCommand.FormatFormatConditionHyperlinks(s["B1"]);
        edit.Logic.Address = "https://example.com/b";
        await s.Run(edit);
        // The first command finds no link on B1 and is named as an add; the second finds one and
        // is named as an edit.
        Assert.Equal(("Add Hyperlink", "Edit Hyperlink"), (add.DisplayText, edit.DisplayText));
        // The edit replaces the link instead of adding a second one.
        Assert.Equal(1, s["B1"].Hyperlinks.Count);
        Assert.Equal("https://example.com/b", s["B1"].Hyperlinks[0].Address);
        await s.Run(new RangeCommand.DeleteHyperlinkCommand(s["B1"]));
        Assert.Equal(0, s["B1"].Hyperlinks.Count);
        await s.Commands.UndoAsync(s.Job);
        Assert.Equal("https://example.com/b", s["B1"].Hyperlinks[0].Address);

        var validation = new RangeCommand.FormatValidation(s["C1:C2"]);
        validation.Logic.Type = ValidationType.WholeNumber;
        validation.Logic.Formula1 = "1";
        validation.Logic.Formula2 = "10";
        await s.Run(validation);
        // The rule set on C1:C2 is read back from the second cell, so it covers the whole range.
        Assert.Equal((ValidationType.WholeNumber, "10"), (s["C2"].Validation.Type, s["C2"].Validation.Formula2));
        await s.Run(new RangeCommand.DeleteValidationCommand(s["C1:C2"]));
        Assert.False(s["C2"].HasValidation);
        await s.Commands.UndoAsync(s.Job);
        Assert.True(s["C2"].HasValidation);
    }

    [Fact]
    public async Task ConditionalFormatAddModifyTop10AndDelete()
    {
        var s = new TestSession();
        IRange range = s["A1:A5"];
        // add.FormatCondition exposes the condition this command created, and the commands below
        // change it through that reference.
        var add = new RangeCommand.FormatConditionAddCommand(range, range, FormatConditionType.Top10, FormatConditionOperator.None, null, null);
        await s.Run(add);
        var top = new RangeCommand.Top10ConditionCommand(range, add.FormatCondition);
        top.SetRankValue(2);
        top.SetTopBottomValue(TopBottom.Bottom);
        await s.Run(top);
        Assert.Equal((2, TopBottom.Bottom), (range.FormatConditions[0].Top10.Rank, range.FormatConditions[0].Top10.TopBottom));

        var modify = new RangeCommand.FormatFormatConditionV2(range, range.FormatConditions[0], FormatConditionType.CellValue);
        modify.SetFormatConditionOperator(FormatConditionOperator.Greater);
        modify.SetFormula1("3");
        await s.Run(modify);
        var font = new RangeCommand.FormatConditionFontCommand(range, range.FormatConditions[0]);
        font.Logic.SetBold(true);
        await s.Run(font);
        IFormatCondition condition = range.FormatConditions[0];
        Assert.Equal((FormatConditionType.CellValue, FormatConditionOperator.Greater, "3", true), (condition.Type, condition.Operator, condition.Formula1, condition.Font.Bold));

        // The five undos below take back, in order, the delete, the font, the change of type, the
        // rank settings and the add.
        await s.Run(new RangeCommand.DeleteFormatConditionCommand(range, condition));
        Assert.Equal(0, range.FormatConditions.Count);
        await s.Commands.UndoAsync(s.Job);
        await s.Commands.UndoAsync(s.Job);
        // After undoing the delete and then the font change, the condition is back but no longer
        // bold.
        Assert.False(range.FormatConditions[0].Font.Bold);
        await s.Commands.UndoAsync(s.Job);
        Assert.Equal(FormatConditionType.Top10, range.FormatConditions[0].Type);
        await s.Commands.UndoAsync(s.Job);
        await s.Commands.UndoAsync(s.Job);
        Assert.Equal(0, range.FormatConditions.Count);

        // A condition goes to its target range, not the active cell; a later count of standard
        // deviations alone keeps the condition's above/below.
        var add2 = new RangeCommand.FormatConditionAddCommand(s["A1"], s["C1:C3"], FormatConditionType.AboveAverageCondition, FormatConditionOperator.None, null, null);
        await s.Run(add2);
        Assert.Equal((0, 1), (s["A1"].FormatConditions.Count, s["C2"].FormatConditions.Count));
        var above = new RangeCommand.AboveAverageConditionCommand(s["C1:C3"], add2.FormatCondition);
        above.SetAboveBelowValue(AboveBelow.BelowStdDev);
        await s.Run(above);
        var count = new RangeCommand.AboveAverageConditionCommand(s["C1:C3"], add2.FormatCondition);
        count.SetNumStdDevValue(2);
        await s.Run(count);
        // The count of deviations is set by a command of its own and must not reset the below
        // choice made just before it.
        Assert.Equal(2, s["C2"].FormatConditions[0].AboveAverage.NumStdDev);
    }

    [Fact]
    public async Task SortByTwoKeysIsRememberedAndUndone()
    {
        var s = new TestSession();
        // The first row is a header, kept in place by the true argument, and the sort key orders
        // column index 1, the scores, descending.
        object[,] rows = { { "Name", "Score" }, { "b", 2.0 }, { "a", 2.0 }, { "c", 1.0 } };
        for (int r = 0; r < 4; r++)
            for (int c = 0; c < 2; c++)
                s.Sheet.Cells[r, c].Value = rows[r, c];
        IRange range = s["A1:B4"];
        SortOperation sort = SortOperation.Create(range, SortOrientation.Rows, true, new SortKey(1, SortOrder.Descending, SortDataOption.Normal));
        // b and a tie on score 2, so a comes before b only through the second key added here.
        sort.AddSortKey();
        // The history stores the operation under a key for its range, and Find looks it up by that
        // same key.
        s.Closer.SortHistory().Add(sort);
        Assert.True(await s.Run(new RangeCommand.Sort(range, sort)));
        Assert.Equal(new object[] { "Name", "a", "b", "c" }, new[] { s["A1"].Value, s["A2"].Value, s["A3"].Value, s["A4"].Value });
        await s.Commands.UndoAsync(s.Job);
        Assert.Equal("b", s["A2"].Value);

        Assert.Same(sort, s.Closer.SortHistory().Find(NameValidator.GetRangeKey(range)));
        // Five more operations on other cells push the first one out, so the history keeps only a
        // bounded number of entries.
        for (int i = 0; i < 5; i++)
            s.Closer.SortHistory().Add(SortOperation.Create(s.Sheet.Cells[10 + i, 0], SortOrientation.Rows, false, new SortKey(0, SortOrder.Ascending, SortDataOption.Normal)));
        Assert.Null(s.Closer.SortHistory().Find(NameValidator.GetRangeKey(range)));
    }

    [Fact]
    public async Task AutoFilterOnCriteriaShowAllAndOff()
    {
        var s = new TestSession();
        s["A1"].Value = "Kind";
        string[] kinds = { "x", "y", "x", "z" };
        for (int i = 0; i < kinds.Length; i++)
            s.Sheet.Cells[i + 1, 0].Value = kinds[i];
        IRange range = s["A1:A5"];
        await s.Run(new RangeCommand.AutoFilterOn(range, true));
        Assert.NotNull(s.Sheet.AutoFilter);
        // Filtering column 0 on "x" hides the rows that hold y and z, which are A3 and A5.
        await s.Run(new RangeCommand.AutoFilter(range, 0, "x", null, AutoFilterOperator.Or));
        Assert.Equal(new[] { false, true, false, true }, new[] { s["A2"].EntireRow.Hidden, s["A3"].EntireRow.Hidden, s["A4"].EntireRow.Hidden, s["A5"].EntireRow.Hidden });
        // With false the filter shows all rows again while staying on.
        await s.Run(new RangeCommand.AutoFilterApply(range, false));
        Assert.False(s["A3"].EntireRow.Hidden);
        await s.Run(new RangeCommand.AutoFilterOn(range, false));
        Assert.Null(s.Sheet.AutoFilter);
        // Undo of turning the filter off brings the filter object back.
        await s.Commands.UndoAsync(s.Job);
        Assert.NotNull(s.Sheet.AutoFilter);
    }

    /// <summary>
    /// Counts BeforeUndo calls, so the goal seek test can check that undo calls back into its
    /// target once.
    /// </summary>
    sealed class SeekTarget : RangeCommand.GoalSeek.IGoalSeekTarget
    {
        internal int Undos;
        public void BeforeUndo() => Undos++;
    }

    [Fact]
    public async Task CellEntryWithValidationAndGoalSeek()
    {
        var s = new TestSession();
        var entry = new RangeCommand.CellEntryCommand(s["A1"], s["A1"], "42", EntryType.Normal);
        Assert.True(await s.Run(entry));
        // The text "42" is stored as the number 42.0, and the command's name quotes the text and
        // the cell.
        Assert.Equal((42.0, "Entry '42' in A1"), (s["A1"].Value, entry.DisplayText));
        await s.Commands.UndoAsync(s.Job);
        Assert.Null(s["A1"].Value);

        s["B1:B2"].Validation.Add(ValidationType.WholeNumber, ValidationAlertStyle.Stop, ValidationOperator.Between, "1", "10");
        s["B1:B2"].Validation.ShowError = true;
        // The queued answer is read by the validation alert: a Stop rule with Cancel rejects the
        // entry, so Run returns false, B1 stays empty and nothing is left to undo.
        s.Dialogs.Answers.Enqueue(MessageResult.Cancel);
        Assert.False(await s.Run(new RangeCommand.CellEntryCommand(s["B1"], s["B1"], "99", EntryType.Normal)));
        Assert.Null(s["B1"].Value);
        Assert.Equal("Entry does not meet user defined data validation rules.", s.Dialogs.Shown[^1]);
        Assert.False(s.Commands.UndoEnabled);

        // B2 loses its share of the B1:B2 rule and gets a Warning rule, where answering Yes keeps
        // the entry.
        s["B2"].Validation.Delete();
        s["B2"].Validation.Add(ValidationType.WholeNumber, ValidationAlertStyle.Warning, ValidationOperator.Between, "1", "10");
        s["B2"].Validation.ShowError = true;
        s.Dialogs.Answers.Enqueue(MessageResult.Yes);
        Assert.True(await s.Run(new RangeCommand.CellEntryCommand(s["B2"], s["B2"], "99", EntryType.Normal)));
        Assert.Equal(99.0, s["B2"].Value);
        Assert.EndsWith("\r\n\r\nContinue?", s.Dialogs.Shown[^1]);

        s["C1"].Value = 1.0;
        s["D1"].Formula = "=C1*2";
        var target = new SeekTarget();
        var seek = new RangeCommand.GoalSeek(target, s["D1"], s["C1"]);
        Assert.True(await s.Run(seek));
        s["C1"].Value = 5.0;
        // The changing cell is changed by hand after the seek, and SetChangingRange takes its
        // current value, 5, as what redo will put back.
        seek.SetChangingRange();
        await s.Commands.UndoAsync(s.Job);
        // Undo calls the target's BeforeUndo once and puts back C1's value from before the seek.
        Assert.Equal((1, 1.0), (target.Undos, s["C1"].Value));
        await s.Commands.RedoAsync(s.Job);
        // Redo puts 5 back in C1, and D1 works out 5 * 2 = 10.
        Assert.Equal((5.0, 10.0), (s["C1"].Value, s["D1"].Value));
    }

    [Fact]
    public async Task BrokenRuleWhileEditingRollsBackSilentlyAndNoAlertAccepts()
    {
        var s = new TestSession();
        s["A1:A2"].Validation.Add(ValidationType.WholeNumber, ValidationAlertStyle.Stop, ValidationOperator.Between, "1", "10");
        s["A1"].Validation.ShowError = true;
        // With ExitCellEdit false the entry is still being edited, so a broken Stop rule undoes
        // the entry with no alert and leaves no validation result.
        var editing = new RangeCommand.CellEntryCommand(s["A1"], s["A1"], "99", EntryType.Normal) { ExitCellEdit = false };
        Assert.False(await s.Run(editing));
        Assert.Null(s["A1"].Value);
        Assert.False(editing.HasValidationResult);

        // With ShowError off, the same broken rule raises no alert and the entry is kept.
        s["A2"].Validation.ShowError = false;
        Assert.True(await s.Run(new RangeCommand.CellEntryCommand(s["A2"], s["A2"], "99", EntryType.Normal)));
        Assert.Equal(99.0, s["A2"].Value);
        Assert.Empty(s.Dialogs.Shown);
    }
}
