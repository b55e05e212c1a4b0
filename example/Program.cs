/*
 * Runs a small host for the workbook controller: it builds a workbook set, gives a WorkbookCloser
 * an in-memory clipboard and console dialogs, and sends range commands through the controller's
 * command manager under one UiJob. The sheet is printed before the commands, after them, and after
 * one undo. MemoryPlatform keeps whatever a copy writes so that the following paste can read it
 * back, and ConsoleDialogs answers any question the controller asks with a line typed on the
 * console.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Commands;
using SpreadsheetGear.Printing;

/// <summary>
/// Plays the host UI: makes a workbook set, hands it to the controller with an in-memory clipboard,
/// runs range commands through the command manager and prints the cells before and after.
/// </summary>
internal static class Program
{
    private static async Task Main()
    {
        IWorkbookSet set = Factory.GetWorkbookSet();
        IWorkbook workbook = set.Workbooks.Add();
        IWorksheet sheet = workbook.Worksheets[0];
        var controller = new WorkbookCloser(set, new MemoryPlatform(), new ConsoleDialogs());
        var job = new UiJob(true, null, controller);
        CommandManager commands = controller.GetCommandManager();

        sheet.Cells["A1"].Value = 10.0;
        sheet.Cells["A2"].Value = 20.0;
        sheet.Cells["A3"].Formula = "=SUM(A1:A2)";
        Print("before", sheet);

        // The insert shifts A1:A3 down one row, so the values sit in A2:A4 when the copy is taken.
        await commands.ExecuteAsync(job, new CommandRange.Insert(sheet.Cells["A1"], InsertShiftDirection.Down));
        await commands.ExecuteAsync(job, new CommandRange.Copy(sheet.Cells["A2:A4"]));
        await commands.ExecuteAsync(job, new CommandRange.Paste(sheet.Cells["B2"]));
        await commands.ExecuteAsync(job, new CommandRange.ClearContents(sheet.Cells["A2"]));
        Print("after insert, copy/paste and clear", sheet);

        // Only the last command, the clear of A2, is undone here; the insert and the paste stay.
        await commands.UndoAsync(job);
        Print("after undoing the clear", sheet);
    }

    private static void Print(string title, IWorksheet sheet)
    {
        Console.WriteLine(title + ":");
        // Prints rows 1 to 4 of columns A and B, which covers the shifted block and the pasted
        // one.
        for (int row = 0; row < 4; row++)
            Console.WriteLine("  " + (row + 1) + ": " + Cell(sheet, row, 0) + " | " + Cell(sheet, row, 1));
    }

    private static string Cell(IWorksheet sheet, int row, int column)
    {
        IRange cell = sheet.Cells[row, column];
        // Formula shows a formula's text and a constant as its text; null becomes "" so empty
        // cells still pad to the 14-wide column.
        return (cell.Formula ?? "").PadRight(14);
    }

    /// <summary>
    /// The host's dialogs on the console: a message is printed and answered with a line.
    /// </summary>
    private sealed class ConsoleDialogs : IDialogService
    {
        /// <summary>
        /// Every control type gets the same 72 by 24 size.
        /// </summary>
        public void GetDefaultSize(SpreadsheetGear.Shapes.FormControlType controlType, out double width, out double height) { width = 72; height = 24; }
        public void ShowHelp(object context) { }
        public Task<MessageResult> ShowDialogAsync(EntryFailure request) => Task.FromResult(ShowDialog(request));
        /// <summary>
        /// OkCancel means "y" gives Ok and any other answer gives Cancel.
        /// </summary>
        public MessageResult ShowDialog(EntryFailure request) => ShowMessage(request.Message, WorkbookControllerBase.MessageButtons.OkCancel);
        public void ShowError(string message) => Console.WriteLine(message);
        public void Beep() => Console.Write("\a");

        /// <summary>
        /// Matching is exact and case-sensitive; with OkCancel "n" gives Cancel, with YesNo "n"
        /// gives No, and a null line at the end of input gives Cancel.
        /// </summary>
        public MessageResult ShowMessage(string message, WorkbookControllerBase.MessageButtons kind)
        {
            Console.Write(message + " [y/n/cancel] ");
            string answer = Console.ReadLine();
            bool yesNo = kind == WorkbookControllerBase.MessageButtons.YesNo || kind == WorkbookControllerBase.MessageButtons.YesNoCancel;
            if (answer == "y")
                return yesNo ? MessageResult.Yes : MessageResult.Ok;
            return answer == "n" && yesNo ? MessageResult.No : MessageResult.Cancel;
        }

        public Task<string> PromptForTextAsync(string prompt, bool password)
        {
            // Every ampersand in the prompt is removed before it is shown.
            Console.Write(prompt.Replace("&", "") + " ");
            return Task.FromResult(Console.ReadLine());
        }

        public Task<MessageResult> ShowOpenDialogAsync(OpenFileRequest request)
        {
            Console.Write("File to open: ");
            request.SetFileName(Console.ReadLine());
            // A blank or missing name reports Cancel.
            return Task.FromResult(string.IsNullOrEmpty(request.GetFileName()) ? MessageResult.Cancel : MessageResult.Ok);
        }

        public void ShowDialog(string kind, object parent, object target, string page, bool modal, bool applyImmediately) => Console.WriteLine(kind + " dialog: " + target);
    }

    /// <summary>
    /// The host's clipboard kept in memory; printing is not offered.
    /// </summary>
    private sealed class MemoryPlatform : IPlatformServices
    {
        /// <summary>
        /// One value per format name; writing a format again replaces its value.
        /// </summary>
        private readonly Dictionary<string, object> data = new Dictionary<string, object>();
        /// <summary>
        /// Holds the text of the last write, whatever its format, and stays null until the first
        /// write.
        /// </summary>
        private string text;

        public bool IsPrintingSupported => false;
        public bool IsPrintPreviewSupported => false;
        public bool ShowsPrintDialog => false;
        public Command CreatePrintCommand(ISheet sheet, PrintWhat printWhat, bool printPreview, bool showPrintDialog) => throw new NotSupportedException("This host does not print.");
        public Command CreatePrintCommand(ICollection<IPrintable> printables, bool printPreview, bool showPrintDialog) => throw new NotSupportedException("This host does not print.");
        public bool IsApp() => true;
        public object GetDispatcher() => this;
        public void Reset() { }
        public void Flush() { }
        public Task<object> ReadDataAsync(string format) => Task.FromResult(ReadData(format));
        /// <summary>
        /// A format never written reads as null.
        /// </summary>
        public object ReadData(string format) => data.TryGetValue(format, out object value) ? value : null;
        public Task<string> ReadTextAsync() => Task.FromResult(text);
        public void WriteData(object value, string format, string text) { data[format] = value; this.text = text; }
    }
}
