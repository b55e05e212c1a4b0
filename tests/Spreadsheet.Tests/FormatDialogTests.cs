/*
 * Tests exercise the format dialogs' models the way a dialog does. Each test selects cells, a
 * shape or a chart element in a shared Sheet fixture, then builds a target or source model over
 * the workbook closer. It asks whether that model can apply, gets a command together with its
 * settings object, fills in the settings, runs the command, and reads the result back from the
 * sheet or the model. A model built once keeps following the current selection, so selecting
 * something else later changes what it reports. The font, fill, interior, alignment, border,
 * number format, line, hyperlink and validation models are each covered.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Charts;
using SpreadsheetGear.Commands;
using SpreadsheetGear.Shapes;
using Xunit;

/// <summary>
/// The format dialogs' models as a dialog uses them: a target for the selection, its command and settings, the
/// settings filled in, the command run through the command manager, the result read back.
/// </summary>
public class FormatDialogTests
{
    /// <summary>
    /// The colors are ARGB values whose top bit is set, so unchecked lets them be stored as int
    /// constants.
    /// </summary>
    const int Red = unchecked((int)0xFFFF0000), Blue = unchecked((int)0xFF0000FF);
    /// <summary>
    /// Shape indices in the order CreateAsync adds them, used with Shape(index) and Select(index).
    /// </summary>
    const int Rectangle = 0, TextBox = 1, Line = 2, ChartShape = 3;

    // A sheet with a rectangle, a text box, a line and a chart of A1:C4 (two series), in its window.
    sealed class Sheet
    {
        /// <summary>
        /// Each test builds its own session, so no state is shared between tests.
        /// </summary>
        internal readonly TestSession S = new TestSession();
        internal WorkbookWindow Window;
        internal IChart Chart;

        internal static async Task<Sheet> CreateAsync()
        {
            var f = new Sheet();
            // The window must exist before shapes are added, because selection calls go through
            // it.
            f.Window = await f.S.Closer.GetWindowAsync(f.S.Job, f.S.Workbook, true);
            IShapes shapes = f.S.Sheet.Shapes;
            shapes.AddShape(AutoShapeType.Rectangle, 0, 0, 50, 50);
            shapes.AddTextBox(60, 0, 50, 50);
            shapes.AddLine(0, 60, 50, 90);
            // Cells is zero-based, so this fills A2:C4. For example, row 2 gives A3 = "Month2", B3
            // = 20 and C3 = 8, and row 0 stays empty as the header.
            for (int row = 1; row < 4; row++)
            {
                f.S.Sheet.Cells[row, 0].Value = "Month" + row;
                f.S.Sheet.Cells[row, 1].Value = 10.0 * row;
                f.S.Sheet.Cells[row, 2].Value = 4.0 * row;
            }
            f.Chart = shapes.AddChart(100, 100, 300, 200).Chart;
            // Plotting A1:C4 by columns makes B and C the two series, SeriesCollection[0] and [1].
            f.Chart.SetSourceData(f.S["A1:C4"], SpreadsheetGear.Charts.RowCol.Columns);
            return f;
        }

        internal WorkbookCloser Closer => S.Closer;
        internal IShapeRange Shape(int index) => S.Sheet.Shapes.Range(index);
        /// <summary>
        /// Selects cells through the window, as a dialog's host would, rather than by setting the
        /// range directly.
        /// </summary>
        internal Task Cells(string address) => Window.SelectAsync(S.Job, S[address], false, false, false);
        /// <summary>
        /// Selecting a shape replaces any cell selection, which is how tests make cell targets lose
        /// their target.
        /// </summary>
        internal void Select(int shape) => Window.SelectShapes(Shape(shape));
        /// <summary>
        /// Returns the first condition on A1:B2 or adds a value-greater-than-1 condition, so
        /// repeated calls all return the same condition.
        /// </summary>
        internal IFormatCondition Condition() => S["A1:B2"].FormatConditions.Count > 0 ? S["A1:B2"].FormatConditions[0]
            : S["A1:B2"].FormatConditions.Add(FormatConditionType.CellValue, FormatConditionOperator.Greater, "1", null);
    }

    [Fact]
    public async Task FontOfSelectedCellsAndOfAConditionalFormat()
    {
        Sheet f = await Sheet.CreateAsync();
        await f.Cells("A1:B2");
        var cells = new FontFormatting.FontTarget.CellFontTarget(f.Closer);
        Assert.True(cells.HasTarget() && cells.CanApply());
        // Cell fonts offer double-accounting underline, but conditional formats do not.
        Assert.Contains(UnderlineStyle.DoubleAccounting, cells.GetUnderlineStyles());
        // With only cells selected, the shape and chart-legend font targets have nothing to act
        // on.
        Assert.False(new FontFormatting.FontTarget.ShapeFontTarget(f.Closer).HasTarget() || new FontFormatting.FontTarget.ChartFontTarget(f.Closer, ChartElementId.Legend).HasTarget());
        // The command and the changes are paired, and only the fields set on the changes are
        // applied when the command runs.
        cells.CreateCommand(out Command command, out FontFormatting.FontChanges changes);
        changes.SetName("Arial");
        changes.SetSize(14);
        changes.SetColor(new ColorValue(Red));
        Assert.True(await f.S.Run(command));
        IFont font = f.S["B2"].Font;
        Assert.Equal(("Arial", 14.0, Red, false), (font.Name, font.Size, font.Color, font.Bold));

        var condition = new FontFormatting.FontTarget.ConditionFontTarget(f.Closer, f.Condition());
        Assert.True(condition.HasTarget() && condition.CanApply());
        // Conditional-format fonts allow neither a name nor a size.
        Assert.False(condition.AllowsFontName() || condition.AllowsFontSize());
        Assert.DoesNotContain(UnderlineStyle.DoubleAccounting, condition.GetUnderlineStyles());
        condition.CreateCommand(out command, out changes);
        changes.SetStrikethrough(true);
        changes.SetUnderline(UnderlineStyle.Single);
        Assert.True(await f.S.Run(command));
        // Italic was not set, so it stays false while strikethrough and underline apply.
        Assert.Equal((true, UnderlineStyle.Single, false), (f.Condition().Font.Strikethrough, f.Condition().Font.Underline, f.Condition().Font.Italic));

        f.Select(Rectangle);
        // After a shape is selected, the cell and condition targets built earlier report no target
        // and cannot apply.
        Assert.False(cells.HasTarget() || cells.CanApply() || condition.CanApply());
        // A condition target built over null has no target.
        Assert.False(new FontFormatting.FontTarget.ConditionFontTarget(f.Closer, null).HasTarget());
    }

    [Fact]
    public async Task FillOfAShapeAndOfAChartElement()
    {
        Sheet f = await Sheet.CreateAsync();
        f.Select(Rectangle);
        var shape = new FillFormatting.FillTarget.ShapeFillTarget(f.Closer);
        Assert.True(shape.HasTarget() && shape.CanApply() && shape.SupportsFillEffects());
        shape.CreateCommand(out Command command, out FillFormatting.FillChanges fill);
        // Only the transparency flag is passed, so transparency becomes 0.4 but the fore color is
        // not set to red.
        fill.SetSolid(FillFlags.Transparency, new ColorValue(Red), 0.4);
        Assert.True(await f.S.Run(command));
        Assert.Equal((FillType.Solid, 0.4, unchecked((int)0xFFFFFFFF)), (f.Shape(Rectangle).Fill.Type, f.Shape(Rectangle).Fill.Transparency, f.Shape(Rectangle).Fill.ForeColor.Argb));

        shape.CreateCommand(out command, out fill);
        fill.SetGradient(GradientChange.Preset, PresetGradientType.Fire);
        await f.S.Run(command);
        shape.CreateCommand(out command, out fill);
        // Inserts a blue stop at index 1 and position 0.2. The color and position flags are what
        // make those values apply.
        fill.SetGradientStop(GradientChange.InsertStop, FillFlags.Color | FillFlags.Position, 1, 0.2, new ColorValue(Blue), 0);
        await f.S.Run(command);
        shape.GetFill(out IFillFormat current, out bool automatic, out bool defined);
        // The preset's stops plus the inserted one make five, and the fill reports defined but not
        // automatic.
        Assert.Equal((FillType.Gradient, 5, Blue, 0.2f, false, true), (current.Type, current.GradientStops.Count, current.GradientStops[1].Color.Argb, current.GradientStops[1].Position, automatic, defined));

        f.Select(ChartShape);
        var title = new FillFormatting.FillTarget.ChartFillTarget(f.Closer, ChartElementId.ChartTitle);
        // The chart has no title yet, so the title target is empty, and the shape target loses its
        // rectangle once the chart is selected.
        Assert.False(title.HasTarget() || title.CanApply() || shape.HasTarget());
        f.Chart.HasTitle = true;
        Assert.True(title.HasTarget() && title.CanApply() && title.SupportsFillEffects());
        title.CreateCommand(out command, out fill);
        // Replaces the whole gradient with two stops, the second blue at position 1 with 0.5
        // transparency.
        fill.SetGradient(GradientChange.Whole, GradientData.GradientType.Linear, GradientData.GradientStyle.Vertical, 90, new List<GradientData.GradientStop> { new GradientData.GradientStop(0, new ColorValue(Red), 0), new GradientData.GradientStop(1, new ColorValue(Blue), 0.5) });
        Assert.True(await f.S.Run(command));
        title.GetFill(out current, out automatic, out defined);
        Assert.Equal((FillType.Gradient, 2, 0.5f, true), (current.Type, current.GradientStops.Count, current.GradientStops[1].Transparency, automatic));
        title.CreateCommand(out command, out fill);
        // Clearing the fill leaves the title's fill invisible.
        fill.Clear();
        await f.S.Run(command);
        Assert.False(f.Chart.ChartTitle.Format.Fill.Visible);

        f.Select(Line);
        // The line selection gives the shape fill target no target.
        Assert.False(shape.HasTarget());
        await f.Cells("A1");
        Assert.False(title.HasTarget() || shape.CanApply());
    }

    /// <summary>
    /// The interior model sets the cell pattern and color, and a condition gets only a color.
    /// </summary>
    [Fact]
    public async Task InteriorOfCellsAndOfAConditionalFormat()
    {
        Sheet f = await Sheet.CreateAsync();
        await f.Cells("B2:C3");
        var cells = new InteriorFormatting.InteriorTarget.CellInteriorTarget(f.Closer);
        Assert.True(cells.HasTarget() && cells.CanApply());
        cells.CreateCommand(out Command command, out InteriorChanges interior);
        interior.SetPattern(Pattern.Gray25);
        interior.SetColor(Red);
        Assert.True(await f.S.Run(command));
        // The target's GetInterior reads back the color just applied to the selection.
        Assert.Equal((Pattern.Gray25, Red), (f.S["C3"].Interior.Pattern, cells.GetInterior().Color));

        var condition = new InteriorFormatting.InteriorTarget.ConditionInteriorTarget(f.Closer, f.Condition());
        await f.Cells("A1:B2");
        condition.CreateCommand(out command, out interior);
        interior.SetColor(Blue);
        Assert.True(await f.S.Run(command));
        // A condition given only a color keeps no pattern.
        Assert.Equal((Blue, Pattern.None), (f.Condition().Interior.Color, f.Condition().Interior.Pattern));

        f.Select(TextBox);
        Assert.False(cells.HasTarget() || cells.CanApply() || condition.CanApply());
        // A condition interior target built over null has no target.
        Assert.False(new InteriorFormatting.InteriorTarget.ConditionInteriorTarget(f.Closer, null).HasTarget());
    }

    [Fact]
    public async Task AlignmentOfCellsOfAShapesTextAndOfAChartTitle()
    {
        Sheet f = await Sheet.CreateAsync();
        await f.Cells("E1:F1");
        var cells = new FormatAlignment.Target.RangeAlignmentTarget(f.Closer);
        // A two-cell range can be merged, and five vertical alignments are offered.
        Assert.True(cells.IsAvailable() && cells.CanEdit() && cells.SupportsMergeCells());
        Assert.Contains(HAlign.CenterAcrossSelection, cells.GetAllowedHorizontalAlignments());
        Assert.Equal(5, cells.GetAllowedVerticalAlignments().Length);
        cells.CreateCommand(out Command command, out FormatAlignment.Settings settings);
        settings.SetMerge(true);
        settings.SetWrapText(true);
        settings.SetOrientation(45);
        settings.SetVerticalAlignment(VAlign.Top);
        Assert.True(await f.S.Run(command));
        // Merging E1:F1 makes F1 report merged, and the getters read every applied setting back
        // from the selection.
        Assert.Equal((true, true, true, 45, VAlign.Top), (f.S["F1"].MergeCells, cells.GetMergeCells(), cells.GetWrapText(), cells.GetOrientation(), cells.GetVerticalAlignment()));

        f.Select(TextBox);
        var text = new FormatAlignment.Target.ShapeAlignmentTarget(f.Closer);
        Assert.False(cells.IsAvailable() || cells.CanEdit());
        Assert.True(text.IsAvailable() && text.CanEdit() && text.SupportsAutoSize() && text.SupportsOrientation());
        // Shape text offers no General horizontal alignment.
        Assert.DoesNotContain(HAlign.General, text.GetAllowedHorizontalAlignments());
        text.CreateCommand(out command, out settings);
        settings.SetVerticalAlignment(VAlign.Bottom);
        settings.SetShrinkToFit(true);
        Assert.True(await f.S.Run(command));
        // Shrink-to-fit on shape text is read back as auto-size.
        Assert.Equal((VAlign.Bottom, true), (text.GetVerticalAlignment(), text.GetAutoSize()));
        f.Select(Rectangle);
        // The rectangle, unlike the text box, supports neither auto-size nor orientation.
        Assert.False(text.SupportsAutoSize() || text.SupportsOrientation());

        f.Select(ChartShape);
        var title = new FormatAlignment.Target.ChartAlignmentTarget(f.Closer, ChartElementId.ChartTitle);
        // Without a title the title target is unavailable, and the shape target lost its text box
        // when the chart was selected.
        Assert.False(title.IsAvailable() || text.IsAvailable());
        f.Chart.HasTitle = true;
        Assert.True(title.IsAvailable() && title.CanEdit());
        title.CreateCommand(out command, out settings);
        settings.SetOrientation(-90);
        Assert.True(await f.S.Run(command));
        Assert.Equal((-90, -90), (f.Chart.ChartTitle.Orientation, title.GetOrientation()));
        // The legend is not an alignment target even with the chart selected.
        Assert.False(new FormatAlignment.Target.ChartAlignmentTarget(f.Closer, ChartElementId.Legend).IsAvailable());

        await f.Cells("A1");
        // Selecting cells again makes the chart title target unavailable.
        Assert.False(title.IsAvailable() || title.CanEdit());
    }

    [Fact]
    public async Task BordersOfARangeInsideAndOutAndOfAConditionalFormat()
    {
        Sheet f = await Sheet.CreateAsync();
        await f.Cells("B2:C3");
        var range = new FormatBorders.Target.RangeBorderTarget(f.Closer);
        Assert.True(range.IsAvailable() && range.CanEdit() && range.SupportsInsideHorizontal() && range.SupportsInsideVertical());
        range.CreateCommand(out Command command, out FormatBorders.Settings settings);
        // Left is the outer left edge, and the inside flags cover the lines between B and C and
        // between rows 2 and 3.
        settings.SetPositions(BorderPositions.Left | BorderPositions.InsideHorizontal | BorderPositions.InsideVertical);
        settings.SetLineStyle(LineStyle.Dash);
        Assert.True(await f.S.Run(command));
        IBorders b2 = f.S["B2"].Borders;
        // In B2, the left edge is outer, the bottom is inside horizontal and the right is inside
        // vertical, so all three are dashed. Its top is the outer top, which was not chosen, so it
        // has none.
        Assert.Equal((LineStyle.Dash, LineStyle.Dash, LineStyle.Dash, LineStyle.None), (b2[BordersIndex.EdgeLeft].LineStyle, b2[BordersIndex.EdgeBottom].LineStyle, b2[BordersIndex.EdgeRight].LineStyle, b2[BordersIndex.EdgeTop].LineStyle));
        // The outer bottom was not chosen, so C3's bottom edge has no line.
        Assert.Equal(LineStyle.None, f.S["C3"].Borders[BordersIndex.EdgeBottom].LineStyle);
        await f.Cells("E5");
        // A single cell has no inside borders to offer.
        Assert.False(range.SupportsInsideHorizontal() || range.SupportsInsideVertical());

        var condition = new FormatBorders.Target.FormatConditionBorderTarget(f.Closer, f.Condition());
        await f.Cells("A1:B2");
        Assert.True(condition.IsAvailable() && condition.CanEdit());
        condition.CreateCommand(out command, out settings);
        settings.SetPositions(BorderPositions.Top | BorderPositions.Bottom);
        settings.SetLineStyle(LineStyle.Continuous);
        settings.SetColor(new ColorValue(Red));
        Assert.True(await f.S.Run(command));
        IBorders borders = f.Condition().Borders;
        // Top and bottom take the continuous red line, and the left edge, not chosen, has none.
        Assert.Equal((LineStyle.Continuous, Red, LineStyle.None), (borders[BordersIndex.EdgeBottom].LineStyle, borders[BordersIndex.EdgeTop].Color, borders[BordersIndex.EdgeLeft].LineStyle));

        f.Select(Rectangle);
        Assert.False(range.IsAvailable() || range.CanEdit() || condition.CanEdit());
        // A border target built over a null condition is unavailable.
        Assert.False(new FormatBorders.Target.FormatConditionBorderTarget(f.Closer, null).IsAvailable());
    }

    [Fact]
    public async Task NumberFormatOfCellsOfAConditionalFormatAndOfChartLabels()
    {
        Sheet f = await Sheet.CreateAsync();
        await f.Cells("B2:C3");
        var cells = new NumberFormatting.Source.RangeNumberFormatSource(f.Closer);
        Assert.True(cells.IsAvailable() && cells.CanEdit());
        cells.CreateCommand(out Command command, out NumberFormatting.Options options);
        options.SetFormatCode("#,##0.00");
        Assert.True(await f.S.Run(command));
        // Reads back the code in the selection, and defined shows the whole selection shares one
        // code.
        cells.GetCurrent(out string code, out bool linked, out bool defined);
        Assert.Equal(("#,##0.00", "#,##0.00", true), (f.S["C3"].NumberFormat, code, defined));

        var condition = new NumberFormatting.Source.ConditionNumberFormatSource(f.Closer, f.Condition());
        await f.Cells("A1:B2");
        condition.GetCurrent(out code, out linked, out defined);
        // The new condition has no number format yet, so the code is null and not defined.
        Assert.Equal((null, false), (code, defined));
        condition.CreateCommand(out command, out options);
        options.SetFormatCode("0%");
        Assert.True(await f.S.Run(command));
        Assert.Equal("0%", f.Condition().NumberFormat);

        var labels = new NumberFormatting.Source.ChartNumberFormatSource(f.Closer, ChartElementId.ValueAxis);
        // The value-axis labels are unavailable until the chart is selected.
        Assert.False(labels.IsAvailable());
        f.Select(ChartShape);
        Assert.False(cells.IsAvailable() || cells.CanEdit() || condition.CanEdit());
        Assert.True(labels.IsAvailable() && labels.CanEdit());
        // The chart title is not a number-format source.
        Assert.False(new NumberFormatting.Source.ChartNumberFormatSource(f.Closer, ChartElementId.ChartTitle).IsAvailable());
        labels.CreateCommand(out command, out options);
        options.SetLinkedToSource(true);
        Assert.True(await f.S.Run(command));
        labels.GetCurrent(out code, out linked, out defined);
        // Linking to the source reads back "General" with linked set.
        Assert.Equal(("General", true), (code, linked));
    }

    [Fact]
    public async Task LineOfAShapeWithArrowheadsAndOfAChartSeries()
    {
        Sheet f = await Sheet.CreateAsync();
        f.Select(Line);
        var shape = new LineFormatting.Source.ShapeLineFormatSource(f.Closer);
        Assert.True(shape.IsAvailable() && shape.CanEdit());
        shape.GetCurrent(out ILineFormat line, out double weight, out bool automatic, out bool defined, out bool arrowheads);
        // The line has weight 2, is not automatic, and reports arrowheads as applicable.
        Assert.Equal((2.0, false, true, true), (weight, automatic, defined, arrowheads));
        shape.CreateCommand(out Command command, out LineFormatting.Options options);
        // The flags choose what applies: color and both arrowhead styles, but only the end size.
        // Weight 0 and the solid dash are ignored because their flags are absent.
        options.SetLine(LineChanges.Color | LineChanges.BeginArrowheadStyle | LineChanges.EndArrowheadStyle | LineChanges.EndArrowheadSize, new ColorValue(Red), LineDashStyle.Solid, 0, 0);
        options.SetArrowheads(ArrowheadStyle.Oval, ArrowheadSize.NarrowShort, ArrowheadStyle.Stealth, ArrowheadSize.WideLong);
        Assert.True(await f.S.Run(command));
        line = f.Shape(Line).Line;
        // The begin width stays Medium because its size flag is unset, the end takes Wide and
        // Long, and the weight stays 0.75.
        Assert.Equal((Red, ArrowheadStyle.Oval, ArrowheadWidth.Medium, ArrowheadStyle.Stealth, ArrowheadWidth.Wide, ArrowheadLength.Long, 0.75),
            (line.ForeColor.Argb, line.BeginArrowheadStyle, line.BeginArrowheadWidth, line.EndArrowheadStyle, line.EndArrowheadWidth, line.EndArrowheadLength, line.Weight));
        f.Select(Rectangle);
        shape.GetCurrent(out line, out weight, out automatic, out defined, out arrowheads);
        // A rectangle's outline has no arrowheads.
        Assert.False(arrowheads);

        var series = new LineFormatting.Source.ChartLineFormatSource(f.Closer, ChartElementRef.FromSeries(1));
        Assert.False(series.IsAvailable());
        f.Select(ChartShape);
        // The chart has two series, indices 0 and 1, so FromSeries(2) is unavailable.
        Assert.False(shape.IsAvailable() || new LineFormatting.Source.ChartLineFormatSource(f.Closer, ChartElementRef.FromSeries(2)).IsAvailable());
        Assert.True(series.IsAvailable() && series.CanEdit());
        series.GetCurrent(out line, out weight, out automatic, out defined, out arrowheads);
        Assert.Equal((0.75, true, false), (weight, automatic, arrowheads));
        series.CreateCommand(out command, out options);
        // Only the weight and dash style apply, so color 0 is ignored. Series 1 gets weight 3
        // while series 0 keeps 0.75.
        options.SetLine(LineChanges.Weight | LineChanges.DashStyle, new ColorValue(0), LineDashStyle.RoundDot, 0, 3);
        Assert.True(await f.S.Run(command));
        line = f.Chart.SeriesCollection[1].Format.Line;
        Assert.Equal((3.0, LineDashStyle.RoundDot, 0.75), (line.Weight, line.DashStyle, f.Chart.SeriesCollection[0].Format.Line.Weight));
        series.CreateCommand(out command, out options);
        // Marking the line hidden makes series 1's line invisible.
        options.MarkHidden();
        await f.S.Run(command);
        Assert.False(f.Chart.SeriesCollection[1].Format.Line.Visible);
    }

    [Fact]
    public async Task HyperlinkAddedAndEditedOnARange()
    {
        Sheet f = await Sheet.CreateAsync();
        await f.Cells("B2:C3");
        var add = new RangeCommand.FormatFormatConditionHyperlinks(f.S["B2:C3"]);
        HyperlinkFormatting.HyperlinkState link = add.Logic;
        // The first capture reads an unlinked selection, which is editable but has no address.
        Assert.True(link.Capture(f.Closer));
        Assert.True(link.CanEdit);
        Assert.Null(link.Address);
        link.Address = "https://example.com/";
        link.ScreenTip = "tip";
        link.TextToDisplay = "Example";
        Assert.True(await f.S.Run(add));

        var edit = new RangeCommand.FormatFormatConditionHyperlinks(f.S["B2:C3"]);
        link = edit.Logic;
        Assert.True(link.Capture(f.Closer));
        // A second capture with nothing changed returns false.
        Assert.False(link.Capture(f.Closer));
        Assert.Equal((true, "https://example.com/", "tip", "Example"), (link.CanEdit, link.Address, link.ScreenTip, link.TextToDisplay));
        link.Address = "mailto:someone@example.com";
        Assert.True(await f.S.Run(edit));
        // Editing an existing link shows "Edit Hyperlink" and replaces the address rather than
        // adding a second link.
        Assert.Equal(("Edit Hyperlink", 1, "mailto:someone@example.com"), (edit.DisplayText, f.S["B2:C3"].Hyperlinks.Count, f.S["C3"].Hyperlinks[0].Address));
        Assert.True(link.Capture(f.Closer));
        // Recapturing after the edit reports the email link kind.
        Assert.Equal((true, HyperlinkKind.EmailAddress), (link.CanEdit, link.LinkKind));
        await f.S.Commands.UndoAsync(f.S.Job);
        Assert.True(link.Capture(f.Closer));
        // Undo restores the first address, and a capture picks it up.
        Assert.Equal((true, "https://example.com/"), (link.CanEdit, link.Address));

        f.S["C3:D4"].Hyperlinks.Add(f.S["C3:D4"], "https://example.org/", null, null, null);
        Assert.True(link.Capture(f.Closer));
        // A second link overlapping C3 leaves the selection with mixed links, so it cannot be
        // edited and no address is reported.
        Assert.Equal((false, null), (link.CanEdit, link.Address));
        f.Select(Rectangle);
        link.Capture(f.Closer);
        // With a shape selected, no hyperlink can be edited.
        Assert.False(link.CanEdit);
    }

    [Fact]
    public async Task DataValidationReadFromTheActiveCellChangedAndApplied()
    {
        Sheet f = await Sheet.CreateAsync();
        f.S["C1:C2"].Validation.Add(ValidationType.WholeNumber, ValidationAlertStyle.Stop, ValidationOperator.Between, "1", "10");
        await f.Cells("C1");
        var command = new RangeCommand.FormatValidation(f.S["C1"]);
        DataValidation.Settings settings = command.Logic;
        Assert.True(settings.UpdateFrom(f.Closer));
        // Like Capture, UpdateFrom returns false when nothing changed since the last read.
        Assert.False(settings.UpdateFrom(f.Closer));
        Assert.Equal((ValidationType.WholeNumber, ValidationOperator.Between, "1", "10"), (settings.Type, settings.Operator, settings.Formula1, settings.Formula2));
        settings.Operator = ValidationOperator.Greater;
        settings.Formula1 = "5";
        // The Greater operator takes one formula, so the second is cleared.
        settings.Formula2 = null;
        settings.ErrorTitle = "Too small";
        settings.ShowInputMessage = false;
        Assert.True(await f.S.Run(command));
        IValidation validation = f.S["C1"].Validation;
        Assert.Equal((ValidationOperator.Greater, "5", "Too small", false), (validation.Operator, validation.Formula1, validation.ErrorTitle, validation.ShowInputMessage));
        var read = new DataValidation.Settings();
        read.UpdateFrom(f.Closer);
        // Reading the applied cell into fresh settings matches what was set.
        Assert.True(read.IsSameAs(settings));
        // The command targets C1 alone, so C2 keeps its original upper bound.
        Assert.Equal("10", f.S["C2"].Validation.Formula2);

        f.Select(Rectangle);
        Assert.True(read.UpdateFrom(f.Closer));
        // With a shape selected, reading yields the defaults: type Any, no formula and blanks
        // ignored.
        Assert.Equal((ValidationType.Any, null, true), (read.Type, read.Formula1, read.IgnoreBlank));
    }
}
