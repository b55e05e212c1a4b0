using SpreadsheetGear;

/// <summary>
/// Where a view puts the resize bars of a touched region: beside the region's rectangle in the pane
/// that shows its last cell, the bottom bar (vertical, for the columns) at its right and along its
/// height, the right bar (horizontal, for the rows) below it and along its width; 45 twips thick,
/// 30 twips off the region.
/// </summary>
internal sealed class RegionLayout
{
    private readonly Document view;

    internal RegionLayout(Document view)
    {
        this.view = view;
    }

    /// <summary>
    /// Whether every row or every column of the region is hidden.
    /// </summary>
    internal bool IsHidden(CellRange region)
    {
        RangeAdapter sheet = view.GetWorksheet();
        int row = view.NextShownRow(region.GetRow1());
        int column = view.NextShownColumn(region.GetColumn1());
        return row < region.GetRow1() || row > region.GetRow2() || !sheet.IsRowShown(row)
            || column < region.GetColumn1() || column > region.GetColumn2() || !sheet.IsColumnShown(column);
    }

    internal PixelRect GetRightRect(CellRange region) { return Bar(region, false); }

    internal PixelRect GetBottomRect(CellRange region) { return Bar(region, true); }

    private PixelRect Bar(CellRange region, bool vertical)
    {
        PixelRect rect = PaneOf(region).GetLayout().GetCellRect(region);
        if (rect.IsEmpty())
            return PixelRect.Empty;
        DeviceContext device = view.AcquireDeviceContext();
        int thickness;
        int margin;
        try
        {
            thickness = device.TwipsToPixelsX(45);
            margin = device.TwipsToPixelsX(30);
        }
        finally
        {
            view.ReleaseDeviceContext();
        }
        if (vertical)
            return PixelRect.FromLTRB(rect.Right() + margin, rect.Top(), rect.Right() + margin + thickness, rect.Bottom());
        return PixelRect.FromLTRB(rect.Left(), rect.Bottom() + margin, rect.Right(), rect.Bottom() + margin + thickness);
    }

    private Pane PaneOf(CellRange region)
    {
        Pane.PaneList panes = view.GetPanes();
        foreach (Pane pane in panes)
        {
            Pane.Band rows = pane.GetBand(true);
            Pane.Band columns = pane.GetBand(false);
            if (region.GetRow2() >= rows.First() && region.GetRow2() <= rows.Last() && region.GetColumn2() >= columns.First() && region.GetColumn2() <= columns.Last())
                return pane;
        }
        return panes[panes.Count - 1];
    }
}
