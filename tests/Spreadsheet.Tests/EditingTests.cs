/*
 * Tests drive in-cell editing through a host window and a recording edit box. Characters arrive as
 * text-input events and keys as key-down events, and results are read back from the box's text,
 * the sheet's cells, the active cell and the undo stack. Every test calls OpenAsync first, so the
 * window has a fresh box before anything is typed. The tests cover committing, cancelling,
 * pointing at cells in formulas, protection, percent entry, line breaks and shape or comment text.
 */
using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Shapes;
using Xunit;

public class EditingTests
{
    /// <summary>
    /// The host's edit box: a text with a selection, which the editor types into and reads.
    /// </summary>
    internal sealed class TestEditBox : IEditBox
    {
        /// <summary>
        /// Starts empty, so after a commit or cancel a test can compare the box against an empty
        /// string.
        /// </summary>
        public string Text { get; set; } = "";
        public bool CaretVisible { get; set; }
        public bool IsMultiline => true;
        public IFont Font => null;
        public int SelectionStart { get; private set; }
        public int SelectionLength { get; private set; }
        public void Focus() { }
        public void SelectAll() => Select(0, Text.Length);
        /// <summary>
        /// Only records the range. TypeAsync and PressAsync never call Cut, Copy, Paste or Undo, so
        /// those can stay empty.
        /// </summary>
        public void Select(int start, int length) { SelectionStart = start; SelectionLength = length; }
        public void Cut() { }
        public void Copy() { }
        public void Paste() { }
        public void Undo() { }
        public void InvalidateRange(int start, int length) { }
        public void ApplyFormat(RichRun format) { }
    }

    /// <summary>
    /// A window with the host's edit box.
    /// </summary>
    private static async Task<(ViewTests.Host Host, TestEditBox Box)> OpenAsync()
    {
        ViewTests.Host host = await ViewTests.Host.OpenAsync();
        var box = new TestEditBox();
        // The editor writes into whatever box is attached, so this must happen before any input is
        // sent.
        host.Window.Attach(box);
        return (host, box);
    }

    private static async Task TypeAsync(ViewTests.Host host, string text)
    {
        // Sends each character as its own event, so "=A1*" is four inputs. Unlike PressAsync, no
        // queued jobs are run afterwards.
        foreach (char c in text)
            await host.Window.OnTextInputAsync(host.Session.Job, new TextInput(c.ToString()));
    }

    /// <summary>
    /// The key goes down in the window, then the window runs the work it queued.
    /// </summary>
    private static async Task PressAsync(ViewTests.Host host, KeyCode key, bool alt = false, bool control = false, bool shift = false)
    {
        // Every key goes to the session's job. Alt, control and shift default to false, so a plain
        // Enter commits.
        await host.Window.OnKeyDownAsync(host.Session.Job, new KeyInput(key, alt, control, shift));
        // Runs the work the key queued, such as committing and moving the selection, so the
        // caller's asserts see its effects.
        await host.Window.RunJobsAsync();
    }

    /// <summary>
    /// Casts the closer's editor to EditController so tests can reach Target() and Mode().
    /// </summary>
    private static EditController Editor(ViewTests.Host host) => (EditController)host.Session.Closer.Editor();

    [Fact]
    public async Task TypingThenEnterWritesTheActiveCellAndMovesDown()
    {
        var (host, box) = await OpenAsync();
        TestSession s = host.Session;
        s["B2"].Select();

        await TypeAsync(host, "12");
        Assert.Equal("12", box.Text);
        Assert.True(s.Closer.Editor().IsEditing());
        // The editor's target is a CellEditor for the cell being typed into, and its bounds are
        // the cell's on-screen size.
        PixelRect bounds = ((CellEditor)Editor(host).Target()).Cell.CurrentDetails.Bounds();
        Assert.Equal((64, 20), (bounds.Width(), bounds.Height()));
        await PressAsync(host, KeyCode.Enter);

        Assert.Equal(12.0, s["B2"].Value);
        // Enter commits and moves the active cell one row down, from B2 to B3.
        Assert.Equal("$B$3", s.Sheet.WindowInfo.ActiveCell.Address);
        Assert.False(s.Closer.Editor().IsEditing());
        Assert.Equal("", box.Text);

        // The commit is a single undoable step, and undoing it clears B2 again.
        Assert.True(await s.Commands.UndoAsync(s.Job));
        Assert.Null(s["B2"].Value);
    }

