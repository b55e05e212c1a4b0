using System.Threading.Tasks;
using SpreadsheetGear;

/// <summary>
/// The window of one workbook in the controller's window list.
/// </summary>
internal class WorkbookWindow : CellFormat
{
    internal WorkbookWindow(WorkbookCloser controller, IWorkbook workbook) : base(controller, workbook)
    {
    }

    /// <summary>
    /// Shows the range's sheet and selects the range in place of any shapes.
    /// </summary>
    internal Task SelectAsync(UiJob job, IRange range, bool scroll, bool activate, bool extend)
    {
        range.Worksheet.Select();
        range.Select();
        SelectShapes(null);
        return scroll ? ExecuteAsync(job, ViewAction.ScrollToSelection) : Task.CompletedTask;
    }

    internal Task ExecuteAsync(UiJob job, ViewAction action)
    {
        IWorksheetWindowInfo info = WindowInfo();
        if (action == ViewAction.ScrollToSelection && info != null)
        {
            info.ScrollRow = info.RangeSelection.Row;
            info.ScrollColumn = info.RangeSelection.Column;
        }
        return Task.CompletedTask;
    }
}

internal enum ViewAction
{
    ScrollToSelection,
}
