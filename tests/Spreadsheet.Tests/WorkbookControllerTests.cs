/*
 * Tests the workbook controller's closing, saving, opening and name-box navigation through a
 * TestSession whose dialogs replay queued answers and texts and record each message shown. It also
 * round-trips a workbook set through WorkbookSetSerializer. Files are written to a temporary
 * folder created for each test class instance and deleted with its contents on Dispose. Tests that
 * need a dialog answer enqueue it before the call that asks.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using SpreadsheetGear;
using Xunit;

public class WorkbookControllerTests : IDisposable
{
    private readonly string folder = Directory.CreateTempSubdirectory("spreadsheet-tests").FullName;

    public void Dispose() => Directory.Delete(folder, true);

    /// <summary>
    /// Adds a workbook to the session's workbook set, puts value in A1 of its first sheet and saves
    /// it as .xlsx in the temporary folder. The workbook stays open, so callers close it when a
    /// test needs the file opened fresh.
    /// </summary>
    private IWorkbook Saved(TestSession s, string name, double value)
    {
        IWorkbook workbook = s.Workbook.WorkbookSet.Workbooks.Add();
        workbook.Worksheets[0].Cells["A1"].Value = value;
        workbook.SaveAs(Path.Combine(folder, name), FileFormat.OpenXMLWorkbook);
        return workbook;
    }

    [Fact]
    public async Task CloseAsksToSaveOnlyAModifiedWorkbook()
    {
        var s = new TestSession();
        // A workbook that was just saved and not changed closes with no dialog.
        IWorkbook clean = Saved(s, "clean.xlsx", 1);
        Assert.True(await s.Closer.CloseWorkbookAsync(s.Job, clean));
        Assert.Empty(s.Dialogs.Shown);

        IWorkbook book = Saved(s, "book.xlsx", 1);
        book.Worksheets[0].Cells["A1"].Value = 2.0;
        // Cancel at the save prompt keeps the workbook open, leaving it and the session's own
        // workbook, two in all.
        s.Dialogs.Answers.Enqueue(MessageResult.Cancel);
        Assert.False(await s.Closer.CloseWorkbookAsync(s.Job, book));
        Assert.Equal("Do you want to save the changes to " + book.FullName + "?", Assert.Single(s.Dialogs.Shown));
        Assert.Equal(2, s.Closer.GetWorkbooks().Count);

        // Yes saves before closing, as reopening shows with the value 2. Later, No closes without
        // saving, so the file still holds 2 and not 3.
        s.Dialogs.Answers.Enqueue(MessageResult.Yes);
        Assert.True(await s.Closer.CloseWorkbookAsync(s.Job, book));
        IWorkbook reopened = s.Closer.GetWorkbooks().Open(Path.Combine(folder, "book.xlsx"));
        Assert.Equal(2.0, reopened.Worksheets[0].Cells["A1"].Value);

        reopened.Worksheets[0].Cells["A1"].Value = 3.0;
        s.Dialogs.Answers.Enqueue(MessageResult.No);
        Assert.True(await s.Closer.CloseWorkbookAsync(s.Job, reopened));
        Assert.Equal(2.0, s.Closer.GetWorkbooks().Open(Path.Combine(folder, "book.xlsx")).Worksheets[0].Cells["A1"].Value);
    }

    [Fact]
    public async Task AnOpenedWorkbookSavesAgain()
    {
        var s = new TestSession();
        Saved(s, "opened.xlsx", 1).Close();
        IWorkbook opened = s.Closer.GetWorkbooks().Open(Path.Combine(folder, "opened.xlsx"));
        opened.Worksheets[0].Cells["A1"].Value = 2.0;
        s.Dialogs.Answers.Enqueue(MessageResult.Yes);
        Assert.True(await s.Closer.CloseWorkbookAsync(s.Job, opened));
        Assert.Equal(2.0, s.Closer.GetWorkbooks().Open(Path.Combine(folder, "opened.xlsx")).Worksheets[0].Cells["A1"].Value);
    }

    [Fact]
    public async Task ClosingFromASharedSetWarnsEvenWhenUnmodified()
    {
        var s = new TestSession();
        // When the controller does not own the workbook set, closing warns of removal even for an
        // unmodified workbook. Once the workbook is modified, the save question follows the
        // warning after a CRLF.
        s.Closer.SetOwnsWorkbookSet(false);
        s.Dialogs.Answers.Enqueue(MessageResult.Cancel);
        Assert.False(await s.Closer.CloseWorkbookAsync(s.Job, s.Workbook));
        Assert.Equal("This workbook will be permanently removed from the workbook set.", s.Dialogs.Shown[0]);

        s.Sheet.Cells["A1"].Value = 1.0;
        s.Dialogs.Answers.Enqueue(MessageResult.No);
        Assert.True(await s.Closer.CloseWorkbookAsync(s.Job, s.Workbook));
        Assert.StartsWith("This workbook will be permanently removed from the workbook set.\r\nDo you want", s.Dialogs.Shown[1]);
    }

    [Fact]
    public async Task CloseSafelyClosesEveryWorkbook()
    {
        var s = new TestSession();
        Saved(s, "a.xlsx", 1);
        // Only one answer is queued, No for the modified session workbook; a.xlsx was saved and
        // not changed afterwards.
        s.Sheet.Cells["A1"].Value = 1.0;
        s.Dialogs.Answers.Enqueue(MessageResult.No);
        await s.Closer.CloseSafelyAsync(s.Job);
        Assert.Equal(0, s.Closer.GetWorkbooks().Count);
    }

    [Fact]
    public async Task OpenAttachesAWindowAndAsksForAPassword()
    {
        var s = new TestSession();
        IWorkbook plain = Saved(s, "plain.xlsx", 5);
        plain.Close();
        Assert.True(await s.Closer.TryOpenFileAsync(s.Job, Path.Combine(folder, "plain.xlsx"), false, null));
        IWorkbook opened = s.Closer.GetWorkbooks()[s.Closer.GetWorkbooks().Count - 1];
        Assert.Equal(5.0, opened.Worksheets[0].Cells["A1"].Value);
        Assert.Same(opened, s.Closer.ActiveWindow.Workbook());

        IWorkbook secret = Saved(s, "secret.xlsx", 7);
        secret.Protect("pw");
        secret.Save();
        secret.Close();
        // The dialog replays queued texts in order. The wrong password is rejected and the prompt
        // is shown again, hence two messages, and the second text opens the file.
        s.Dialogs.Texts.Enqueue("wrong");
        s.Dialogs.Texts.Enqueue("pw");
        Assert.True(await s.Closer.TryOpenFileAsync(s.Job, Path.Combine(folder, "secret.xlsx"), false, null));
        Assert.Equal("&Password to open 'secret.xlsx':", s.Dialogs.Shown[0]);
        Assert.Equal(2, s.Dialogs.Shown.Count);
        Assert.Equal(7.0, s.Closer.ActiveWindow.Workbook().Worksheets[0].Cells["A1"].Value);

        // Cancelling the prompt opens nothing; a missing file goes through the Open dialog.
        Assert.False(await s.Closer.TryOpenFileAsync(s.Job, Path.Combine(folder, "secret.xlsx"), false, null));
        s.Dialogs.PickedFile = Path.Combine(folder, "plain.xlsx");
        int count = s.Closer.GetWorkbooks().Count;
        // With no file at that path, the controller goes through the Open dialog, which returns
        // PickedFile, so one more workbook is open.
        Assert.True(await s.Closer.TryOpenFileAsync(s.Job, "missing.xlsx", false, null));
        Assert.Equal(count + 1, s.Closer.GetWorkbooks().Count);
    }

    [Fact]
    public async Task NameBoxListsTrackedRangesAndNamesAndGoToSelects()
    {
        var s = new TestSession();
        WorkbookWindow window = await s.Closer.GetWindowAsync(s.Job, s.Workbook, true);
        s.Sheet.Cells["A1:B2"].Select();
        // After the refresh, the name list holds the window's selected range address first, then
        // the defined names.
        await s.Closer.RefreshAsync(s.Job, window, true);
        s.Workbook.Names.Add("Total", "=Sheet1!$C$3");

        var names = await s.Closer.CollectNameListAsync(s.Job, true);
        Assert.Equal(new[] { "$A$1:$B$2", "Total" }, names);

        // Going to a defined name selects its target, and a plain address is accepted and selected
        // as well.
        await s.Closer.ValidateRangeAsync(s.Job, s.Sheet, "Total", true);
        Assert.Equal("$C$3", s.Sheet.WindowInfo.RangeSelection.Address);
        await s.Closer.ValidateRangeAsync(s.Job, s.Sheet, "D4:E5", false);
        Assert.Equal("$D$4:$E$5", s.Sheet.WindowInfo.RangeSelection.Address);

        // A name that reads like a column ("Tax") or a row ("7") is the name; only "A:A" / "7:7" are whole columns / rows.
        s.Workbook.Worksheets.Add();
        s.Workbook.Names.Add("Tax", "=Sheet2!$D$7");
        await s.Closer.ValidateRangeAsync(s.Job, s.Sheet, "Tax", true);
        Assert.Equal("Sheet2", s.Closer.ActiveWindow.Workbook().ActiveWorksheet.Name);
        Assert.Equal("$D$7", s.Workbook.Worksheets["Sheet2"].WindowInfo.RangeSelection.Address);
        await s.Closer.ValidateRangeAsync(s.Job, s.Sheet, "7:7", true);
        Assert.Equal("$7:$7", s.Sheet.WindowInfo.RangeSelection.Address);
        // A bare "7" is neither a row reference nor a defined name here, so it throws.
        await Assert.ThrowsAsync<ArgumentException>(() => s.Closer.ValidateRangeAsync(s.Job, s.Sheet, "7", true));

        // Text that is neither a reference nor a defined name fails with this message.
        var bad = await Assert.ThrowsAsync<ArgumentException>(() => s.Closer.ValidateRangeAsync(s.Job, s.Sheet, "no such name", true));
        Assert.Equal("Invalid range reference or defined name.", bad.Message);
    }

    [Fact]
    public void WorkbookSetSerializesAndComesBack()
    {
        var s = new TestSession();
        s.Sheet.Cells["A1"].Value = "first";
        IWorkbook second = s.Workbook.WorkbookSet.Workbooks.Add();
        second.Worksheets[0].Cells["B2"].Formula = "=1+2";
        second.FullName = "Second.xlsx";

        // Two routes are checked: the serialized result passed to a new serializer, and the string
        // form read back by Deserialize into a fresh set from Factory.GetWorkbookSet.
        var serializer = new WorkbookSetSerializer(s.Workbook.WorkbookSet);
        IWorkbookSet restored = new WorkbookSetSerializer(serializer.Serialize()).WorkbookSet;
        var fromText = new WorkbookSetSerializer(Factory.GetWorkbookSet());
        fromText.Deserialize(serializer.SerializeToString());
        Assert.Equal("Second.xlsx", fromText.WorkbookSet.Workbooks[1].FullName);

        Assert.Equal(2, restored.Workbooks.Count);
        Assert.Equal(s.Workbook.FullName, restored.Workbooks[0].FullName);
        Assert.Equal("first", restored.Workbooks[0].Worksheets[0].Cells["A1"].Value);
        Assert.Equal("Second.xlsx", restored.Workbooks[1].FullName);
        // B2 comes back as 3.0, the result of its formula =1+2, and the second workbook keeps its
        // FullName.
        Assert.Equal(3.0, restored.Workbooks[1].Worksheets[0].Cells["B2"].Value);

        // A restored set serializes again.
        IWorkbookSet again = new WorkbookSetSerializer(new WorkbookSetSerializer(restored).Serialize()).WorkbookSet;
        Assert.Equal("first", again.Workbooks[0].Worksheets[0].Cells["A1"].Value);
    }
}
