/*
 * Tests chart commands, run through the session on a chart built by ChartAsync. After each command
 * they check the chart model, and in the last two tests they check which chart parts a painted
 * window is told to redraw. ChartAsync fills A1:C4 with three months and two measures, charts it
 * by columns and selects the chart. The font, line, alignment and number-format targets are given
 * only s.Closer and an element id, not the chart, and the tests check that they change this
 * selected chart. Most commands are set up through setters or a settings object returned by
 * CreateCommand before they are run.
 */
using System;
using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Charts;
using SpreadsheetGear.Commands;
using Xunit;

public class ChartCommandTests
{
    /// <summary>
    /// The literal is above int.MaxValue, so the cast to int must be unchecked.
    /// </summary>
    const int Red = unchecked((int)0xFFFF0000);

    // A sheet with months down and two measures across, charted by columns, the chart selected.
    static async Task<(TestSession, IChart)> ChartAsync(TestSession s = null)
    {
        s = s ?? new TestSession();
        // The window is used at the end to select the new chart's shape.
        CellFormat window = await s.Closer.GetWindowAsync(s.Job, s.Workbook, true);
        s["B1"].Value = "Sales";
        s["C1"].Value = "Cost";
        string[] months = { "Jan", "Feb", "Mar" };
        for (int i = 0; i < 3; i++)
        {
            s.Sheet.Cells[i + 1, 0].Value = months[i];
            // Sales are 10, 20 and 30; Cost is 4, 8 and 12.
            s.Sheet.Cells[i + 1, 1].Value = 10.0 * (i + 1);
            s.Sheet.Cells[i + 1, 2].Value = 4.0 * (i + 1);
        }
        IChart chart = s.Sheet.Shapes.AddChart(10, 10, 300, 200).Chart;
        // By columns, B and C become the two series, named from row 1, with the months as
        // categories. So series 0 takes its values from B2:B4.
        chart.SetSourceData(s["A1:C4"], SpreadsheetGear.Charts.RowCol.Columns);
        window.SelectShapes(s.Sheet.Shapes.Range(0));
        return (s, chart);
    }

    [Fact]
    public async Task AddASeriesAndDeleteItAfterTheQuestion()
    {
        var (s, chart) = await ChartAsync();
        Assert.True(await s.Run(new ChartCommand.AddSeriesCommand(chart)));
        Assert.Equal(3, chart.SeriesCollection.Count);
        // The added series is the third and gets the default name Series3.
        Assert.Equal("Series3", chart.SeriesCollection[2].Name);

        var delete = new ChartCommand.DeleteSeriesCommand(chart, chart.SeriesCollection[0]);
        s.Dialogs.Answers.Enqueue(MessageResult.Cancel);
        // A Cancel answer leaves the chart as it was but still shows the question once. The Ok
        // answer that follows deletes Sales, so Cost moves to index 0.
        Assert.False(await delete.ConfirmDeleteAsync(s.Job));
        Assert.Equal("This series will be permanently deleted from the chart.", Assert.Single(s.Dialogs.Shown));
        Assert.Equal(3, chart.SeriesCollection.Count);
        s.Dialogs.Answers.Enqueue(MessageResult.Ok);
        Assert.True(await delete.ConfirmDeleteAsync(s.Job));
        Assert.Equal("Cost", chart.SeriesCollection[0].Name);
        Assert.Equal(2, chart.SeriesCollection.Count);
    }

    [Fact]
    public async Task AddATrendline()
    {
        var (s, chart) = await ChartAsync();
        ISeries series = chart.SeriesCollection[1];
        Assert.True(await s.Run(new ChartCommand.AddTrendlineCommand(chart, series)));
        Assert.Equal(1, series.Trendlines.Count);
        Assert.Equal(TrendlineType.Linear, series.Trendlines[0].Type);
    }

    [Fact]
    public async Task SetTheChartTypeOfTheChartAndOfOneSeries()
    {
        var (s, chart) = await ChartAsync();
        var ofChart = new ChartTypeSelection.Target.ChartTypeOfChartTarget(s.Closer);
        Assert.True(await s.Run(ofChart.CreateCommand(ChartType.Line)));
        Assert.Equal(ChartType.Line, ofChart.GetChartType());
        // Setting the chart's type changes the type of every series too.
        Assert.Equal(ChartType.Line, chart.SeriesCollection[1].ChartType);

        var ofSeries = new ChartTypeSelection.Target.SeriesChartTypeTarget(s.Closer, chart.SeriesCollection[1]);
        Assert.True(await s.Run(ofSeries.CreateCommand(ChartType.ColumnClustered)));
        Assert.Equal(ChartType.ColumnClustered, ofSeries.GetChartType());
        // Changing one series puts it in a second chart group, and the chart's own type stays
        // Line.
        Assert.Equal(ChartType.Line, chart.ChartType);
        Assert.Equal(2, chart.ChartGroups.Count);
    }

