/*
 * Drives a test host window with key-down input and checks two things: whether a handler marked
 * the key handled, and what changed in the session, such as cell values, the selection address,
 * scroll position, the active sheet or the selected shapes. Each test opens a fresh host through
 * OpenAsync, which picks the handler that serves selected shapes, and then sends keys through
 * PressAsync. A false answer means the key is left for the host to act on. While shapes are
 * selected the worksheet view hands keys to a shape handler, and once Escape or Delete clears the
 * shape selection the keys go back to the cells.
 */
using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Shapes;
using Xunit;

/// <summary>
/// Each test builds its own host, so no selection, clipboard or undo state carries from one test to
/// the next.
/// </summary>
public class KeyboardTests
{
    // The host's key handlers: the cells', the two of selected shapes and the one of a view without cells.
    internal sealed class GridKeys : Client { internal GridKeys(CellFormat window) : base(window) { } }
    internal sealed class ShapeKeys : ShapeKeyHandler { internal ShapeKeys(CellFormat window) : base(window, window) { } }
    internal sealed class WorksheetShapeKeys : WorksheetShapeKeyHandler { internal WorksheetShapeKeys(CellFormat window) : base(window) { } }
    internal sealed class SimpleKeys : BasicKeyHandler { internal SimpleKeys(CellFormat window) : base(window) { } }

    /// <summary>
    /// A window whose worksheet view takes the keys with the given handler of selected shapes.
    /// </summary>
    private static async Task<ViewTests.Host> OpenAsync(bool worksheetShapeKeys = false, int width = 800)
    {
        // The width sets how much of the sheet is visible; the page-key test narrows it to 320 so
        // that a sideways page is only a few columns.
        ViewTests.Host host = await ViewTests.Host.OpenAsync(width);
        ((TestSheetView)host.Views.GetActiveTarget()).WorksheetShapeKeys = worksheetShapeKeys;
        return host;
    }

    /// <summary>
    /// Sends the key down to the window and answers whether a handler took it.
    /// </summary>
    private static async Task<bool> PressAsync(ViewTests.Host host, KeyCode key, bool control = false, bool shift = false, bool alt = false)
    {
        // KeyInput takes its modifiers in the order alt, control, shift, which is not the order of
        // this method's parameters.
        var input = new KeyInput(key, alt, control, shift);
        // The window passes the key to the active view's handler under the session's job.
        await host.Window.OnKeyDownAsync(host.Session.Job, input);
        // Handled is read only after the awaited dispatch, so it reflects whichever handler ran.
        return input.Handled();
    }

    [Fact]
    public async Task ClipboardAndUndoKeysRunTheirCommandsOnTheSelection()
    {
        // The default host: cell keys, with selected shapes served by the ordinary shape handler.
        ViewTests.Host host = await OpenAsync();
        TestSession s = host.Session;
        s["A1"].Value = 5.0;
        s["A1"].Select();
        // Each Select before a key decides the range the command works on; here Ctrl+C copies A1.
        Assert.True(await PressAsync(host, KeyCode.C, control: true));
        s["B1"].Select();
        Assert.True(await PressAsync(host, KeyCode.V, control: true));
        Assert.Equal(5.0, s["B1"].Value);

        // Undo removes the paste and leaves B1 empty; redo then puts the 5 back.
        Assert.True(await PressAsync(host, KeyCode.Z, control: true));
        Assert.Null(s["B1"].Value);
        Assert.True(await PressAsync(host, KeyCode.Y, control: true));
        Assert.Equal(5.0, s["B1"].Value);

        s["A1"].Select();
        // Cut only marks A1; the value moves when the following paste runs, which is why A1 is
        // checked as empty only after the paste.
        Assert.True(await PressAsync(host, KeyCode.X, control: true));
        s["C1"].Select();
        Assert.True(await PressAsync(host, KeyCode.V, control: true));
        Assert.Equal(5.0, s["C1"].Value);
        Assert.Null(s["A1"].Value);

        // With Shift, or with edit commands turned off, the keys are the host's.
        Assert.False(await PressAsync(host, KeyCode.C, control: true, shift: true));
        // With edit commands off, even a plain Ctrl+C is left unhandled.
        host.Window.AllowEditCommands = false;
        Assert.False(await PressAsync(host, KeyCode.C, control: true));
    }

