using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using SpreadsheetGear;
using Xunit;

public class ScrollTests
{
    /// <summary>
    /// A window of the views' tests, its view a given number of pixels wide and high at 96 DPI, so
    /// that a row is 20 pixels high and a column 64 wide, showing a sheet with 100 used rows; the
    /// host's bars are 17 pixels thick.
    /// </summary>
    private sealed class Host
    {
        private ViewTests.Host window;

        internal TestSession Session => window.Session;

        internal WorkbookWindow Window => window.Window;

        internal TestViews Views => window.Views;

        internal static async Task<Host> OpenAsync(int width, int height)
        {
            var host = new Host { window = await ViewTests.Host.OpenAsync(width, height) };
            host.Session.Sheet.Cells["A1:A100"].Value = 1.0;
            return host;
        }

        internal ScrollLayoutHost Bars => Window.GetScrollLayout();

        internal IWorksheetWindowInfo Info => Session.Sheet.WindowInfo;

        internal UiJob Job => Session.Job;

        /// <summary>
        /// Lays the bars out on both sides, without the tab box, and paints.
        /// </summary>
        internal Task LayoutAsync()
        {
            Bars.Layout(0.5, 17, 17, false, true, true);
            return window.PaintAsync();
        }

        internal ScrollBarSet.Bar Bar(bool primary, bool vertical) => Bars.ScrollBars().GetBar(primary, vertical);

        internal Task Drag(ScrollAction action, int position) => Bars.RunAsync(Job, null, new ScrollRequest(action, position), true, true);
    }

    private static int[] Range(ScrollBarSet.Bar bar) => new[] { bar.Minimum(), bar.Maximum(), bar.SmallChange(), bar.LargeChange(), bar.Value() };

    [Fact]
    public async Task WorksheetBarsTakeTheirRangesFromTheUsedRangeAndThePanes()
    {
        Host host = await Host.OpenAsync(320, 600);
        await host.LayoutAsync();

        // 100 used rows, 30 shown: the range ends at row 99 and a page is 30 rows.
        Assert.Equal(new[] { 0, 99, 1, 30, 0 }, Range(host.Bar(true, true)));
        Assert.Equal((320, 0, 17, 600), Bounds(host.Bar(true, true)));
        // One used column, 5 shown: the range still reaches column 8, and a page is 5 columns.
        Assert.Equal(new[] { 0, 8, 1, 5, 0 }, Range(host.Bar(true, false)));
        Assert.False(host.Bar(false, true).Visible());
    }

    private static (int, int, int, int) Bounds(ScrollBarSet.Bar bar) => (bar.Bounds().Left(), bar.Bounds().Top(), bar.Bounds().Width(), bar.Bounds().Height());

    [Fact]
    public async Task SplitOrFrozenViewGetsSeparateBars()
    {
        Host host = await Host.OpenAsync(320, 600);
        host.Info.SplitRows = 10;
        await host.LayoutAsync();

        // Split: the top 10 rows and the rest each have a bar, sharing the side.
        Assert.True(host.Bar(true, true).Shared());
        Assert.Equal((320, 0, 17, 200), Bounds(host.Bar(true, true)));
        Assert.Equal((320, 201, 17, 399), Bounds(host.Bar(false, true)));
        Assert.Equal(new[] { 0, 99, 1, 10, 0 }, Range(host.Bar(true, true)));
        Assert.Equal(new[] { 0, 99, 1, 20, 10 }, Range(host.Bar(false, true)));

        host.Info.FreezePanes = true;
        await host.LayoutAsync();
        // Frozen: only the rows below scroll, with one bar down the whole side that cannot go back
        // into the frozen rows.
        Assert.False(host.Bar(true, true).Visible());
        Assert.Equal((320, 0, 17, 600), Bounds(host.Bar(false, true)));
        Assert.Equal(new[] { 10, 99, 1, 20, 10 }, Range(host.Bar(false, true)));
    }

    [Fact]
    public async Task ThumbDragScrollsTheViewAndCommitsOnEndScroll()
    {
        Host host = await Host.OpenAsync(320, 600);
        host.Session.Sheet.Cells["A41:A42"].EntireRow.Hidden = true;
        await host.LayoutAsync();

        // Row 40 is hidden: the view goes on to the next row shown.
        await host.Drag(ScrollAction.ThumbTrack, 40);
        Assert.Equal(42, host.Info.ScrollRow);
        Assert.True(host.Views.GetOptions().Has(InvalidateFlags.Scroll));
        Assert.Equal(42, host.Bar(true, true).Value());

        // While the thumb is dragged the bars hold still; past the end, the view stops at the last row.
        await host.Drag(ScrollAction.ThumbTrack, 500);
        Assert.Equal(99, host.Info.ScrollRow);
        Assert.Equal(42, host.Bar(true, true).Value());
        Assert.True(host.Bars.IsActive());

        await host.Drag(ScrollAction.EndScroll, 500);
        Assert.Equal(99, host.Bar(true, true).Value());
        Assert.False(host.Bars.IsActive());
    }

