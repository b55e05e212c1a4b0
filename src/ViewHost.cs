using SpreadsheetGear;
using System.Threading.Tasks;

/// <summary>
/// Connects a window's view to the controller that drives it.
/// </summary>
internal sealed class ViewHost
{
    private WorkbookCloser controller;

    /// <summary>
    /// Attaches to the controller, or detaches with null.
    /// </summary>
    internal Task AttachAsync(UiJob job, WorkbookCloser controller, bool activate, bool focus)
    {
        this.controller = controller;
        return Task.CompletedTask;
    }

    // ---- The sheet the window shows, as its views see it.

    private readonly CellFormat window;

    internal ViewHost(CellFormat window)
    {
        this.window = window;
    }

    internal CellFormat Window() { return window; }

    internal ISheet GetSheet() { return window.ActiveSheet(); }

    internal IWorkbook GetWorkbook() { return window.Workbook(); }

    /// <summary>
    /// The window of the worksheet shown; null for other sheets.
    /// </summary>
    internal IWorksheetWindowInfo GetWindow() { return window.WindowInfo(); }
}