    [Fact]
    public async Task CtrlWithALetterOfNoCommandGoesBackToTheHost()
    {
        ViewTests.Host host = await OpenAsync();
        // Ctrl+D maps to no command here, so it falls through to the host.
        Assert.False(await PressAsync(host, KeyCode.D, control: true));
        // A navigation key counts as handled, so the host does not move a second time.
        Assert.True(await PressAsync(host, KeyCode.Down));

        // A view without cells swallows Tab and leaves other keys to the host.
        ((StreamingWorkbook)host.Session.Workbook).AddSheet(SheetType.DialogSheet).Select();
        // Running the window's pending jobs lets it switch to the dialog sheet's view before the
        // next keys are sent.
        await host.Window.RunJobsAsync();
        Assert.True(await PressAsync(host, KeyCode.Tab));
        Assert.False(await PressAsync(host, KeyCode.Down));
    }

    [Fact]
    public async Task ArrowHomeAndTabKeysMoveTheActiveCellIntoView()
    {
        ViewTests.Host host = await OpenAsync();
        TestSession s = host.Session;
        IWorksheetWindowInfo info = s.Sheet.WindowInfo;
        // The block D4:D10 gives Ctrl+Down an edge to stop at.
        s["D4:D10"].Value = 1.0;
        s["C3"].Select();

        Assert.True(await PressAsync(host, KeyCode.Down));
        Assert.Equal("$C$4", info.RangeSelection.Address);
        Assert.True(await PressAsync(host, KeyCode.Right));
        // From D4, Shift+Right extends the selection by one column while the active cell stays at
        // D4.
        Assert.True(await PressAsync(host, KeyCode.Right, shift: true));
        Assert.Equal("$D$4:$E$4", info.RangeSelection.Address);
        // Shift+Tab drops the extended range and moves one column left from D4 to C4.
        Assert.True(await PressAsync(host, KeyCode.Tab, shift: true));
        Assert.Equal("$C$4", info.RangeSelection.Address);
        Assert.True(await PressAsync(host, KeyCode.Tab));
        // From D4 inside the filled block, Ctrl+Down stops at the block's last cell, D10; with
        // nothing below D10, the next Ctrl+Down runs to the sheet's last row.
        Assert.True(await PressAsync(host, KeyCode.Down, control: true));
        Assert.Equal("$D$10", info.RangeSelection.Address);
        Assert.True(await PressAsync(host, KeyCode.Down, control: true));
        Assert.Equal("$D$1048576", info.RangeSelection.Address);
        // The view scrolled down so the cell on the last row stays in sight.
        Assert.True(info.ScrollRow > 1048500);
        // Home keeps the row and goes to column A.
        Assert.True(await PressAsync(host, KeyCode.Home));
        Assert.Equal("$A$1048576", info.RangeSelection.Address);
        // Ctrl+Home goes to A1 and scrolls back to the top row, 0.
        Assert.True(await PressAsync(host, KeyCode.Home, control: true));
        Assert.Equal(("$A$1", 0), (info.RangeSelection.Address, info.ScrollRow));
    }

    [Fact]
    public async Task DeleteClearsTheSelectedCellsUnlessTheyAreLocked()
    {
        ViewTests.Host host = await OpenAsync();
        TestSession s = host.Session;
        s["E5"].Value = 7.5;
        // F5 depends on E5, so clearing E5 shows through F5's value and undo shows through its
        // recomputed 15.
        s["F5"].Formula = "=E5*2";
        s["E5:F5"].Select();
        s.Sheet.Protect(null);
        // On the protected sheet Delete is refused and F5 still reads 15.
        Assert.False(await PressAsync(host, KeyCode.Delete));
        Assert.Equal(15.0, s["F5"].Value);
        s.Sheet.Unprotect(null);
        // Marks the command state for refresh so the next key is judged against the now
        // unprotected sheet.
        s.Commands.ActiveValidator.MarkRefreshPending();

        Assert.True(await PressAsync(host, KeyCode.Delete));
        // Delete clears contents only: E5's value becomes null and F5's formula becomes empty.
        Assert.Equal((null, ""), (s["E5"].Value, s["F5"].Formula));
        // Undo goes through the command manager and returns true; F5 recomputes to 7.5 × 2 = 15.
        Assert.True(await s.Commands.UndoAsync(s.Job));
        Assert.Equal(15.0, s["F5"].Value);
    }