    [Fact]
    public async Task ArrowKeyPointsAtACellInAFormulaAndF4CyclesItsDollarSigns()
    {
        var (host, box) = await OpenAsync();
        TestSession s = host.Session;
        s["A1"].Value = 3.0;
        s["A2"].Value = 4.0;
        s["B2"].Select();

        await TypeAsync(host, "=A1*");
        // In point mode, Left from B2 inserts a reference to A2, the cell to its left, after the
        // operator.
        await PressAsync(host, KeyCode.Left);
        Assert.Equal("=A1*A2", box.Text);
        Assert.Equal(EditMode.Point, ((CellEditor)Editor(host).Target()).CurrentMode);

        await PressAsync(host, KeyCode.F4);
        // F4 turns the relative A2 into the fully absolute $A$2.
        Assert.Equal("=A1*$A$2", box.Text);
        // The next cell pointed at keeps the dollar signs.
        await PressAsync(host, KeyCode.Up);
        // Up moves the pointed cell from A2 to A1, and the $ style carries over to the new
        // reference.
        Assert.Equal("=A1*$A$1", box.Text);
        await PressAsync(host, KeyCode.Down);
        // Down points back at A2 before committing, so the stored formula is 3*4 = 12.
        await PressAsync(host, KeyCode.Enter);

        Assert.Equal("=A1*$A$2", s["B2"].Formula);
        Assert.Equal(12.0, s["B2"].Value);
        Assert.Equal("$B$3", s.Sheet.WindowInfo.ActiveCell.Address);
    }

    [Fact]
    public async Task AClickPointsAtACellInAFormulaAndADragAtTheRange()
    {
        var (host, box) = await OpenAsync();
        var pointer = new TestPointer(host.Window);
        host.Window.Attach(pointer);
        host.Session["D3"].Select();

        await TypeAsync(host, "=SUM(");
        // The pointer at pixel (100, 30) lands on B2. Raising it at (100, 70) extends the
        // reference to B4, and the editor stays open.
        await pointer.Dispatch(PointerTests.Point(UiJob.PointerKind.Dispatch, 100, 30));
        Assert.Equal("=SUM(B2", box.Text);
        await pointer.Post(PointerTests.Point(UiJob.PointerKind.Post, 100, 70));
        await pointer.Raise(PointerTests.Point(UiJob.PointerKind.Raise, 100, 70));
        Assert.Equal("=SUM(B2:B4", box.Text);
        Assert.True(host.Session.Closer.Editor().IsEditing());
    }

    [Fact]
    public async Task EscapeCancelsTheEditAndLeavesTheCell()
    {
        var (host, box) = await OpenAsync();
        TestSession s = host.Session;
        s["A1"].Value = "old";
        s["A1"].Select();

        // F2 opens the editor with the cell's current text, so typed characters are appended.
        await PressAsync(host, KeyCode.F2);
        Assert.Equal("old", box.Text);
        await TypeAsync(host, "er");
        Assert.Equal("older", box.Text);
        await PressAsync(host, KeyCode.Escape);

        Assert.Equal("old", s["A1"].Value);
        Assert.False(s.Closer.Editor().IsEditing());
        Assert.Equal("$A$1", s.Sheet.WindowInfo.ActiveCell.Address);
        // A cancelled edit leaves nothing on the undo stack.
        Assert.False(s.Commands.UndoEnabled);
    }

