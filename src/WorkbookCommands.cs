using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Commands;

/// <summary>
/// Commands that close and open workbooks in the controller's workbook set.
/// </summary>
internal static class WorkbookCommands
{
    /// <summary>
    /// Closes the workbook and its window. Nothing recorded before it can be undone afterwards.
    /// </summary>
    internal sealed class CloseWorkbook : Command
    {
        internal CloseWorkbook(IWorkbook workbook) : base(workbook)
        {
        }

        public override string DisplayText { get { return "Close"; } }

        public override CommandUndoSupport UndoSupport { get { return CommandUndoSupport.None; } }

        internal override async Task<bool> DoWorkAsync(UiJob uiJob, bool redo)
        {
            WorkbookCloser controller = UIManager;
            WorkbookWindow window = await controller.GetWindowAsync(uiJob, Workbook, false);
            if (window != null)
                await controller.ClearCommandsAsync(uiJob, window);
            return Execute();
        }

        protected override bool Execute()
        {
            Workbook.Close();
            return true;
        }
    }

    /// <summary>
    /// Opens a file, asking for its password when it has one and none is given, and shows it in a
    /// new window. The stand-in engine reads every format as xlsx and opens files read-write.
    /// </summary>
    internal sealed class OpenWorkbook : Command
    {
        private readonly string path;
        private readonly string password;

        internal OpenWorkbook(string path, FileFormat format, string password, bool readOnly)
        {
            this.path = path;
            this.password = password;
        }

        public override string DisplayText { get { return "Open"; } }

        public override CommandUndoSupport UndoSupport { get { return CommandUndoSupport.Ignore; } }

        internal override async Task<bool> DoWorkAsync(UiJob uiJob, bool redo)
        {
            WorkbookCloser controller = uiJob.Manager();
            IWorkbook workbook = password != null ? controller.GetWorkbooks().Open(path, password) : await controller.OpenWithPasswordAsync(uiJob, path);
            if (workbook == null)
                return false;
            Init(workbook);
            await controller.ApplyResultAsync(uiJob, workbook, true);
            return true;
        }
    }
}