    [Fact]
    public async Task CtrlPageKeysActivateTheNextVisibleSheet()
    {
        ViewTests.Host host = await OpenAsync();
        IWorkbook workbook = host.Session.Workbook;
        // Sheet order is: the original sheet, the hidden sheet, then the third sheet.
        IWorksheet hidden = workbook.Worksheets.Add();
        IWorksheet third = workbook.Worksheets.Add();
        hidden.Visible = SheetVisibility.Hidden;
        host.Session.Sheet.Select();

        // Ctrl+PageDown skips the hidden sheet and lands on the third. Pressed again on the last
        // sheet, it stays there but still counts as handled.
        Assert.True(await PressAsync(host, KeyCode.PageDown, control: true));
        Assert.Same(third, workbook.ActiveSheet);
        Assert.True(await PressAsync(host, KeyCode.PageDown, control: true));
        Assert.Same(third, workbook.ActiveSheet);
        // Ctrl+PageUp also skips the hidden sheet, going back to the original.
        Assert.True(await PressAsync(host, KeyCode.PageUp, control: true));
        Assert.Same(host.Session.Sheet, workbook.ActiveSheet);
    }

    [Fact]
    public async Task PageKeysScrollAPageDownOrSideways()
    {
        ViewTests.Host host = await OpenAsync(width: 320);
        host.Session["A1:A100"].Value = 1.0;
        // Laying out and painting the window first gives the view measured panes, which the page
        // keys size their steps from.
        host.Window.GetScrollLayout().Layout(0.5, 17, 17, false, true, true);
        await host.PaintAsync();
        IWorksheetWindowInfo info = host.Session.Sheet.WindowInfo;

        // PageDown moves the top row down by one page, 30 rows in this layout.
        Assert.True(await PressAsync(host, KeyCode.PageDown));
        Assert.Equal(30, info.ScrollRow);
        // With Alt, the page step goes sideways and moves the first column instead.
        Assert.True(await PressAsync(host, KeyCode.PageDown, alt: true));
        Assert.Equal(5, info.ScrollColumn);
        // PageUp moves up by the same page size, so the view returns from 30 to row 0.
        Assert.True(await PressAsync(host, KeyCode.PageUp));
        Assert.Equal(0, info.ScrollRow);
    }

    [Fact]
    public async Task TheWorksheetViewGivesTheKeysToTheSelectedShapesElseToTheCells()
    {
        // This opens the views host directly, so the view keeps the host's own choice of shape
        // handler.
        ViewTests.Host host = await ViewTests.Host.OpenAsync();
        IShapes shapes = host.Session.Sheet.Shapes;
        shapes.AddShape(AutoShapeType.Rectangle, 10, 10, 50, 50);
        host.Window.SelectShapes(shapes.Range(0));

        // With a shape selected, Escape is taken by the shape keys and clears the shape selection.
        Assert.True(await PressAsync(host, KeyCode.Escape));
        Assert.Null(host.Window.ShapeRange());
        // With no shapes selected, Down goes to the cells and moves the active cell from A1 to A2.
        Assert.True(await PressAsync(host, KeyCode.Down));
        Assert.Equal("$A$2", host.Session.Sheet.WindowInfo.ActiveCell.Address);
    }