    [Fact]
    public async Task ChangeTheDataSource()
    {
        var (s, chart) = await ChartAsync();
        Assert.Equal("=Sheet1!$B$2:$B$4", chart.SeriesCollection[0].Values);
        Assert.True(await s.Run(new ChartCommand.ChartDataSourceCommand(chart, s["A1:C4"], SpreadsheetGear.Charts.RowCol.Rows)));
        Assert.Equal(3, chart.SeriesCollection.Count);
        ISeries feb = chart.SeriesCollection[1];
        Assert.Equal("Feb", feb.Name);
        // By rows, each month becomes a series: Feb is row 3, with values across B3:C3 and
        // categories from the header row, B1:C1.
        Assert.Equal("=Sheet1!$B$3:$C$3", feb.Values);
        Assert.Equal("=Sheet1!$B$1:$C$1", feb.XValues);
    }

    [Fact]
    public async Task SetTheChartTitleAndTheLegendPosition()
    {
        var (s, chart) = await ChartAsync();
        Assert.True(await s.Run(new ChartCommand.ChartTitleCommand(chart, "Results")));
        Assert.True(chart.HasTitle);
        Assert.Equal("Results", chart.ChartTitle.Text);
        Assert.True(await s.Run(new ChartCommand.LegendPositionCommand(chart, LegendPosition.Bottom, true)));
        Assert.True(chart.HasLegend);
        Assert.Equal(LegendPosition.Bottom, chart.Legend.Position);

        // An empty title removes the title.
        Assert.True(await s.Run(new ChartCommand.ChartTitleCommand(chart, "")));
        Assert.False(chart.HasTitle);
    }

    [Fact]
    public async Task SetAnAxisScaleCrossingAndGridlines()
    {
        var (s, chart) = await ChartAsync();
        IAxis values = chart.Axes[AxisType.Value];
        var scale = new ChartCommand.AxisValueScaleCommand(chart, values);
        scale.SetMinimumScale(1, false);
        scale.SetMaximumScale(1000, false);
        scale.SetScaleType(ScaleType.Logarithmic, 2);
        Assert.True(await s.Run(scale));
        // The scale is logarithmic to base 2, with fixed limits of 1 and 1000.
        Assert.Equal((1.0, 1000.0, 2.0, ScaleType.Logarithmic), (values.MinimumScale, values.MaximumScale, values.LogBase, values.ScaleType));
        Assert.False(values.MinimumScaleIsAuto || values.MaximumScaleIsAuto);
        // The major unit was not set, so it stays automatic.
        Assert.True(values.MajorUnitIsAuto);

        IAxis categories = chart.Axes[AxisType.Category];
        Assert.True(await s.Run(new ChartCommand.AxisCrossesCommand(chart, categories, AxisCrosses.Custom, 5)));
        Assert.Equal((AxisCrosses.Custom, 5.0), (categories.Crosses, categories.CrossesAt));

        Assert.True(await s.Run(new ChartCommand.AxisGridlinesCommand(chart, AxisGroup.Primary, AxisType.Value, false, true, false)));
        Assert.True(values.HasMajorGridlines);
        // After this command the value axis has major gridlines, while the primary value axis
        // itself is reported as absent.
        Assert.False(chart.HasAxis[AxisType.Value, AxisGroup.Primary]);
    }

    [Fact]
    public async Task SetTheGapAndOverlapOfAChartGroup()
    {
        var (s, chart) = await ChartAsync();
        IChartGroup group = chart.ChartGroups[0];
        var options = new ChartCommand.ChartGroupOptionsCommand(group);
        options.SetGapWidth(50);
        options.SetOverlap(-20);
        Assert.True(await s.Run(options));
        // The first slice angle was not set and reads 0.
        Assert.Equal((50.0, -20.0, 0.0), (group.GapWidth, group.Overlap, group.FirstSliceAngle));
    }

    [Fact]
    public async Task FormatASeriesFillTheTitleFontAndAnAxisLine()
    {
        var (s, chart) = await ChartAsync();
        IChartFormat format = chart.SeriesCollection[0].Format;
        // The automatic fill colour is recorded first, so the Clear below can be checked against
        // it.
        int automatic = format.Fill.ForeColor.Argb;
        var fill = new ChartCommand.ChartFormatFillCommand(chart, format);
        fill.GetState().SetSolid(FillFlags.Color, new ColorValue(Red), 0);
        Assert.True(await s.Run(fill));
        Assert.Equal(Red, format.Fill.ForeColor.Argb);
        fill = new ChartCommand.ChartFormatFillCommand(chart, format);
        fill.GetState().Clear();
        Assert.True(await s.Run(fill));
        Assert.Equal(automatic, format.Fill.ForeColor.Argb);

        // The title must exist before its font can be made bold.
        await s.Run(new ChartCommand.ChartTitleCommand(chart, "Results"));
        new FontFormatting.FontTarget.ChartFontTarget(s.Closer, ChartElementId.ChartTitle).CreateCommand(out Command font, out FontFormatting.FontChanges changes);
        changes.SetBold(true);
        Assert.True(await s.Run(font));
        Assert.True(chart.ChartTitle.Font.Bold);

        var source = new LineFormatting.Source.ChartLineFormatSource(s.Closer, ChartElementId.ValueAxis);
        source.CreateCommand(out Command line, out LineFormatting.Options options);
        options.SetLine(LineChanges.Weight, new ColorValue(Red), SpreadsheetGear.Shapes.LineDashStyle.Solid, 0, 2.25);
        Assert.True(await s.Run(line));
        Assert.Equal(2.25, chart.Axes[AxisType.Value].Format.Line.Weight);
        source.CreateCommand(out line, out options);
        options.MarkVisible();
        Assert.True(await s.Run(line));
        // A fresh command that only marks the line visible leaves the weight at 0.75 rather than
        // keeping 2.25.
        Assert.Equal(0.75, chart.Axes[AxisType.Value].Format.Line.Weight);
    }

