/*
 * Runs the sheet commands for copy, move, rename, delete, tab color, visibility and protection
 * through TestSession, and checks the workbook afterwards. Commands that warn or prompt go through
 * TestDialogs: the answers or typed texts are queued before each run. The recorded Shown list then
 * tells which messages and prompts appeared, and in what order. A Run returning false means the
 * command stopped at a Cancel or an unanswered prompt, and the asserts show the workbook
 * unchanged.
 */
using System.Threading.Tasks;
using SpreadsheetGear;
using Xunit;

public class SheetCommandTests
{
    [Fact]
    public async Task CopyMoveAndRenameASheet()
    {
        var s = new TestSession();
        s["A1"].Value = 5.0;
        // The last argument false puts the copy after the source, at index 1. It is named from the
        // source with a " (2)" suffix and carries A1's value.
        Assert.True(await s.Run(new SheetCommand.CopySheet(s.Sheet, s.Sheet, false)));
        var copy = (IWorksheet)s.Workbook.Sheets[1];
        Assert.Equal("Sheet1 (2)", copy.Name);
        Assert.Equal(5.0, copy.Cells["A1"].Value);

        // true moves the copy before Sheet1, to index 0, so the rename is checked through
        // Sheets[0].
        Assert.True(await s.Run(new SheetCommand.CommandMoveSheet(copy, s.Sheet, true)));
        Assert.Equal(0, copy.Index);
        Assert.True(await s.Run(new SheetCommand.CommandRenameSheet(copy, "Data")));
        Assert.Equal("Data", s.Workbook.Sheets[0].Name);
    }

    [Fact]
    public async Task MoveAChartSheetBeforeTheFirstWorksheet()
    {
        var s = new TestSession();
        IChartSheet revenue = ((StreamingWorkbook)s.Workbook).AddChartSheet("Revenue");
        // Moving the chart sheet before Sheet1 puts it at index 0 and shifts Sheet1 to index 1.
        Assert.True(await s.Run(new SheetCommand.CommandMoveSheet(revenue, s.Sheet, true)));
        Assert.Equal(("Revenue", "Sheet1"), (s.Workbook.Sheets[0].Name, s.Workbook.Sheets[1].Name));
        Assert.Equal((0, 1), (revenue.Index, s.Sheet.Index));
    }

    [Fact]
    public async Task DeleteASheetOnlyAfterTheWarning()
    {
        var s = new TestSession();
        IWorksheet second = s.Workbook.Worksheets.Add();
        // Each warning dequeues one answer, so one is queued for each run that warns.
        s.Dialogs.Answers.Enqueue(MessageResult.Cancel);
        // Cancel stops the delete: Run returns false, the message was shown once and both sheets
        // remain.
        Assert.False(await s.Run(new SheetCommand.DeleteSheet(second)));
        Assert.Equal("This sheet will be permanently deleted from the workbook.", Assert.Single(s.Dialogs.Shown));
        Assert.Equal(2, s.Workbook.Sheets.Count);

        s.Dialogs.Answers.Enqueue(MessageResult.Ok);
        Assert.True(await s.Run(new SheetCommand.DeleteSheet(second)));
        Assert.Equal(1, s.Workbook.Sheets.Count);
    }

    [Fact]
    public async Task SetTheTabColor()
    {
        var s = new TestSession();
        Assert.True(await s.Run(new SheetCommand.TabColorCommand(s.Sheet, new ColorValue(unchecked((int)0xFFFF0000)))));
        Assert.Equal(unchecked((int)0xFFFF0000), s.Sheet.Tab.Color);
    }

    [Fact]
    public async Task SetTheTabColorOfAChartSheet()
    {
        var s = new TestSession();
        IChartSheet revenue = ((StreamingWorkbook)s.Workbook).AddChartSheet("Revenue");
        Assert.True(await s.Run(new SheetCommand.TabColorCommand(revenue, new ColorValue(unchecked((int)0xFF00B050)))));
        Assert.Equal(unchecked((int)0xFF00B050), revenue.Tab.Color);
    }

