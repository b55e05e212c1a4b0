/*
 * Tests an AutoFilterMenu on a 12-row table through a fake host that records the menu items,
 * value-tree nodes and dialogs the menu asks it to create. Table fills A1:C13 and turns the filter
 * on. Open finds the filter's button shape over a column's header, attaches a new menu to it and
 * populates it. Uncheck clears value nodes in column C's tree and presses OK. Results are read
 * from row visibility, which Shown turns into a string, from the sheet's filter state, and from
 * what a newly opened menu reads back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Shapes;
using Xunit;

/// <summary>
/// The AutoFilter drop-down on a filtered table, with a host menu that maps the menu's item members as a
/// platform menu does: Visible flags the active entry, IsChecked reads that flag back and sets the entry enabled,
/// IsExpanded shows it, Data and Parent are the item's tag.
/// </summary>
public class AutoFilterMenuTests
{
    sealed class Item : IMenuItem
    {
        /// <summary>
        /// Enabled and Shown start true, so an item the menu never touches reads as enabled and
        /// shown. Flagged starts false and is set only through Visible.
        /// </summary>
        internal bool Flagged, Enabled = true, Shown = true;
        internal object Payload;
        internal readonly List<IMenuItem> SubItems = new List<IMenuItem>();
        public object Tag { get; set; }
        public bool IsChecked { get => Flagged; set => Enabled = value; }
        public bool Visible { set => Flagged = value; }
        public bool IsEnabled => Enabled;
        public bool IsExpanded { get => Shown; set => Shown = value; }
        public string Name { get; set; }
        public object Parent => Payload;
        public object Data { set => Payload = value; }
        public string Text { get; set; }
        public void AddRange(IMenuItem[] items) => SubItems.AddRange(items);
        public void Dispose() { }
    }

    sealed class Node : ITreeNode
    {
        readonly List<ITreeNode> children = new List<ITreeNode>();
        public bool IsChecked { get; set; }
        public bool IsHidden { get; set; }
        /// <summary>
        /// Depth is the number of direct children, not a depth in the tree. The tests use it as the
        /// loop bound for GetChild over the top level.
        /// </summary>
        public int Depth => children.Count;
        public ITreeNode Parent { get; private set; }
        public object Value { get; set; }
        public string Label { get; set; }
        /// <summary>
        /// The cast means only Node children can be added; any other ITreeNode throws
        /// InvalidCastException.
        /// </summary>
        public void AddChild(ITreeNode child) { children.Add(child); ((Node)child).Parent = this; }
        public ITreeNode GetChild(int index) => children[index];
        /// <summary>
        /// Renders the tree recursively, with each node's children in brackets after its label,
        /// e.g. "2023[March[05,20]]", which the tests compare against whole strings.
        /// </summary>
        public override string ToString() => Label + (children.Count > 0 ? "[" + string.Join(",", children) + "]" : "");
    }

    sealed class Host : AutoFilterMenu.IAutoFilterMenuHost
    {
        internal readonly List<IMenuItem> Items = new List<IMenuItem>();
        internal readonly List<DialogHandle> Dialogs = new List<DialogHandle>();
        internal Node Root;
        public void AddItems(IMenuItem[] items) => Items.AddRange(items);
        /// <summary>
        /// Only the first node passed in is kept, as the root that the tests treat as "(Select
        /// All)".
        /// </summary>
        public void AddNodes(ITreeNode[] nodes) => Root = (Node)nodes[0];
        /// <summary>
        /// The kind and style are ignored; an item keeps only its name and text.
        /// </summary>
        public IMenuItem CreateItem(MenuEntryKind kind, MenuEntryStyle style, string name, string text) => new Item { Name = name, Text = text };
        public IMenuItem CreateSeparator() => new Item { Name = "-" };
        public ITreeNode CreateNode(object value, string label, bool isChecked) => new Node { Value = value, Label = label, IsChecked = isChecked };
        /// <summary>
        /// No picker is created, and every one of the count entries is reported as visible.
        /// </summary>
        public void CreatePicker(IMenuItem owner, int count, out int visibleCount, out IItemPicker picker) { visibleCount = count; picker = null; }
        public void CreatePicker(IMenuItem owner, int count, out int visibleCount, out IIconPicker picker) { visibleCount = count; picker = null; }
        public DialogHandle ShowDialog(string name) => ShowDialog(name, null);
        public DialogHandle ShowDialog(string name, DialogOptions options) { var dialog = new DialogHandle(name, options); Dialogs.Add(dialog); return dialog; }
        internal Item Find(string name) => Find(Items, name);
        /// <summary>
        /// Searches depth first, through each item's own submenu before its next sibling, and
        /// returns the first item with the name, or null. Because Select is lazy, FirstOrDefault
        /// stops at the first match.
        /// </summary>
        static Item Find(List<IMenuItem> items, string name) =>
            items.Cast<Item>().Select(i => i.Name == name ? i : Find(i.SubItems, name)).FirstOrDefault(i => i != null);
    }

    // A table in A1:C13: scrambled names, the numbers 1 to 12, and a column of text, numbers, dates and a blank.
    static TestSession Table(TestSession s = null)
    {
        // A session passed in, such as a window host's, is filled instead, so tests that paint a
        // window filter the sheet the window shows.
        s = s ?? new TestSession();
        string[] names = { "Kim", "Bob", "Ida", "Ann", "Lea", "Cid", "Jon", "Dan", "Hal", "Eve", "Gus", "Fay" };
        // Row i + 1 gets names[i], the number i + 1 and mixed[i]. The null at index 4 leaves C6
        // blank, in the row of Lea and 5.
        object[] mixed = { "pear", 7.0, new DateTime(2023, 3, 5), "apple", null, 3.0, new DateTime(2023, 3, 20), new DateTime(2024, 1, 2), "Apple", 7.0, "pear", 3.0 };
        s["A1"].Value = "Name";
        s["B1"].Value = "Value";
        s["C1"].Value = "Mixed";
        for (int i = 0; i < names.Length; i++)
        {
            s.Sheet.Cells[i + 1, 0].Value = names[i];
            s.Sheet.Cells[i + 1, 1].Value = (double)(i + 1);
            s.Sheet.Cells[i + 1, 2].Value = mixed[i];
        }
        // Filtering the whole table makes one drop-down button over each header cell, A1, B1 and
        // C1.
        s["A1:C13"].AutoFilter();
        return s;
    }

    /// <summary>
    /// Lists every shape on the sheet. The callers count on the filter buttons being the only
    /// shapes.
    /// </summary>
    static IEnumerable<IShape> Buttons(TestSession s) => Enumerable.Range(0, s.Sheet.Shapes.Count).Select(i => s.Sheet.Shapes[i]);

    // The host opens a column's drop-down from the engine's button shape over its header cell.
    static (AutoFilterMenu Menu, Host Host) Open(TestSession s, int column)
    {
        // Single throws if the column has no button or more than one.
        IShape button = Buttons(s).Single(b => b.TopLeftCell.Column == column);
        var host = new Host();
        var menu = new AutoFilterMenu(host);
        // The menu is attached to the button before it is populated. Populate is what fills the
        // host's Items and Root through its callbacks, so Find and Root are usable only after it.
        menu.Attach(button);
        menu.Populate();
        menu.ReleaseScratch();
        return (menu, host);
    }

    /// <summary>
    /// One character per data row, zero-based rows 1 to 12 (sheet rows 2 to 13): "-" for hidden,
    /// "+" for shown. For example, "--+..." means Kim's and Bob's rows are hidden.
    /// </summary>
    static string Shown(TestSession s) => string.Concat(Enumerable.Range(1, 12).Select(r => s.Sheet.Cells[r, 0].EntireRow.Hidden ? "-" : "+"));

    static async Task Uncheck(TestSession s, params string[] labels)
    {
        var (menu, host) = Open(s, 2);
        foreach (string label in labels)
        {
            // Only top-level children are searched, so the labels must be whole values such as
            // "pear" or "7", not the parts of a grouped date.
            var node = (Node)Enumerable.Range(0, host.Root.Depth).Select(host.Root.GetChild).First(n => n.Label == label);
            node.IsChecked = false;
            // Updating the parents after each change keeps the "(Select All)" root's check in step
            // with its children before OK is pressed.
            UiUtility.UpdateParents(node);
        }
        await menu.HandleCommandAsync(s.Job, new DialogButton("buttonOK"));
    }

    [Fact]
    public async Task OkInvalidatesTheWindowAsHidingRowsByHandDoes()
    {
        ViewTests.Host window = await ViewTests.Host.OpenAsync();
        TestSession s = Table(window.Session);
        await window.PaintAsync();
        await Uncheck(s, "pear");
        // OK must set all three flags: cells, layout and scroll.
        Assert.All(new[] { InvalidateFlags.Cells, InvalidateFlags.Layout, InvalidateFlags.Scroll }, f => Assert.True(window.Options.Has(f)));
    }

    [Fact]
    public async Task TurningTheFilterOffTakesItsDropDownsAwayAndUndoPutsThemBack()
    {
        var s = Table();
        Assert.Equal("$A$1,$B$1,$C$1", string.Join(",", Buttons(s).Select(b => b.TopLeftCell.Address)));
        Assert.True(await s.Run(new RangeCommand.AutoFilterOn(s["A1"], false)));
        Assert.Empty(Buttons(s));
        Assert.True(await s.Commands.UndoAsync(s.Job));
        // Undo puts back three shapes, and every one of them is a form control.
        Assert.Equal(3, Buttons(s).Count(b => ((ShapeImpl)b).ShapeType == ShapeType.FormControl));
    }

    [Fact]
    public void AnOpenedWorkbooksFilterHasItsDropDownsAndIsUnchanged()
    {
        var s = Table();
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
        s.Workbook.SaveAs(path, FileFormat.OpenXMLWorkbook);
        IWorksheet opened = s.Workbook.WorkbookSet.Workbooks.Open(path).Worksheets[0];
        File.Delete(path);
        // Reading the saved file back must give three column filters and the three header buttons,
        // and it must not leave the workbook marked as modified.
        Assert.Equal(3, opened.AutoFilter.Filters.Count);
        Assert.Equal("$A$1,$B$1,$C$1", string.Join(",", Enumerable.Range(0, opened.Shapes.Count).Select(i => opened.Shapes[i].TopLeftCell.Address)));
        Assert.False(opened.Workbook.IsModified);
    }

    [Fact]
    public void TheValueTreeListsSelectAllTheDistinctValuesWithDatesGroupedAndBlanks()
    {
        var s = Table();
        var (menu, host) = Open(s, 2);
        // Column C's values: the dates are grouped into year, month and day. The numbers 3 and 7
        // and the text "pear" appear once each. "apple" and "Apple" become one entry, shown as
        // "apple", which comes first. The blank comes last.
        Assert.Equal("(Select All)[2023[March[05,20]],2024[January[02]],3,7,apple,pear,(Blanks)]", host.Root.ToString());
        Assert.True(host.Root.IsChecked);
        // A column that mixes types gets "Sort First to Last", unlike the all-text column A in the
        // A to Z test. All three filter-by submenus are shown because dates, numbers and text all
        // occur.
        Assert.Equal("&Sort First to Last", host.Find("sortAscendingMenuItem").Text);
        Assert.True(host.Find("filterByDateMenuItem").Shown && host.Find("filterByNumberMenuItem").Shown && host.Find("filterByTextMenuItem").Shown);
    }

    [Fact]
    public void AnEmptyTextIsABlankAndCountsAsNoText()
    {
        var s = Table();
        s["B13"].Formula = "=\"\"";
        var (menu, host) = Open(s, 1);
        // The ="" result replaces 12, so the list ends 11 and then (Blanks). Since the empty text
        // counts as blank, the text filter submenu stays hidden.
        Assert.EndsWith("11,(Blanks)]", host.Root.ToString());
        Assert.False(host.Find("filterByTextMenuItem").Shown);
    }

    [Fact]
    public async Task UncheckingTwoValuesAndOkFiltersTheColumn()
    {
        var s = Table();
        await Uncheck(s, "pear", "7");
        // pear is in rows 0 and 10 (Kim and Gus) and 7 is in rows 1 and 9 (Bob and Eve), giving
        // "--+++++++--+".
        Assert.Equal("--+++++++--+", Shown(s));
        Assert.Equal(AutoFilterOperator.Values, s.Sheet.AutoFilter.Filters[2].Operator);
        var (menu, host) = Open(s, 2);
        Assert.False(host.Root.IsChecked);
        // When reopened, the root shows a partial selection and is unchecked. Only the two cleared
        // values are unchecked.
        Assert.Equal(new[] { false, false, true }, new[] { "pear", "7", "apple" }.Select(l => Enumerable.Range(0, host.Root.Depth).Select(host.Root.GetChild).First(n => n.Label == l).IsChecked));
    }

    [Fact]
    public async Task TheSecondColumnListsOnlyTheRowsThatPassTheFirstFilter()
    {
        var s = Table();
        await Uncheck(s, "pear", "7");
        var (menu, host) = Open(s, 0);
        // Kim, Bob, Eve and Gus are hidden by column C's filter, so column A lists only the other
        // eight names, sorted.
        Assert.Equal("(Select All)[Ann,Cid,Dan,Fay,Hal,Ida,Jon,Lea]", host.Root.ToString());
    }

    [Fact]
    public async Task SortAToZSortsThroughTheCommandManagerAndRemembersTheSort()
    {
        var s = Table();
        var (menu, host) = Open(s, 0);
        Item sort = host.Find("sortAscendingMenuItem");
        Assert.Equal("&Sort A to Z", sort.Text);
        await menu.HandleCommandAsync(s.Job, sort);
        Assert.Equal("Ann,Bob,Cid,Dan,Eve,Fay,Gus,Hal,Ida,Jon,Kim,Lea", string.Join(",", Enumerable.Range(1, 12).Select(r => s.Sheet.Cells[r, 0].Text)));
        // Whole rows move with the sort: Ann was the fourth name, so B2 now holds 4.
        Assert.Equal(4.0, s["B2"].Value);
        // The sort is recorded under the key of the menu's data range.
        Assert.NotNull(s.Closer.SortHistory().Find(NameValidator.GetRangeKey(menu.DataRange())));
        Assert.True(await s.Commands.UndoAsync(s.Job));
        Assert.Equal("Kim", s["A2"].Value);
    }

    [Fact]
    public async Task GreaterThanOpensTheCustomDialogWhoseConditionFilters()
    {
        var s = Table();
        var (menu, host) = Open(s, 1);
        await menu.HandleCommandAsync(s.Job, host.Find("filterGreaterThanMenuItem"));
        DialogHandle dialog = host.Dialogs.Single();
        Assert.Equal("AutoFilterCustomDialog", dialog.Name);
        var model = (AutoFilterMenu)dialog.Options.Owner;
        Assert.Equal(CustomFilterOperator.GreaterThan, model.DialogFirstCondition());
        // The host's dialog applies the condition completed with the user's "5".
        await model.CommandManager().ExecuteAsync(s.Job, new RangeCommand.AutoFilter(model.FilterRange(), model.FieldIndex(), ">5", null, model.DialogOperator()));
        // ">5" keeps the values 6 to 12, so the first five rows are hidden.
        Assert.Equal("-----+++++++", Shown(s));
        var (again, _) = Open(s, 1);
        // The reopened menu reads the criterion back as the operator and the text "5".
        Assert.Equal(CustomFilterOperator.GreaterThan, again.FirstComparison());
        Assert.Equal("5", again.FirstText());
    }

    [Fact]
    public async Task TopTenKeepsTheTenLargestNumbers()
    {
        var s = Table();
        var (menu, host) = Open(s, 1);
        await menu.HandleCommandAsync(s.Job, host.Find("filterTopItems10MenuItem"));
        // The ten largest of 1 to 12 are 3 to 12, so only the first two rows are hidden.
        Assert.Equal("--++++++++++", Shown(s));
        var (again, _) = Open(s, 1);
        Assert.Equal(10, again.TopItemCount());
    }

    [Fact]
    public async Task ClearFilterShowsEveryRowAgain()
    {
        var s = Table();
        await Uncheck(s, "pear");
        var (menu, host) = Open(s, 2);
        Item clear = host.Find("clearFilterMenuItem");
        // Clear Filter is shown and enabled only because column C already has a filter.
        Assert.True(clear.Shown && clear.Enabled);
        await menu.HandleCommandAsync(s.Job, clear);
        Assert.Equal("++++++++++++", Shown(s));
        Assert.False(s.Sheet.AutoFilter.Filters[2].On);
    }

    [Fact]
    public async Task ClickingTheFlaggedEntryClearsItsFilter()
    {
        var s = Table();
        var (menu, host) = Open(s, 1);
        await menu.HandleCommandAsync(s.Job, host.Find("filterAboveAverageMenuItem"));
        // The mean of 1 to 12 is 6.5, so the rows holding 7 to 12 stay shown.
        Assert.Equal("------++++++", Shown(s));
        var (again, againHost) = Open(s, 1);
        Item flagged = againHost.Find("filterAboveAverageMenuItem");
        // The active entry is marked through Visible, which the fake item stores as Flagged.
        Assert.True(flagged.Flagged);
        await again.HandleCommandAsync(s.Job, flagged);
        Assert.Equal("++++++++++++", Shown(s));
    }

    [Fact]
    public async Task CriteriaReadBackAsWildcardsNonBlankAndLiteralOperators()
    {
        var s = Table();
        // "<5" replaces Fay's 3 in the last row, so there is a value that looks like an operator.
        s["C13"].Value = "<5";
        IRange table = s["A1:C13"];
        await s.Run(new RangeCommand.AutoFilter(table, 2, "=p*", null, AutoFilterOperator.None));
        // "=p*" matches only the two "pear" cells, in rows 0 and 10.
        Assert.Equal("+---------+-", Shown(s));
        var (menu, host) = Open(s, 2);
        Assert.Equal((CustomFilterOperator.BeginsWith, "p"), (menu.FirstComparison(), menu.FirstText()));
        Assert.True(host.Find("filterBeginsWithMenuItem").Flagged);

        await s.Run(new RangeCommand.AutoFilter(table, 2, "<>", null, AutoFilterOperator.None));
        // "<>" hides only the blank in row 4.
        Assert.Equal("++++-+++++++", Shown(s));
        (menu, host) = Open(s, 2);
        Assert.True(menu.IsNonBlankFilter());
        Assert.Equal("(Blanks)", Enumerable.Range(0, host.Root.Depth).Select(host.Root.GetChild).Single(n => !n.IsChecked).Label);

        // A value that starts like an operator is sent escaped and read back as itself; blanks stay left out.
        await Uncheck(s, "pear");
        // Row 4 stays hidden with rows 0 and 10, since the blank is still left out of the values
        // list.
        Assert.Equal("-+++-+++++-+", Shown(s));
        (menu, host) = Open(s, 2);
        Assert.True(Enumerable.Range(0, host.Root.Depth).Select(host.Root.GetChild).Single(n => n.Label == "<5").IsChecked);
    }

    [Fact]
    public async Task UndoingAFilterPutsBackTheOtherColumnsCriteria()
    {
        var s = Table();
        await Uncheck(s, "pear");
        var (menu, host) = Open(s, 1);
        await menu.HandleCommandAsync(s.Job, host.Find("filterTopItems10MenuItem"));
        // Top 10 counts every row in column B, including row 10, which the pear filter hides. So
        // it still hides values 1 and 2, rows 0 and 1, on top of row 10.
        Assert.Equal("--++++++++-+", Shown(s));
        await s.Commands.UndoAsync(s.Job);
        // Undo takes away only the Top 10 filter; pear's rows 0 and 10 stay hidden.
        Assert.Equal("-+++++++++-+", Shown(s));
        Assert.True(s.Sheet.AutoFilter.Filters[2].On && !s.Sheet.AutoFilter.Filters[1].On);
    }

    [Fact]
    public async Task ACellColourFromTheColourFiltersKeepsItsRowsAndIsFlaggedAfter()
    {
        var s = Table();
        s["A3"].Interior.Color = unchecked((int)0xFFFF0000);
        s["A9"].Interior.Color = unchecked((int)0xFFFF0000);
        var (menu, host) = Open(s, 0);
        Item red = host.Find("filterCellColorMenuItem");
        // A colour menu, a colour entry and a default-colour entry appear once cells in the column
        // have a fill.
        Assert.True(host.Find("filterByColorMenuItem").Shown && host.Find("filterCellColorDefaultMenuItem") != null);
        await menu.HandleCommandAsync(s.Job, red);
        // A3 and A9 are Bob's and Dan's rows, 1 and 7; only those stay shown.
        Assert.Equal("-+-----+----", Shown(s));
        var (again, againHost) = Open(s, 0);
        // The reopened menu reads back the same ARGB fill as its filter.
        Assert.Equal(unchecked((int)0xFFFF0000), again.FilterFill().Color.ToArgb());
        Assert.True(againHost.Find("filterCellColorMenuItem").Flagged);
    }
}