    [Fact]
    public async Task PageScrollMovesTheFirstRowByAPage()
    {
        Host host = await Host.OpenAsync(320, 600);
        await host.LayoutAsync();

        Assert.True(await host.Bars.ApplyAsync(host.Job, true, RefreshMode.Forward, true, 1));
        Assert.Equal(30, host.Info.ScrollRow);
        Assert.Equal(30, host.Bar(true, true).Value());
        Assert.True(await host.Bars.ApplyAsync(host.Job, false, RefreshMode.Forward, true, 1));
        Assert.Equal(5, host.Info.ScrollColumn);

        Assert.True(await host.Bars.ApplyAsync(host.Job, true, RefreshMode.Backward, true, 2));
        Assert.Equal(0, host.Info.ScrollRow);
        Assert.False(await host.Bars.ApplyAsync(host.Job, true, RefreshMode.Backward, true, 1));
    }

    [Fact]
    public async Task AFrozenPaneKeepsItsRowWhileAnotherSheetIsShown()
    {
        Host host = await Host.OpenAsync(320, 300);
        host.Info.SplitRows = 5;
        host.Info.FreezePanes = true;
        await host.LayoutAsync();
        Assert.True(await host.Bars.ApplyAsync(host.Job, true, RefreshMode.Forward, true, 1));
        await host.LayoutAsync();
        Assert.Equal(15, host.Bar(false, true).Value());

        // Sheet2 is shown, then Sheet1 again.
        foreach (ISheet sheet in new ISheet[] { host.Session.Workbook.Worksheets.Add(), host.Session.Sheet })
        {
            sheet.Select();
            await host.Window.RunJobsAsync();
            await host.LayoutAsync();
        }
        Assert.Equal(15, host.Bar(false, true).Value());
    }

    [Fact]
    public async Task EmptyViewHasFixedBarsAndDoesNotScroll()
    {
        Host host = await Host.OpenAsync(320, 600);
        ((StreamingWorkbook)host.Session.Workbook).AddSheet(SheetType.DialogSheet).Select();
        await host.Window.RunJobsAsync();
        Assert.IsType<TestPlaceholder>(host.Views.GetActiveTarget());
        await host.LayoutAsync();

        Assert.Equal(new[] { 0, 9, 1, 10, 0 }, Range(host.Bar(true, true)));
        Assert.Equal(new[] { 0, 9, 1, 10, 0 }, Range(host.Bar(true, false)));
        Assert.Equal((320, 0, 17, 600), Bounds(host.Bar(true, true)));
        Assert.False(await host.Bars.ApplyAsync(host.Job, true, RefreshMode.Forward, true, 1));
        Assert.False(await host.Bars.ActiveLayout().ScrollByAsync(host.Job, true, true, RefreshMode.Forward, false, 1, true, true));
    }

    [Fact]
    public void SaveFilterIndexesAndFileNamesMapToFormats()
    {
        FileFormat[] formats = { FileFormat.OpenXMLWorkbook, FileFormat.OpenXMLWorkbookMacroEnabled, FileFormat.Excel8, FileFormat.UnicodeText, FileFormat.CSV };
        // The filters of the save dialog, in order: .xlsx, .xlsm, .xls, .txt, .csv.
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, formats.Select(UiUtility.GetFilterIndex));
        Assert.Equal(formats, new[] { 1, 2, 3, 4, 5 }.Select(UiUtility.GetFileFormat));

        Assert.Equal(FileFormat.CSV, UiUtility.GetFileFormat("a.xlsx.CSV", out string name));
        Assert.Equal("a.xlsx.CSV", name);
        Assert.Equal(FileFormat.OpenXMLWorkbook, UiUtility.GetFileFormat("Book1", out name));
        Assert.Equal("Book1.xlsx", name);
    }

    [Fact]
    public void FilterTextsParseBackAndHelpersHoldTheirBounds()
    {
        Assert.Equal(UiUtility.FilterOperators.Length, UiUtility.GetOperatorTexts(UiUtility.FilterOperators).Distinct().Count());
        foreach (CustomFilterOperator filterOperator in UiUtility.FilterOperators)
            Assert.Equal(filterOperator, UiUtility.ParseOperator(UiUtility.GetOperatorText(filterOperator)));
        Assert.Equal(CustomFilterOperator.None2, UiUtility.ParseOperator(" "));
        Assert.Equal(CustomFilterOperator.EqualTo, UiUtility.ParseOperator("Is about"));

        foreach (DynamicFilterCriteria criteria in UiUtility.DynamicFilters)
            Assert.Equal(criteria, UiUtility.ParseDynamicFilter(UiUtility.GetDynamicFilterText(criteria)));
        Assert.Equal("Year To Date", UiUtility.GetDynamicFilterText(DynamicFilterCriteria.YearToDate));
        Assert.Equal("Quarter 3", UiUtility.GetDynamicFilterText(DynamicFilterCriteria.AllDatesInPeriodQuarter3));
        Assert.DoesNotContain(DynamicFilterCriteria.AboveAverage, UiUtility.DynamicFilters);

        Assert.Equal("abc...", UiUtility.Truncate("abcdefghij", 6));
        Assert.Equal("abcdef", UiUtility.Truncate("abcdef", 6));
        Assert.Equal(new[] { 0, 5, 9 }, new[] { -3, 5, 12 }.Select(value => UiUtility.Clamp(0, value, 9)));

        Assert.Throws<LicenseException>(UiUtility.VerifyLicense);
    }
}

/// <summary>
/// The host's pane layout: it has no pane controls to size in the tests.
/// </summary>
internal sealed class TestPaneLayout : SheetScrollLayout.PaneLayoutBase
{
    internal TestPaneLayout(ScrollLayoutHost host) : base(host) { }
    internal override void UpdatePanes(bool layout) { }
    internal override void ApplyPaneSizes(PixelRect size, PixelRect position) { }
}
