using System.Threading.Tasks;
using SpreadsheetGear;

internal sealed partial class WorkbookCloser : WorkbookControllerBase
{
    /// <summary>
    /// Created by the host for its workbook set, with its platform services and dialogs.
    /// </summary>
    internal WorkbookCloser(IWorkbookSet workbookSet, IPlatformServices platform, IDialogService dialogs)
        : base(workbookSet, platform, dialogs)
    {
    }

    /// <summary>
    /// Closes the workbook, asking first as the settings say; false when it stays open.
    /// </summary>
    internal Task<bool> CloseWorkbookAsync(UiJob job, IWorkbook workbook)
    {
        return new CloseConfirmationFlow { Owner = this, Workbook = workbook }.RunAsync(job);
    }

    /// <summary>
    /// Closes every workbook, newest first; with stopOnCancel the first workbook kept open ends it.
    /// </summary>
    internal async Task<bool> CloseAllAsync(UiJob job, bool prompt, bool stopOnCancel)
    {
        bool closedAll = true;
        IWorkbooks workbooks = GetWorkbooks();
        for (int index = workbooks.Count - 1; index >= 0; index--)
        {
            IWorkbook workbook = workbooks[index];
            bool closed = prompt ? await CloseWorkbookAsync(job, workbook) : await GetCommandManager().ExecuteAsync(job, new WorkbookCommands.CloseWorkbook(workbook));
            closedAll &= closed;
            if (!closed && stopOnCancel)
                break;
        }
        return closedAll;
    }
}