    [Fact]
    public async Task HideUnhideAndVeryHideAfterTheWarning()
    {
        var s = new TestSession();
        IWorksheet second = s.Workbook.Worksheets.Add();
        // Hiding and showing again raise no dialog; only VeryHidden warns.
        Assert.True(await s.Run(new SheetCommand.SetSheetVisibility(second, SheetVisibility.Hidden)));
        Assert.Equal(SheetVisibility.Hidden, second.Visible);
        Assert.True(await s.Run(new SheetCommand.SetSheetVisibility(second, SheetVisibility.Visible)));
        Assert.Equal(SheetVisibility.Visible, second.Visible);
        Assert.Empty(s.Dialogs.Shown);

        s.Dialogs.Answers.Enqueue(MessageResult.Cancel);
        // Cancel at the warning leaves the sheet visible.
        Assert.False(await s.Run(new SheetCommand.SetSheetVisibility(second, SheetVisibility.VeryHidden)));
        Assert.Equal(SheetVisibility.Visible, second.Visible);
        s.Dialogs.Answers.Enqueue(MessageResult.Ok);
        Assert.True(await s.Run(new SheetCommand.SetSheetVisibility(second, SheetVisibility.VeryHidden)));
        Assert.Equal(SheetVisibility.VeryHidden, second.Visible);
        // Shown[0] is the warning from the cancelled run, and Shown[1] is the one that was
        // accepted.
        Assert.Equal("Making the sheet very hidden will make it inaccessible from the user interface.", s.Dialogs.Shown[1]);
    }

    [Fact]
    public async Task ProtectAndUnprotectAWorksheetWithAPassword()
    {
        var s = new TestSession();
        var protect = new ProtectionCommand.ProtectSheet(s.Sheet);
        // Only the options named in the flags are allowed: sorting is, formatting cells is not.
        protect.SetPasswordAndOptions("pw", ProtectionOptions.Contents | ProtectionOptions.AllowSorting, EnableSelection.UnlockedCells, null);
        Assert.True(await s.Run(protect));
        Assert.True(s.Sheet.ProtectContents);
        Assert.True(s.Sheet.Protection.AllowSorting);
        Assert.False(s.Sheet.Protection.AllowFormattingCells);
        Assert.Equal(EnableSelection.UnlockedCells, s.Sheet.EnableSelection);

        // A wrong stored password asks for one; a wrong typed one is asked for again, and Cancel keeps the protection.
        var unprotect = new ProtectionCommand.ProtectSheet(s.Sheet);
        // The stored password is wrong, so the command prompts. "bad" is rejected, and the second
        // prompt finds the Texts queue empty, gets null and gives up.
        unprotect.SetPasswordAndOptions("wrong", ProtectionOptions.None, EnableSelection.NoRestrictions, null);
        s.Dialogs.Texts.Enqueue("bad");
        Assert.False(await s.Run(unprotect));
        Assert.Equal(new[] { "&Password to unprotect sheet:", "&Password to unprotect sheet:" }, s.Dialogs.Shown);
        Assert.True(s.Sheet.ProtectContents);

        // The same command run again with "pw" queued succeeds at the first prompt.
        s.Dialogs.Texts.Enqueue("pw");
        Assert.True(await s.Run(unprotect));
        Assert.False(s.Sheet.ProtectContents);
    }

    [Fact]
    public async Task ProtectAndUnprotectAChartSheetWithAPassword()
    {
        var s = new TestSession();
        IChartSheet chartSheet = ((StreamingWorkbook)s.Workbook).AddChartSheet("Chart1");
        var protect = new SheetCommand.ProtectChartSheet(chartSheet);
        // Protecting contents only leaves drawing objects unprotected.
        protect.SetPasswordAndOptions("pw", ProtectionOptions.Contents, null);
        Assert.True(await s.Run(protect));
        Assert.True(chartSheet.ProtectContents);
        Assert.False(chartSheet.ProtectDrawingObjects);

        var unprotect = new SheetCommand.ProtectChartSheet(chartSheet);
        // With no stored password, the command prompts at once, using the chart sheet's own
        // wording.
        unprotect.SetPasswordAndOptions(null, ProtectionOptions.None, null);
        s.Dialogs.Texts.Enqueue("bad");
        Assert.False(await s.Run(unprotect));
        Assert.Equal("&Password to unprotect chart sheet:", s.Dialogs.Shown[0]);
        Assert.True(chartSheet.ProtectContents);

        s.Dialogs.Texts.Enqueue("pw");
        Assert.True(await s.Run(unprotect));
        Assert.False(chartSheet.ProtectContents);
    }
}