    [Fact]
    public async Task TurnAndNumberFormatTheAxisLabels()
    {
        var (s, chart) = await ChartAsync();
        new FormatAlignment.Target.ChartAlignmentTarget(s.Closer, ChartElementId.ValueAxis).CreateCommand(out Command turn, out FormatAlignment.Settings settings);
        settings.SetOrientation(45);
        Assert.True(await s.Run(turn));
        ITickLabels labels = chart.Axes[AxisType.Value].TickLabels;
        Assert.Equal(45, labels.Orientation);

        new NumberFormatting.Source.ChartNumberFormatSource(s.Closer, ChartElementId.ValueAxis).CreateCommand(out Command number, out NumberFormatting.Options options);
        options.SetFormatCode("0.0%");
        options.SetLinkedToSource(false);
        Assert.True(await s.Run(number));
        // The format code is stored, and the labels are no longer linked to the source cells'
        // format.
        Assert.Equal(("0.0%", false), (labels.NumberFormat, labels.NumberFormatLinked));
    }

    [Fact]
    public async Task EachChangeInvalidatesThePartsOfTheChartItChanges()
    {
        ViewTests.Host window = await ViewTests.Host.OpenAsync();
        var (s, chart) = await ChartAsync(window.Session);
        Command TitleFont()
        {
            new FontFormatting.FontTarget.ChartFontTarget(s.Closer, ChartElementId.ChartTitle).CreateCommand(out Command font, out FontFormatting.FontChanges changes);
            changes.SetBold(true);
            return font;
        }
        Command SeriesFill()
        {
            var fill = new ChartCommand.ChartFormatFillCommand(chart, chart.SeriesCollection[0].Format);
            fill.GetState().SetSolid(FillFlags.Color, new ColorValue(Red), 0);
            return fill;
        }
        // Each command is built by a function just before it runs, so it sees the chart as the
        // earlier steps left it, e.g. the trendline goes on series 0 after a third series was
        // added.
        var steps = new (Func<Command> Command, ChartParts Parts)[]
        {
            (() => new ChartCommand.AddSeriesCommand(chart), ChartParts.Series),
            (() => new ChartCommand.AddTrendlineCommand(chart, chart.SeriesCollection[0]), ChartParts.Series),
            (() => new ChartTypeSelection.Target.ChartTypeOfChartTarget(s.Closer).CreateCommand(ChartType.Line), ChartParts.All),
            (() => new ChartCommand.ChartTitleCommand(chart, "Results"), ChartParts.Title),
            (TitleFont, ChartParts.Title),
            (() => new ChartCommand.LegendPositionCommand(chart, LegendPosition.Bottom, true), ChartParts.Legend),
            (() => new ChartCommand.AxisGridlinesCommand(chart, AxisGroup.Primary, AxisType.Value, true, true, false), ChartParts.Axes),
            (SeriesFill, ChartParts.Series | ChartParts.DataLabels),
        };
        foreach (var step in steps)
        {
            // Painting before each step lets the parts read after it belong to that step alone,
            // which the exact per-step comparison needs.
            await window.PaintAsync();
            Assert.True(await s.Run(step.Command()));
            Assert.Equal(step.Parts, window.Options.GetChartParts());
        }
    }

    [Fact]
    public async Task GroupOptionsDataOptionsAndErrorBarsInvalidateTheChart()
    {
        ViewTests.Host window = await ViewTests.Host.OpenAsync();
        var (s, chart) = await ChartAsync(window.Session);
        var options = new ChartCommand.ChartGroupOptionsCommand(chart.ChartGroups[0]);
        options.SetGapWidth(40);
        // These commands are built before any step runs, and the gap width is set before the group
        // options command is run.
        var steps = new (Command Command, ChartParts Parts)[]
        {
            (options, ChartParts.Series | ChartParts.PlotArea | ChartParts.ChartArea),
            (new ChartCommand.ChartDataOptionsCommand(chart, DisplayBlanksAs.Zero, false), ChartParts.Series),
            (new ChartCommand.FormatErrorBarsCommand(chart, chart.SeriesCollection[0], ErrorBarDirection.Y, ErrorBarInclude.Both, ErrorBarType.FixedValue, EndStyleCap.Cap, 2, null, null), ChartParts.Series | ChartParts.DataLabels),
        };
        foreach (var step in steps)
        {
            await window.PaintAsync();
            Assert.True(await s.Run(step.Command));
            Assert.Equal(step.Parts, window.Options.GetChartParts());
        }
    }
}
