using System.Collections.Generic;
using System.Threading.Tasks;
using SpreadsheetGear;

/// <summary>
/// The base of the views that show a worksheet's cells: the ranges it holds are the areas of its
/// window's selection.
/// </summary>
internal abstract partial class WorksheetTarget : Document
{
    protected WorksheetTarget(SheetCommandBase host) : base(host)
    {
    }

    internal override bool HasRanges() { return Ranges().Count > 0; }

    internal override IList<IRange> Ranges()
    {
        List<IRange> ranges = new List<IRange>();
        IRange selection = HasSource() ? GetWorksheetWindowInfo().RangeSelection : null;
        for (int i = 0; selection != null && i < selection.Areas.Count; i++)
            ranges.Add(selection.Areas[i]);
        return ranges;
    }

    internal override Task SelectAsync(UiJob job, IRange range, SelectionChange change)
    {
        range.Select();
        Host().RaiseChanged(change);
        return Task.CompletedTask;
    }

    /// <summary>
    /// The selection shrinks to the active cell.
    /// </summary>
    internal override Task ClearAsync(UiJob job, SelectionChange change)
    {
        return SelectAsync(job, GetWorksheetWindowInfo().ActiveCell, change);
    }

    /// <summary>
    /// The window the view shows, and its job runner.
    /// </summary>
    internal WorkbookWindow GetWindow() { return (WorkbookWindow)AppContext(); }

    internal SheetJobRunner GetRunner() { return AppContext().GetRunner(); }
}
