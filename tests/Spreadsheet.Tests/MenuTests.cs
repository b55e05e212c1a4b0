/*
 * Checks the menu labels and enabled states that CommandHelper works out from a CommandState, the
 * context menu's items and the commands behind them, and the dialogs and tool windows opened for
 * the host. OpenAsync builds a session and returns its window, a helper and the command state.
 * Select changes the cell selection and marks that state for refresh so the next query sees the
 * new selection. TestMenu keeps the items the base menu creates, by name; Choose activates one of
 * them, or with null only refreshes the menu. TestTools and its windows record how many tool
 * windows were made, their owner, and each name they are switched to.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Commands;
using SpreadsheetGear.Shapes;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// The tuple holds the session, its window, a helper over the session's Closer, and the command
    /// state that all of the helper's queries read.
    /// </summary>
    private static async Task<(TestSession, CellFormat, CommandHelper, CommandState)> OpenAsync()
    {
        var s = new TestSession();
        CellFormat window = await s.Closer.GetWindowAsync(s.Job, s.Workbook, true);
        return (s, window, new CommandHelper(s.Closer), s.Closer.GetCommandState());
    }

    private static void Select(TestSession s, string address)
    {
        s[address].Select();
        // Without this refresh mark, the helper could still answer from the state of the previous
        // selection.
        s.Closer.GetCommandState().MarkRefreshPending();
    }

    [Fact]
    public async Task LabelsAndChecksFollowTheSelection()
    {
        var (s, window, helper, state) = await OpenAsync();
        Select(s, "B2:C3");
        // A block of cells gets cell labels, whose ellipsis leads to a dialog. A multi-cell range
        // can be merged, and unmerge is offered for it too.
        Assert.Equal(new[] { "&Insert Cells...", "&Delete Cells...", "C&ells..." }, new[] { helper.GetInsertLabel(state), helper.GetDeleteLabel(state), helper.GetFormatLabel(state) });
        Assert.True(helper.CanInsertSelection(state) && helper.CanDeleteSelection(state) && helper.CanMergeRange(state) && helper.CanUnmerge(state));
        Assert.True(helper.CanInsertShape(state, ShapeType.AutoShape));
        Select(s, "B2");
        // A single cell offers no unmerge but counts as an editable single cell.
        Assert.False(helper.CanUnmerge(state));
        Assert.True(helper.IsEditableSingleCell(state));

        Select(s, "2:3");
        // Whole rows get row labels with no ellipsis; whole columns, further down, get column
        // labels.
        Assert.Equal(new[] { "&Insert Rows", "&Delete Rows" }, new[] { helper.GetInsertLabel(state), helper.GetDeleteLabel(state) });
        Assert.True(helper.CanInsertSelection(state));
        Select(s, "B:B");
        Assert.Equal("&Insert Columns", helper.GetInsertLabel(state));

        // Read-only mode turns off formatting, inserting shapes and editing shapes; it is turned
        // back off before the shape checks.
        s.Closer.SetReadOnly(true);
        Assert.False(helper.CanFormat(state) || helper.CanInsertShape(state, ShapeType.AutoShape) || helper.CanEditShapes(state));
        s.Closer.SetReadOnly(false);

        s.Sheet.Shapes.AddShape(AutoShapeType.Rectangle, 10, 10, 50, 50);
        // With a shape selected, the format label becomes the shape one and merging is no longer
        // offered.
        window.SelectShapes(s.Sheet.Shapes.Range(0));
        Assert.Equal("Shap&e...", helper.GetFormatLabel(state));
        Assert.False(helper.CanMergeRange(state));
        Assert.True(helper.CanEditShapes(state) && helper.CanEditShapeOrGraphic(state));
        Assert.False(helper.CanEditPicture(state));
        // Lines can still be inserted while a shape is selected, but pictures cannot.
        Assert.True(helper.CanInsertShape(state, ShapeType.Line));
        Assert.False(helper.CanInsertShape(state, ShapeType.Picture));
    }

    [Fact]
    public async Task AFilteredListInsertsAndDeletesRows()
    {
        var (s, _, helper, state) = await OpenAsync();
        s["A1"].Value = "Name";
        s["A2"].Value = "x";
        s["A3"].Value = "y";
        // Filters the list A1:A3 on its first column, keeping rows that match "x".
        s["A1:A3"].AutoFilter(0, "x", AutoFilterOperator.None, null, true);
        Select(s, "A2");
        // A single cell inside the filtered list gets row labels rather than cell labels.
        Assert.Equal(new[] { "&Insert Rows", "&Delete Rows" }, new[] { helper.GetInsertLabel(state), helper.GetDeleteLabel(state) });
    }

    [Fact]
    public async Task AddShapeAndSendBackwardRunThroughTheCommandManager()
    {
        var (s, window, helper, state) = await OpenAsync();
        Select(s, "A1");
        // Running a clear first gives the manager an undo entry, so the next assert has history to
        // lose.
        await s.Run(new CommandRange.ClearContents(s["A1"]));
        Assert.True(s.Commands.UndoEnabled);

        await helper.AddShapeAsync(s.Job);
        IShapes shapes = s.Sheet.Shapes;
        // The first added shape lands at (5, 5) with size 96 × 72.
        Assert.Equal(new[] { 5.0, 5.0, 96.0, 72.0 }, new[] { shapes[0].Left, shapes[0].Top, shapes[0].Width, shapes[0].Height });
        // The new shape becomes the sheet's shape selection.
        Assert.Same(shapes[0], ((RangeAdapter.WorksheetWindowInfo)s.Sheet.WindowInfo).ShapeSelection[0]);
        // The insert has no undo, so the command manager ended the history.
        Assert.False(s.Commands.UndoEnabled);
        // The second added shape is placed 5 further over, at a left of 10.
        await helper.AddShapeAsync(s.Job);
        Assert.Equal(10.0, shapes[1].Left);

        IShape front = shapes[1];
        window.SelectShapes(shapes.Range(1));
        // The selected shape 1 is the front one, so it can move backward but not forward.
        Assert.True(state.CanMoveBackward());
        Assert.False(state.CanMoveForward());
        // After sending it backward it is shape 0, the back one, and cannot move back any further.
        Assert.True(await helper.SendBackwardAsync(s.Job));
        Assert.Same(front, shapes[0]);
        Assert.False(state.CanMoveBackward());
    }

    [Fact]
    public async Task TheWindowAndTheSheetKeepOneShapeSelection()
    {
        var (s, window, helper, state) = await OpenAsync();
        Select(s, "A1");
        await helper.AddShapeAsync(s.Job);
        await helper.AddShapeAsync(s.Job);
        Assert.Equal("Shap&e...", helper.GetFormatLabel(state));
        Assert.True(await helper.SendBackwardAsync(s.Job));
        // Selects the shape through the window; selecting the cell B2 next clears it, so the
        // format label goes back to cells.
        window.SelectShapes(s.Sheet.Shapes.Range(0));
        Select(s, "B2");
        Assert.Equal("C&ells...", helper.GetFormatLabel(state));
    }

    [Fact]
    public async Task DialogsAndExplorersReachTheHost()
    {
        var (s, window, helper, _) = await OpenAsync();
        var tools = new TestTools();
        // Tool windows are made by this factory from here on, so the test can read their names,
        // their owner and their count.
        s.Closer.SetToolFactory(tools);
        Select(s, "A1");
        // Hyperlink and page setup are recorded in s.Dialogs.Opened as (kind, target, flag)
        // tuples. The cell format dialog is not recorded there; it opens a tool window instead.
        helper.ShowHyperlinkDialog(null);
        helper.ShowPageSetupDialog(null);
        helper.ShowFormatDialog(window);
        Assert.Equal(new[] { ("Range", (object)"Hyperlink", false), ("Sheet", s.Sheet.PageSetup, true) }, s.Dialogs.Opened);
        Assert.Equal(new[] { "RangeExplorer" }, tools.Names);
        // The owner passed to ShowFormatDialog becomes the tool window's owner.
        Assert.Same(window, tools.Owner);

        s.Sheet.Shapes.AddShape(AutoShapeType.Rectangle, 10, 10, 50, 50);
        window.SelectShapes(s.Sheet.Shapes.Range(0));
        helper.ShowDialog(null, "Font", null, false, false);
        helper.ShowFormatDialog(null);
        // The font dialog is the third recorded dialog, opened for the selected shape. The two
        // shape format calls add no dialogs but switch tool windows.
        Assert.Equal(("Shape", (object)"Font", false), s.Dialogs.Opened[2]);
        helper.ShowFormatDialog(null);
        Assert.Equal(new[] { "RangeExplorer", "ShapeExplorer", "ShapeExplorer" }, tools.Names);
        // There are three mode changes but only two windows were made, so at least one window was
        // reused.
        Assert.Equal(2, tools.Made);
    }

    [Fact]
    public async Task ContextMenuRefreshesAndRunsItsCommands()
    {
        var (s, window, _, _) = await OpenAsync();
        var menu = new TestMenu(window);
        s["B2"].Value = 7.0;
        Select(s, "B2");
        // Choosing null only refreshes the menu's items against the selection.
        await menu.Choose(null);
        Assert.True(menu["cutMenuItem"].Shown && menu["copyMenuItem"].Shown && menu["clearMenuItem"].Shown);
        // Paste is hidden before anything has been copied, and shape ordering is hidden while no
        // shape is selected.
        Assert.False(menu["pasteMenuItem"].Shown || menu["shapeOrderMenuItem"].Shown);
        // The shape order submenu's items exist and carry their labels even while hidden.
        Assert.Equal(new[] { "Bring to Fron&t", "Send to Bac&k", "Bring &Forward", "Send &Backward" }, System.Array.ConvertAll(menu["shapeOrderMenuItem"].Children, i => i.Text));

        await menu.Choose("copyMenuItem");
        // After the copy, the refreshed menu shows paste.
        Assert.True(menu["pasteMenuItem"].Shown);
        Select(s, "D4");
        await menu.Choose("pasteMenuItem");
        Assert.Equal(7.0, s["D4"].Value);
        Select(s, "B2");
        await menu.Choose("cutMenuItem");
        Select(s, "E5");
        await menu.Choose("pasteMenuItem");
        // Cut and paste moves the 7 from B2 to E5; the menu's clear then empties E5.
        Assert.Null(s["B2"].Value);
        Assert.Equal(7.0, s["E5"].Value);
        await menu.Choose("clearMenuItem");
        Assert.Null(s["E5"].Value);
        Select(s, "2:2");
        // Inserting at row 2 pushes the 7 that was pasted into D4 down to D5; undo brings it back
        // to D4.
        await menu.Choose("insertCellsMenuItem");
        Assert.Equal(7.0, s["D5"].Value);
        await s.Commands.UndoAsync(s.Job);
        Assert.Equal(7.0, s["D4"].Value);
    }

    [Fact]
    public async Task ContextMenuCommentDialogAndToolItemsFollowAndRunOnTheSelection()
    {
        ViewTests.Host host = await ViewTests.Host.OpenAsync();
        TestSession s = host.Session;
        // The window gets an edit box so that the edit-comment command has something to edit in.
        host.Window.Attach(new EditingTests.TestEditBox());
        var tools = new TestTools();
        s.Closer.SetToolFactory(tools);
        var menu = new TestMenu(host.Window);
        s["D8"].AddComment("note");
        Select(s, "D8");
        await menu.Choose(null);
        // D8 already has a comment, so the menu offers editing, showing and hiding comments
        // instead of inserting one.
        Assert.False(menu["insertCommentMenuItem"].Shown || menu["buyNowMenuItem"].Shown);
        Assert.True(menu["editCommentMenuItem"].Shown && menu["showCommentsMenuItem"].Shown && menu["hideCommentsMenuItem"].Shown && menu["aboutMenuItem"].Shown);
        await menu.Choose("hideCommentsMenuItem");
        Assert.False(s["D8"].Comment.Shape.Visible);
        await menu.Choose("editCommentMenuItem");
        // Editing the comment puts the editor in comment mode; ConfirmAsync then ends the edit.
        Assert.Equal(EditMode.Comment, ((EditController)s.Closer.Editor()).Mode());
        Assert.True(await host.Window.ConfirmAsync(s.Job, default));

        Select(s, "E8:F9");
        await menu.Choose(null);
        Assert.True(menu["insertCommentMenuItem"].Shown);
        // E8:F9 has no comment, so only insert is offered, and choosing it puts the comment on E8,
        // the range's first cell.
        Assert.False(menu["editCommentMenuItem"].Shown || menu["showCommentsMenuItem"].Shown || menu["hideCommentsMenuItem"].Shown);
        await menu.Choose("insertCommentMenuItem");
        Assert.NotNull(s["E8"].Comment);
        await menu.Choose("insertCellsMenuItem");
        await menu.Choose("deleteCellsMenuItem");
        await menu.Choose("aboutMenuItem");
        await menu.Choose("workbookDesignerMenuItem");
        // The insert cells, delete cells and about items open their dialogs in that order; the
        // workbook designer item opens a tool window instead.
        Assert.Equal(new[] { UiUtility.InsertCellsDialogName, UiUtility.DeleteCellsDialogName, UiUtility.AboutDialogName }, s.Dialogs.Opened.ConvertAll(d => (string)d.Target));
        Assert.Equal(new[] { "WorkbookDesigner" }, tools.Names);
    }

    private sealed class TestMenu : GridContextMenu
    {
        private readonly Dictionary<string, TestMenuItem> items = new Dictionary<string, TestMenuItem>();

        internal TestMenu(CellFormat window) : base(window)
        {
            // CreateMenuItem fills the items dictionary while the items are created, so lookups by
            // name only work after this call.
            CreateMenuItems();
            RegisterHandlers();
        }

        internal TestMenuItem this[string name] => items[name];
        /// <summary>
        /// A null name activates nothing, which only refreshes the items.
        /// </summary>
        internal Task Choose(string name) => _Activate(name == null ? null : items[name]);
        /// <summary>
        /// Items are kept only in the dictionary, so adding them to a real menu does nothing here.
        /// </summary>
        protected override void AddMenuItems(IMenuItem[] menuItems) { }
        /// <summary>
        /// Assigning by name means a second item with the same name would replace the first in the
        /// dictionary.
        /// </summary>
        protected override IMenuItem CreateMenuItem(MenuItemPlacement placement, MenuItemKind kind, string name, string text) => items[name] = new TestMenuItem { Name = name, Text = text };
        /// <summary>
        /// Separators have no name and are not stored in the dictionary.
        /// </summary>
        protected override IMenuItem _NewSeparatorMenuItem() => new TestMenuItem { Text = "-" };
    }

    private sealed class TestMenuItem : IMenuItem
    {
        /// <summary>
        /// Visible writes to Shown and IsEnabled reads it, so a hidden item also counts as
        /// disabled.
        /// </summary>
        internal bool Shown = true;
        /// <summary>
        /// Children stays null until the base menu calls AddRange.
        /// </summary>
        internal IMenuItem[] Children;
        public object Tag { get; set; }
        public bool IsChecked { get; set; }
        public bool Visible { set => Shown = value; }
        public bool IsEnabled => Shown;
        public bool IsExpanded { get; set; }
        public string Name { get; set; }
        public object Parent => null;
        public object Data { set { } }
        public string Text { get; set; }
        public void AddRange(IMenuItem[] items) => Children = items;
        public void Dispose() { }
    }

    /// <summary>
    /// Makes tool windows that record, in the factory, the names they are told and their owner.
    /// </summary>
    internal sealed class TestTools : IToolFactory
    {
        /// <summary>
        /// Every window made by this factory appends to Names on each mode change. Owner keeps the
        /// last owner set, and Made counts calls to CreateToolWindow.
        /// </summary>
        internal readonly List<string> Names = new List<string>();
        internal object Owner;
        internal int Made;
        public IWindow CreateToolWindow() { Made++; return new TestToolWindow(this); }
        /// <summary>
        /// Returns no pane, so only tool windows are recorded.
        /// </summary>
        public IPaneWindow CreateToolPane() => null;
    }

    /// <summary>
    /// Apart from SetOwner and OnModeChanged, which report to the factory, the members are inert
    /// placeholders.
    /// </summary>
    private sealed class TestToolWindow : IWindow
    {
        private readonly TestTools tools;
        internal TestToolWindow(TestTools tools) { this.tools = tools; }
        public WindowMode Mode { get; set; }
        public int Id => 1;
        public int Left { get; set; }
        public int Top { get; set; }
        public int MinimumWidth => 0;
        public int Width { get; set; }
        public int Height { get; set; }
        public string Caption => "";
        public void Invalidate() { }
        public void GetBounds(out int left, out int top, out int width, out int height, out int restoredWidth, out int restoredHeight, out bool maximized) { left = top = width = height = restoredWidth = restoredHeight = 0; maximized = false; }
        public void Activate() { }
        public void Deactivate() { }
        public void Refresh() { }
        public void Move(int left, int top) { }
        public void Close() { }
        public void SetOwner(object owner) => tools.Owner = owner;
        public void OnModeChanged(object sender, ModeChangedEventArgs e) => tools.Names.Add(e.GetName());
    }
}