    [Fact]
    public async Task EscapeEndsACommentsTextEditSoTypingGoesToTheCell()
    {
        var (host, box) = await OpenAsync();
        ((TestSheetView)host.Views.GetActiveTarget()).WorksheetShapeKeys = true;
        TestSession s = host.Session;
        IShape note = s["C3"].AddComment("checked by Ann").Shape;
        host.Window.SelectShapes(new ShapeRangeImpl(new[] { (ShapeImpl)note }));
        Assert.True(await host.Window.BeginEditAsync(s.Job, EditTrigger.DoubleClick));
        await TypeAsync(host, "!!");
        // Escape ends the comment's text edit, so the two typed characters are not kept.
        await PressAsync(host, KeyCode.Escape);
        Assert.False(s.Closer.Editor().IsEditing());

        s["A12"].Select();
        await TypeAsync(host, "5");
        await PressAsync(host, KeyCode.Enter);
        // The comment keeps its text, and the later typing went to A12 instead of the comment.
        Assert.Equal(("checked by Ann", 5.0), (s["C3"].Comment.Text, s["A12"].Value));
    }

    [Fact]
    public async Task TypingIntoALockedCellOfAProtectedSheetIsRefused()
    {
        var (host, box) = await OpenAsync();
        TestSession s = host.Session;
        s["A1"].Select();
        s.Sheet.Protect(null);
        // The queued Ok answers the protection message that typing triggers.
        s.Dialogs.Answers.Enqueue(MessageResult.Ok);

        await TypeAsync(host, "5");

        // Exactly one dialog is shown, and the editor never opens, so A1 stays empty.
        Assert.Equal("Locked cells cannot be modified when protection is enabled.", Assert.Single(s.Dialogs.Shown));
        Assert.False(s.Closer.Editor().IsEditing());
        Assert.Null(s["A1"].Value);
    }

    [Fact]
    public async Task TheFirstNumberTypedInAPercentCellGetsAPercentSign()
    {
        var (host, box) = await OpenAsync();
        TestSession s = host.Session;
        s["A1"].NumberFormat = "0%";
        s["A1"].Select();

        await TypeAsync(host, "1");
        // In a "0%" cell, the first digit gets a percent sign after it, with the caret at 1,
        // between the digit and the sign.
        Assert.Equal("1%", box.Text);
        Assert.Equal(1, box.SelectionStart);
        await TypeAsync(host, "2");
        Assert.Equal("12%", box.Text);
        await PressAsync(host, KeyCode.Enter);

        // "12%" is stored as 0.12, compared to ten decimal places.
        Assert.Equal(0.12, (double)s["A1"].Value, 10);
    }

    [Fact]
    public async Task AltEnterBreaksTheLineInTheCell()
    {
        var (host, box) = await OpenAsync();
        TestSession s = host.Session;
        s["A1"].Select();

        await TypeAsync(host, "ab");
        // Alt+Enter inserts a line break instead of committing.
        await PressAsync(host, KeyCode.Enter, alt: true);
        await TypeAsync(host, "c");
        Assert.Equal("ab\nc", box.Text);
        await PressAsync(host, KeyCode.Enter);

        Assert.Equal("ab\nc", s["A1"].Value);
    }

    [Fact]
    public async Task ShapeAndCommentTextIsWrittenByTheShapeEntryCommand()
    {
        var (host, box) = await OpenAsync();
        TestSession s = host.Session;
        IShape shape = s.Sheet.Shapes.AddTextBox(10, 10, 100, 40);
        shape.TextFrame.Characters.Text = "Hi";
        IShape note = s["C3"].AddComment("note").Shape;

        foreach ((IShape edited, EditMode mode) in new[] { (shape, EditMode.Shape), (note, EditMode.Comment) })
        {
            host.Window.SelectShapes(new ShapeRangeImpl(new[] { (ShapeImpl)edited }));
            Assert.True(await host.Window.BeginEditAsync(s.Job, EditTrigger.DoubleClick));
            Assert.Equal(mode, Editor(host).Mode());
            // The text is appended to the existing shape or comment text.
            await Editor(host).TypeTextAsync(s.Job, " there");
            Assert.True(await host.Window.ConfirmAsync(s.Job, default));
        }

        Assert.Equal("Hi there", shape.TextFrame.Characters.Text);
        Assert.Equal("note there", s["C3"].Comment.Text);
        // Shape and comment text entry does not leave an undoable step.
        Assert.False(s.Commands.UndoEnabled);
    }
}
