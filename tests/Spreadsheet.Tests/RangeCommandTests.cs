/*
 * Runs CommandRange, workbook and print commands through a TestSession's command manager, then
 * checks cell values, formats, formulas and the undo and redo state. s.Run executes one command,
 * and UndoAsync and RedoAsync walk the history it builds. A command without undo, such as closing
 * a workbook, empties that history; copying only fills the session's clipboard and leaves the
 * history as it is. The clipboard and print tests read the session's Platform, which records the
 * clipboard's contents and each print job.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Commands;
using SpreadsheetGear.Printing;
using Xunit;

public class RangeCommandTests
{
    [Fact]
    public async Task ClearCommandsUndoAndRedo()
    {
        var s = new TestSession();
        s["A1"].Value = 5.0;
        s["A1"].Font.Bold = true;
        s["A1"].NumberFormat = "0.00";
        s["B1"].Value = "x";

        // Clear removes both the values and the formats of A1 and B1, and leaves an undo entry.
        Assert.True(await s.Run(new CommandRange.Clear(s["A1:B1"])));
        Assert.Null(s["A1"].Value);
        Assert.False(s["A1"].Font.Bold);
        Assert.True(s.Commands.UndoEnabled);

        // Undo restores A1's value, bold font and number format together with B1's text.
        await s.Commands.UndoAsync(s.Job);
        Assert.Equal(5.0, s["A1"].Value);
        Assert.True(s["A1"].Font.Bold);
        Assert.Equal("0.00", s["A1"].NumberFormat);
        Assert.Equal("x", s["B1"].Value);

        await s.Commands.RedoAsync(s.Job);
        Assert.Null(s["B1"].Value);

        // Running a new command after an undo drops the redo entry. ClearContents keeps A1's bold
        // font.
        await s.Commands.UndoAsync(s.Job);
        await s.Run(new CommandRange.ClearContents(s["A1"]));
        Assert.Null(s["A1"].Value);
        Assert.True(s["A1"].Font.Bold);
        Assert.False(s.Commands.RedoEnabled);

        await s.Commands.UndoAsync(s.Job);
        // ClearFormats keeps the value 5 and removes the bold font; undo puts the bold back.
        await s.Run(new CommandRange.ClearFormats(s["A1"]));
        Assert.Equal(5.0, s["A1"].Value);
        Assert.False(s["A1"].Font.Bold);
        await s.Commands.UndoAsync(s.Job);
        Assert.True(s["A1"].Font.Bold);
    }

    [Fact]
    public async Task ACommandWithoutUndoEndsTheHistory()
    {
        var s = new TestSession();
        // The second workbook is in the same workbook set, so it can be closed by command.
        IWorkbook other = s.Workbook.WorkbookSet.Workbooks.Add();
        await s.Run(new CommandRange.ClearContents(s["A1"]));
        // A copy leaves the clear's undo entry in place.
        await s.Run(new CommandRange.Copy(s["A1"]));
        Assert.True(s.Commands.UndoEnabled);
        // Closing a workbook has no undo, so the manager empties the history and UndoAsync answers
        // false.
        await s.Run(new WorkbookCommands.CloseWorkbook(other));
        Assert.False(s.Commands.UndoEnabled);
        Assert.False(await s.Commands.UndoAsync(s.Job));
    }

    [Fact]
    public async Task InsertAndDeleteShiftCellsAndUndoRestoresThem()
    {
        var s = new TestSession();
        s["A1"].Value = 1.0;
        s["A2"].Value = 2.0;
        s["B1"].Value = 3.0;

        // Inserting at A1 with a downward shift moves column A down by one; B1 does not move.
        await s.Run(new CommandRange.Insert(s["A1"], InsertShiftDirection.Down));
        Assert.Null(s["A1"].Value);
        Assert.Equal(1.0, s["A2"].Value);
        Assert.Equal(3.0, s["B1"].Value);
        await s.Commands.UndoAsync(s.Job);
        Assert.Equal(1.0, s["A1"].Value);
        Assert.Equal(2.0, s["A2"].Value);

        // Deleting A1 with a leftward shift pulls B1's 3 into A1.
        await s.Run(new CommandRange.Delete(s["A1"], DeleteShiftDirection.Left));
        Assert.Equal(3.0, s["A1"].Value);
        await s.Commands.UndoAsync(s.Job);
        Assert.Equal(1.0, s["A1"].Value);
        Assert.Equal(3.0, s["B1"].Value);

        // Whole rows and columns, without a direction.
        await s.Run(new CommandRange.Delete(s["1:1"]));
        // Deleting row 1 lifts A2's 2 into A1.
        Assert.Equal(2.0, s["A1"].Value);
        await s.Commands.UndoAsync(s.Job);
        Assert.Equal(1.0, s["A1"].Value);
        Assert.Equal(2.0, s["A2"].Value);

        // Inserting column A shifts every column right: A1's 1 goes to B1 and B1's 3 goes to C1.
        await s.Run(new CommandRange.Insert(s["A:A"]));
        Assert.Equal(1.0, s["B1"].Value);
        Assert.Equal(3.0, s["C1"].Value);
        await s.Commands.UndoAsync(s.Job);
        Assert.Equal(3.0, s["B1"].Value);
    }

    [Fact]
    public async Task DeleteShrinksTheReferencesItCutsInto()
    {
        var s = new TestSession();
        // B1 lies outside the SUM's range, so its 1000 must not appear in any of the results
        // below.
        s["B1"].Value = 1000.0;
        s["B2"].Value = 21.0;
        s["B3"].Value = 22.0;
        s["B4"].Value = 23.0;
        s["A6"].Formula = "=SUM(B2:B4)";
        s["C6"].Formula = "=B3";

        // Deleting B2:B3 upward moves B4's 23 into B2, and the SUM shrinks to that one cell,
        // giving 23.
        await s.Run(new CommandRange.Delete(s["B2:B3"], DeleteShiftDirection.Up));
        Assert.Contains(s["A6"].Formula, new[] { "=SUM(B2)", "=SUM(B2:B2)" });
        Assert.Equal(23.0, s["A6"].Value);
        // C6 pointed only at deleted cells, so its reference becomes #REF!.
        Assert.Equal("=#REF!", s["C6"].Formula);
        await s.Commands.UndoAsync(s.Job);
        Assert.Equal("=SUM(B2:B4)", s["A6"].Formula);
        // Undo restores the full range, and the sum is 21 + 22 + 23 = 66.
        Assert.Equal(66.0, s["A6"].Value);
    }

    [Fact]
    public async Task CopyCutPasteThroughTheHostClipboard()
    {
        var s = new TestSession();
        s["A1"].Value = 1.0;
        s["A2"].Value = 2.0;
        s["B1"].Formula = "=A1*10";
        s["A1"].Font.Bold = true;

        // Pasting before anything has been copied throws.
        await Assert.ThrowsAsync<InvalidOperationException>(() => s.Run(new CommandRange.Paste(s["D1"])));

        await s.Run(new CommandRange.Copy(s["A1:B2"]));
        // A fresh session has no history, and the copy adds none.
        Assert.False(s.Commands.UndoEnabled);
        await s.Run(new CommandRange.Paste(s["D1"]));
        Assert.Equal(1.0, s["D1"].Value);
        Assert.True(s["D1"].Font.Bold);
        // The paste carries the bold font, and the relative =A1*10 becomes =D1*10 in E1.
        Assert.Equal("=D1*10", s["E1"].Formula);

        // The results show the values pasted transposed: A2's 2 lands in H1, B1's computed 10
        // lands in G2, and no formats are carried.
        await s.Run(new CommandRange.PasteSpecial(s["G1"], PasteType.Values, PasteOperation.None, false, true));
        Assert.Equal(1.0, s["G1"].Value);
        Assert.Equal(2.0, s["H1"].Value);
        Assert.Equal(10.0, s["G2"].Value);
        Assert.False(s["G1"].Font.Bold);
        // Undo removes only the special paste; the earlier paste at D1 stays.
        await s.Commands.UndoAsync(s.Job);
        Assert.Null(s["G1"].Value);
        Assert.Equal(1.0, s["D1"].Value);

        await s.Run(new CommandRange.Cut(s["A2"]));
        await s.Run(new CommandRange.Paste(s["C5"]));
        // Cut and paste moves the 2; undo takes it out of C5 and returns it to A2.
        Assert.Equal(2.0, s["C5"].Value);
        Assert.Null(s["A2"].Value);
        await s.Commands.UndoAsync(s.Job);
        Assert.Null(s["C5"].Value);
        Assert.Equal(2.0, s["A2"].Value);
    }

    [Fact]
    public async Task CutAndPasteTakesTheReferencesAlong()
    {
        var s = new TestSession();
        s["B2"].Value = 7.5;
        s["C2"].Formula = "=B2*2";
        await s.Run(new CommandRange.Cut(s["B2"]));
        await s.Run(new CommandRange.Paste(s["D8"]));
        // Moving B2 to D8 re-points C2's formula at D8, so it still reads 7.5 × 2 = 15.
        Assert.Equal(("=D8*2", 15.0), (s["C2"].Formula, s["C2"].Value));
        await s.Commands.UndoAsync(s.Job);
        Assert.Equal("=B2*2", s["C2"].Formula);
    }

    [Fact]
    public async Task ACutFormulaKeepsWhatItPointsAt()
    {
        var s = new TestSession();
        s["A1"].Value = 3.0;
        s["B1"].Value = 4.0;
        s["H1"].Value = 3.0;
        s["A2"].Formula = "=H1*B1";
        await s.Run(new CommandRange.Cut(s["A2"]));
        await s.Run(new CommandRange.Paste(s["C7"]));
        // The moved formula keeps its references, so C7 still computes 3 × 4 = 12; a copy would
        // have shifted them. The cut source A2 is emptied.
        Assert.Equal(("=H1*B1", 12.0, null), (s["C7"].Formula, s["C7"].Value, s["A2"].Value));
        await s.Commands.UndoAsync(s.Job);
        Assert.Equal("=H1*B1", s["A2"].Formula);
    }

    [Fact]
    public async Task ClipboardRefusesWhatIsNotOurs()
    {
        var s = new TestSession();
        s["A1"].Value = 1.0;
        await s.Run(new CommandRange.Copy(s["A1"]));
        // Right after our own copy, pasting is allowed.
        Assert.True(await CommandClipboard.CanPasteAsync(s.Platform, s["B1"]));
        // Another program replaced the clipboard.
        s.Platform.Clipboard.Clear();
        Assert.False(await CommandClipboard.CanPasteAsync(s.Platform, s["B1"]));

        // With App false the copy still counts as ours, until new clipboard text replaces it.
        s.Platform.App = false;
        await s.Run(new CommandRange.Copy(s["A1"]));
        Assert.True(await CommandClipboard.CanPasteAsync(s.Platform, s["B1"]));
        s.Platform.ClipboardText = "other text";
        Assert.False(await CommandClipboard.CanPasteAsync(s.Platform, s["B1"]));

        // A selection of two areas cannot be copied, and the command throws with this message.
        var multi = await Assert.ThrowsAsync<InvalidOperationException>(() => s.Run(new CommandRange.Copy(s["A1,C3"])));
        Assert.Equal("That command cannot be used on multiple selections.", multi.Message);
    }

    [Fact]
    public async Task PrintRunsTheHostsPrintCommand()
    {
        var s = new TestSession();
        var print = (CommandPrint)s.Platform.CreatePrintCommand(s.Sheet, PrintWhat.Sheet, false, false);
        Assert.True(await s.Run(print));
        // The print job records the sheet, and printing adds no undo entry.
        Assert.Same(s.Sheet, Assert.Single(s.Platform.Printed).Sheet);
        Assert.False(s.Commands.UndoEnabled);

        var range = (CommandPrint)s.Platform.CreatePrintCommand(new List<IPrintable> { s["A1:B2"] }, true, false);
        // A print of a range list reports the sheet those ranges are on.
        Assert.Same(s.Sheet, range.Sheet);
        var bad = Assert.Throws<InvalidOperationException>(() => s.Platform.CreatePrintCommand(new List<IPrintable> { new NotPrintable() }, false, false));
        Assert.Equal("Invalid printable object.", bad.Message);
    }

    /// <summary>
    /// An IPrintable that is neither a sheet nor a range, used to reach the invalid-object error.
    /// </summary>
    private sealed class NotPrintable : IPrintable
    {
    }
}
