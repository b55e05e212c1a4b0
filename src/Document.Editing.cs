using System.Threading.Tasks;
using SpreadsheetGear;

/// <summary>
/// The worksheet view as the cell editor starts in it: the selection and active cell it edits,
/// the window's events of the edit, and the pane that shows a cell.
/// </summary>
internal abstract partial class Document
{
    internal IRange GetSelectedRange() { return GetWorksheetWindowInfo().RangeSelection; }

    internal IRange GetActiveCell() { return GetWorksheetWindowInfo().ActiveCell; }

    internal Task NotifyAsync(UiJob job, EditNotification stage) { return Window().NotifyAsync(job, stage, GetActiveCell()); }

    /// <summary>
    /// The cell as the view shows it: the first pane whose rows and columns hold it (the first pane
    /// when none does), laid out anew when asked, and the cell's indent.
    /// </summary>
    internal CellData GetCell(int row, int column, CellDataKind kind, bool arrange)
    {
        Pane.PaneList list = arrange || panes == null ? GetPanes() : panes;
        Pane found = list[0];
        foreach (Pane pane in list)
        {
            if (row >= pane.GetBand(true).First() && row <= pane.GetBand(true).Last() && column >= pane.GetBand(false).First() && column <= pane.GetBand(false).Last())
            {
                found = pane;
                break;
            }
        }
        return new CellData(found.GetLayout(), GetWorksheet().Cells[row, column].IndentLevel);
    }
}
