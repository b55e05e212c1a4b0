/*
 * Checks that the command state reports which editing commands suit the current selection, sheet
 * protection, autofilter and selected shapes. Each test first gets the session's window and then
 * the active validator. After changing the selection or the sheet, it calls MarkRefreshPending so
 * the state recomputes before its answers are read.
 */
using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Commands;
using SpreadsheetGear.Printing;
using Xunit;

public class ValidatorTests
{
    [Fact]
    public async Task ValidatorFollowsTheSelection()
    {
        var s = new TestSession();
        await s.Closer.GetWindowAsync(s.Job, s.Workbook, true);
        CommandState state = s.Commands.ActiveValidator;
        s["B2"].Select();
        state.MarkRefreshPending();

        Assert.True(state.CanCut());
        Assert.True(state.CanCopy());
        // Nothing has been copied yet, so paste is unavailable until the copy below puts B2 on the
        // clipboard.
        Assert.False(state.CanPaste());
        Assert.True(state.CanInsertCells());
        Assert.True(state.CanDeleteCells());
        Assert.True(state.CanInsertRows());
        Assert.True(state.CanInsertColumns());
        Assert.True(state.CanSort());
        Assert.True(state.CanAddAutoFilter());
        Assert.True(state.CanFormatCells());
        Assert.False(state.CanToggleFreeze());
        Assert.False(state.CanFilter());
        Assert.Equal("&Group...", state.GroupMenuText());
        Assert.True(state.CanPrint(PrintWhat.Selection));

        await s.Run(new CommandRange.Copy(s["B2"]));
        Assert.True(state.CanPaste());
        // Setting FreezePanes directly does not change the answer on its own; CanToggleFreeze
        // reports true only after the MarkRefreshPending below, so answers hold until marked
        // stale.
        s.Sheet.WindowInfo.FreezePanes = true;
        Assert.False(state.CanToggleFreeze());
        state.MarkRefreshPending();
        Assert.True(state.CanToggleFreeze());

        // Two separate cells make a multi-area selection, and sorting is refused on it.
        s["A1,C3"].Select();
        state.MarkRefreshPending();
        Assert.False(state.CanSort());
        Assert.False(state.HasSingleArea());

        // Whole rows can take inserted rows but not columns, and the group menu text drops the
        // ellipsis that "&Group..." shows for a single cell.
        s["2:3"].Select();
        state.MarkRefreshPending();
        Assert.True(state.IsEntireRows());
        Assert.False(state.CanInsertColumns());
        Assert.True(state.CanInsertRows());
        Assert.Equal("&Group", state.GroupMenuText());

        s["B:B"].Select();
        state.MarkRefreshPending();
        Assert.False(state.CanInsertRows());
        Assert.True(state.CanInsertColumns());
    }

    [Fact]
    public async Task ValidatorHonoursFilterProtectionAndShapes()
    {
        var s = new TestSession();
        CellFormat window = await s.Closer.GetWindowAsync(s.Job, s.Workbook, true);
        CommandState state = s.Commands.ActiveValidator;
        s["A1"].Value = "Name";
        s["A2"].Value = "x";
        s["A3"].Value = "y";
        // Filtering A1:A3 on "x" leaves a filter applied on the sheet, and shifting cells down
        // inside it is then refused.
        s["A1:A3"].AutoFilter(0, "x", AutoFilterOperator.None, null, true);
        s["A1"].Select();
        state.MarkRefreshPending();
        Assert.True(state.HasAutoFilter() && state.IsFilterApplied() && state.CanShowAllData());
        Assert.False(state.CanInsertShiftDown());

        // With this set of permissions, inserting rows is allowed but formatting, inserting
        // columns and inserting cells are not; the second set below allows formatting and refuses
        // row insertion.
        s.Sheet.Protect("pw", true, true, true, false, false, false, false, false, true, false, false, false, false, false, false);
        state.MarkRefreshPending();
        Assert.False(state.CanFormatCells());
        Assert.False(state.CanInsertColumns());
        Assert.True(state.CanInsertRows());
        Assert.False(state.CanInsertCells());

        s.Sheet.Unprotect("pw");
        s.Sheet.Protect("pw", true, true, true, false, true, false, false, false, false, false, false, false, false, false, false);
        state.MarkRefreshPending();
        Assert.True(state.CanFormatCells());
        Assert.False(state.CanInsertRows());

        s.Sheet.Unprotect("pw");
        s.Sheet.Shapes.AddShape(SpreadsheetGear.Shapes.AutoShapeType.Rectangle, 10, 10, 50, 50);
        // Once a shape is selected there is no cell selection, so cell commands such as sort and
        // cut are off.
        window.SelectShapes(s.Sheet.Shapes.Range(0));
        Assert.True(state.HasShapes());
        Assert.Null(state.Selection());
        Assert.False(state.CanSort());
        Assert.False(state.CanCut());
    }
}