    [Fact]
    public async Task DeleteRemovesSelectedShapesOnlyWhenTheSheetAllowsAndEscapeLeavesThem()
    {
        ViewTests.Host host = await OpenAsync();
        IWorksheet sheet = host.Session.Sheet;
        sheet.Shapes.AddShape(AutoShapeType.Rectangle, 10, 10, 50, 50);
        sheet.Shapes.AddShape(AutoShapeType.Oval, 100, 10, 50, 50);

        // Only the rectangle, shape 0, is selected.
        host.Window.SelectShapes(sheet.Shapes.Range(0));
        // A protected sheet and edit commands turned off each make Delete unhandled, and both
        // shapes remain.
        sheet.Protect(null);
        Assert.False(await PressAsync(host, KeyCode.Delete));
        sheet.Unprotect(null);
        host.Window.AllowEditCommands = false;
        Assert.False(await PressAsync(host, KeyCode.Delete));
        host.Window.AllowEditCommands = true;
        Assert.Equal(2, sheet.Shapes.Count);

        // Delete removes only the selected rectangle, leaves the oval, and clears the shape
        // selection.
        Assert.True(await PressAsync(host, KeyCode.Delete));
        Assert.Equal("Oval 2", Assert.Single(ShapesOf(sheet)).Name);
        Assert.Null(host.Window.ShapeRange());

        // After the delete, index 0 is the oval.
        host.Window.SelectShapes(sheet.Shapes.Range(0));
        Assert.True(await PressAsync(host, KeyCode.Escape));
        Assert.Null(host.Window.ShapeRange());
    }

    [Fact]
    public async Task TheWorksheetsShapeKeysKeepALockedShapeOfAProtectedSheet()
    {
        ViewTests.Host host = await OpenAsync(worksheetShapeKeys: true);
        IWorksheet sheet = host.Session.Sheet;
        sheet.Shapes.AddShape(AutoShapeType.Rectangle, 10, 10, 50, 50);
        host.Window.SelectShapes(sheet.Shapes.Range(0));
        // Protected with the worksheet's shape handler in use, Delete is refused and the shape
        // count stays at 1.
        sheet.Protect(null);

        Assert.False(await PressAsync(host, KeyCode.Delete));
        Assert.Equal(1, sheet.Shapes.Count);
    }

    /// <summary>
    /// Copies the shapes by index into an array so that Assert.Single can check that exactly one
    /// remains.
    /// </summary>
    private static IShape[] ShapesOf(IWorksheet sheet)
    {
        var shapes = new IShape[sheet.Shapes.Count];
        for (int index = 0; index < shapes.Length; index++)
            shapes[index] = sheet.Shapes[index];
        return shapes;
    }

    [Fact]
    public async Task TabSelectsTheNextVisibleShapeAndArrowsNudgeIt()
    {
        ViewTests.Host host = await OpenAsync(worksheetShapeKeys: true);
        IShapes shapes = host.Session.Sheet.Shapes;
        shapes.AddShape(AutoShapeType.Rectangle, 10, 10, 50, 50);
        // Shape 1 is hidden, so Tab moves between shapes 0 and 2 only.
        shapes.AddShape(AutoShapeType.Oval, 100, 10, 50, 50).Visible = false;
        shapes.AddTextBox(200, 10, 50, 50);
        host.Window.SelectShapes(shapes.Range(0));

        // Tab from shape 0 skips the hidden shape 1 and selects 2. From 2 it wraps around to 0,
        // and Shift+Tab from 0 wraps back to 2.
        Assert.True(await PressAsync(host, KeyCode.Tab));
        Assert.Same(shapes[2], host.Window.ShapeRange()[0]);
        Assert.True(await PressAsync(host, KeyCode.Tab));
        Assert.Same(shapes[0], host.Window.ShapeRange()[0]);
        Assert.True(await PressAsync(host, KeyCode.Tab, shift: true));
        Assert.Same(shapes[2], host.Window.ShapeRange()[0]);

        // Each arrow nudges the text box by one: from (200, 10) to (201, 11).
        Assert.True(await PressAsync(host, KeyCode.Right));
        Assert.True(await PressAsync(host, KeyCode.Down));
        Assert.Equal((201.0, 11.0), (shapes[2].Left, shapes[2].Top));
        // Alt+Left is not a nudge; it is left unhandled and the text box does not move.
        Assert.False(await PressAsync(host, KeyCode.Left, alt: true));
        Assert.Equal(201.0, shapes[2].Left);

        Assert.True(await PressAsync(host, KeyCode.Escape));
        Assert.Null(host.Window.ShapeRange());
    }
}
