/*
 * Drives the shape commands through TestSession.Run and checks the shapes they leave behind:
 * inserting each kind of shape, formatting fill, line, font, alignment, size, protection and
 * placement, grouping, z-order, clearing, form-control settings and rich text. Each test builds a
 * fresh session. It adds shapes either directly through IShapes or through an insert command, then
 * runs one command at a time and reads results from the shapes or from the command's NewShape and
 * getter methods. The formatting targets work in two steps: CreateCommand hands out a command and
 * a changes object, the changes are set, and only then is the command run. The indices passed to
 * Range pick single shapes, not a span.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Charts;
using SpreadsheetGear.Commands;
using SpreadsheetGear.Shapes;
using Xunit;

public class ShapeCommandTests
{
    /// <summary>
    /// Opaque red as a signed ARGB value, with the alpha and red bytes at FF and green and blue at
    /// 0. The literal exceeds int.MaxValue, so unchecked reinterprets its bits as the negative int
    /// that Argb and Color return.
    /// </summary>
    const int Red = unchecked((int)0xFFFF0000);

    // A 24-bit bitmap of the given size in pixels.
    static string WriteBitmap(int width, int height)
    {
        string path = Path.GetTempFileName();
        // Each pixel row takes three bytes per pixel, rounded up to a multiple of four as BMP rows
        // must be. For example, 40 pixels give 120 bytes, while 5 pixels give 15 + 3 = 18, which
        // is masked down to 16.
        int row = (width * 3 + 3) & ~3;
        using (var w = new BinaryWriter(File.Create(path)))
        {
            // File header: the BM signature, the total size (54 header bytes plus the pixel rows),
            // a reserved zero and the offset where the pixels start, right after those 54 bytes.
            w.Write((byte)'B'); w.Write((byte)'M'); w.Write(54 + row * height); w.Write(0); w.Write(54);
            // Info header of 40 bytes: the size in pixels, one plane and 24 bits per pixel.
            w.Write(40); w.Write(width); w.Write(height); w.Write((short)1); w.Write((short)24);
            // No compression, the size of the pixel data, the two resolution fields and zero
            // palette counts.
            w.Write(0); w.Write(row * height); w.Write(2835); w.Write(2835); w.Write(0); w.Write(0);
            // The pixel rows are left zero-filled; only the size in the header is checked by the
            // callers.
            w.Write(new byte[row * height]);
        }
        // The caller owns the temp file and deletes it.
        return path;
    }

    [Fact]
    public async Task InsertShapesLinePictureControlAndChart()
    {
        var s = new TestSession();
        IShapes shapes = s.Sheet.Shapes;
        // Range(0) reads back the first shape on the sheet, the oval just inserted.
        Assert.True(await s.Run(new CommandBaseShapes.InsertAutoShape(shapes, AutoShapeType.Oval, 10, 20, 30, 40)));
        Assert.Equal(AutoShapeType.Oval, shapes.Range(0).AutoShapeType);
        // The line runs from 50,60 to 10,20. Its bounds come out as left 10, top 20 and a 40 by 40
        // box, as the next assert checks.
        var line = new CommandBaseShapes.CommandInsertLine(shapes, 50, 60, 10, 20);
        await s.Run(line);
        Assert.Equal((ShapeType.Line, 10.0, 20.0, 40.0, 40.0), (line.NewShape.ShapeType, line.NewShape.Left, line.NewShape.Top, line.NewShape.Width, line.NewShape.Height));
        var box = new CommandBaseShapes.CommandInsertTextBox(shapes, 0, 0, 80, 20);
        await s.Run(box);
        Assert.Equal(ShapeType.TextBox, box.NewShape.ShapeType);

        string file = WriteBitmap(40, 20);
        // Given only a position, a 40 by 20 pixel bitmap takes three quarters of its pixel counts
        // in points, 30 by 15.
        var picture = new CommandBaseShapes.CommandInsertPicture(shapes, file, 5, 5);
        await s.Run(picture);
        Assert.Equal((ShapeType.Picture, 30.0, 15.0), (picture.NewShape.ShapeType, picture.NewShape.Width, picture.NewShape.Height));
        // Overwriting the same file with text makes it unreadable as an image.
        // ThrowsAsync<Exception> demands exactly Exception, not a subtype.
        File.WriteAllText(file, "no image");
        Exception error = await Assert.ThrowsAsync<Exception>(() => s.Run(new CommandBaseShapes.CommandInsertPicture(shapes, file, 5, 5, 10, 10)));
        Assert.Equal("The file does not have a valid image format.", error.Message);
        File.Delete(file);

        var control = new CommandBaseShapes.CommandInsertControl(shapes, FormControlType.ListBox, 0, 0, 60, 80);
        await s.Run(control);
        Assert.NotNull(control.NewShape.ControlFormat);

        // A1:B10 plots as two series, one per column, and the new chart's page setup is landscape.
        var chart = new CommandBaseShapes.CommandInsertChart(shapes, s["A1:B10"], ChartType.Line, 0, 0, 200, 100);
        await s.Run(chart);
        IChart plotted = chart.GetChart();
        Assert.Equal((ChartType.Line, 2, PageOrientation.Landscape), (plotted.ChartType, plotted.SeriesCollection.Count, plotted.PageSetup.Orientation));
        // A1:IW300 spans 257 columns and 300 rows; that insert fails with
        // InvalidOperationException.
        await Assert.ThrowsAsync<InvalidOperationException>(() => s.Run(new CommandBaseShapes.CommandInsertChart(shapes, s["A1:IW300"], ChartType.Line, 0, 0, 200, 100)));
        // Six shapes remain: oval, line, text box, picture, list box and chart. Neither failed
        // insert left a shape behind.
        Assert.Equal(6, shapes.Count);
    }

    [Fact]
    public async Task FormatFillLineFontAndAlignmentOfTheSelection()
    {
        var s = new TestSession();
        // The targets below are built on the closer, not on a shape, so they act on whatever this
        // window has selected: here the rectangle and the text box.
        CellFormat window = await s.Closer.GetWindowAsync(s.Job, s.Workbook, true);
        IShapes shapes = s.Sheet.Shapes;
        shapes.AddShape(AutoShapeType.Rectangle, 0, 0, 50, 50);
        shapes.AddTextBox(60, 0, 50, 50);
        window.SelectShapes(shapes.Range(0, 1));

        var fill = new FillFormatting.FillTarget.ShapeFillTarget(s.Closer);
        Assert.True(fill.HasTarget() && fill.CanApply());
        // CreateCommand returns the command together with its changes object. The changes are
        // filled in after creation and still take effect, so they must be set before Run.
        fill.CreateCommand(out Command command, out FillFormatting.FillChanges fillChanges);
        fillChanges.SetSolid(FillFlags.Color, new ColorValue(Red), 0);
        await s.Run(command);
        // Shape 1 is the text box, so the fill reached a shape other than the first selected one.
        Assert.Equal(Red, shapes.Range(1).Fill.ForeColor.Argb);

        new LineFormatting.Source.ShapeLineFormatSource(s.Closer).CreateCommand(out command, out LineFormatting.Options line);
        // The flags name the weight and the dash style, the two values asserted below.
        line.SetLine(LineChanges.Weight | LineChanges.DashStyle, new ColorValue(0), LineDashStyle.Dash, 0, 3);
        await s.Run(command);
        Assert.Equal((3.0, LineDashStyle.Dash), (shapes.Range(1).Line.Weight, shapes.Range(1).Line.DashStyle));

        var font = new FontFormatting.FontTarget.ShapeFontTarget(s.Closer);
        font.CreateCommand(out command, out FontFormatting.FontChanges fontChanges);
        fontChanges.SetBold(true);
        await s.Run(command);
        // GetFont reports the selection's font after the run, so both the shape and the target see
        // bold.
        Assert.True(shapes[1].TextFrame.Characters.Font.Bold && font.GetFont().Bold);

        var alignment = new FormatAlignment.Target.ShapeAlignmentTarget(s.Closer);
        alignment.CreateCommand(out command, out FormatAlignment.Settings settings);
        settings.SetHorizontalAlignment(HAlign.Center);
        // An orientation of 90 degrees becomes TextOrientation.Upward on the text frame, and
        // GetOrientation maps it back to 90.
        settings.SetOrientation(90);
        await s.Run(command);
        Assert.Equal((HAlign.Center, TextOrientation.Upward), (shapes[1].TextFrame.HorizontalAlignment, shapes[1].TextFrame.Orientation));
        Assert.Equal(90, alignment.GetOrientation());
    }

    [Fact]
    public async Task FormatSizePositionAndFlips()
    {
        var s = new TestSession();
        IShape shape = s.Sheet.Shapes.AddShape(AutoShapeType.Rectangle, 0, 0, 40, 20);
        var size = new ShapeRangeCommand.FormatSizeCommand(s.Sheet.Shapes.Range(0));
        size.SetHorizontalFlip(true);
        // With the aspect ratio locked, setting only the width to 80 doubles the 40 by 20
        // rectangle, so the height follows to 40.
        size.SetLockAspectRatio(true);
        size.SetLeft(5);
        size.SetTop(6);
        size.SetWidth(80);
        await s.Run(size);
        // Only the horizontal flip was set, so VerticalFlip stays false.
        Assert.Equal((true, false, 5.0, 6.0, 80.0, 40.0), (shape.HorizontalFlip, shape.VerticalFlip, shape.Left, shape.Top, shape.Width, shape.Height));
    }

    [Fact]
    public async Task FormatProtectionPlacementAndAutoShapeType()
    {
        var s = new TestSession();
        IShape shape = s.Sheet.Shapes.AddShape(AutoShapeType.Rectangle, 0, 0, 40, 20);
        IShapeRange range = s.Sheet.Shapes.Range(0);
        var protection = new ShapeRangeCommand.FormatProtectionCommand(range);
        protection.SetLocked(false);
        protection.SetLockText(false);
        await s.Run(protection);
        // Both the shape lock and the text lock are cleared by the one command.
        Assert.False(shape.Locked || shape.TextFrame.LockText);
        var placement = new ShapeRangeCommand.FormatShapeCommand(range);
        placement.SetPlacement(Placement.FreeFloating);
        await s.Run(placement);
        var type = new ShapeRangeCommand.FormatAutoShapeCommand(range);
        type.SetAutoShapeType(AutoShapeType.RightArrow);
        await s.Run(type);
        // PrintObject was never set by any command here and reads true.
        Assert.Equal((Placement.FreeFloating, true, AutoShapeType.RightArrow), (range.Placement, range.PrintObject, range.AutoShapeType));
    }

    [Fact]
    public async Task GroupAndUngroup()
    {
        var s = new TestSession();
        IShapes shapes = s.Sheet.Shapes;
        shapes.AddShape(AutoShapeType.Rectangle, 0, 0, 10, 10);
        shapes.AddShape(AutoShapeType.Oval, 20, 20, 10, 10);
        // Range(0, 1) takes shapes 0 and 1. The group spans from the rectangle's left at 0 to the
        // oval's right edge at 20 + 10, so its width is 30 and the sheet holds one shape.
        var group = new ShapeRangeCommand.GroupShapesCommand(shapes.Range(0, 1));
        await s.Run(group);
        Assert.Equal((1, ShapeType.Group, 30.0), (shapes.Count, group.GetGroup().ShapeType, group.GetGroup().Width));
        // Run on the group alone, ShapeRangeLookupCommand splits it back into its two shapes, and
        // GetUngrouped returns them.
        var ungroup = new ShapeRangeCommand.ShapeRangeLookupCommand(shapes.Range(0));
        await s.Run(ungroup);
        Assert.Equal((2, 2), (shapes.Count, ungroup.GetUngrouped().Count));
    }

    [Fact]
    public async Task ZOrderCommandsMoveShapesForwardAndBack()
    {
        var s = new TestSession();
        IShapes shapes = s.Sheet.Shapes;
        foreach (string name in new[] { "A", "B", "C", "D" })
            shapes.AddShape(AutoShapeType.Rectangle, 0, 0, 10, 10).Name = name;
        // Lists the names by index. The last index is the front, as BringToFront moving C to the
        // end shows.
        string Order() => string.Concat(Enumerable.Range(0, shapes.Count).Select(i => shapes[i].Name));
        // Moves A and B each one step forward, past C, so ABCD becomes CABD.
        await s.Run(new ShapeRangeCommand.ApplyShapeActionCommand(shapes.Range(0, 1)));
        Assert.Equal("CABD", Order());
        // Index 0 is now C, and BringToFront takes it to the top: ABDC.
        await s.Run(new ShapeRangeCommand.BringToFrontCommand(shapes.Range(0)));
        Assert.Equal("ABDC", Order());
        // Index 3 is C again; one step back puts it behind D: ABCD.
        await s.Run(new ShapeRangeCommand.SendBackwardCommand(shapes.Range(3)));
        Assert.Equal("ABCD", Order());
        // Index 3 is D; SendToBack puts it at index 0: DABC.
        await s.Run(new ShapeRangeCommand.SendToBackCommand(shapes.Range(3)));
        Assert.Equal("DABC", Order());
    }

    [Fact]
    public async Task ClearDeletesTheSelectedShapes()
    {
        var s = new TestSession();
        IShapes shapes = s.Sheet.Shapes;
        shapes.AddShape(AutoShapeType.Rectangle, 0, 0, 10, 10);
        shapes.AddShape(AutoShapeType.Oval, 0, 0, 10, 10);
        shapes.AddTextBox(0, 0, 10, 10);
        // Range(0, 2) names shapes 0 and 2, the rectangle and the text box. Only the oval, an
        // AutoShape, is left, and clearing also marks the workbook modified.
        await s.Run(new ShapeRangeCommand.ClearShapesCommand(shapes.Range(0, 2)));
        Assert.Equal((1, ShapeType.AutoShape), (shapes.Count, shapes[0].ShapeType));
        Assert.True(s.Workbook.IsModified);
    }

    [Fact]
    public async Task FormatControlSetsLinkedCellRangeAndBoundedValue()
    {
        var s = new TestSession();
        IShape control = s.Sheet.Shapes.AddFormControl(FormControlType.ScrollBar, 0, 0, 20, 80);
        var format = new ShapeRangeCommand.FormatControlCommand(s.Sheet.Shapes.Range(0));
        format.SetLinkedCell("A1");
        format.SetListFillRange("B1:B5");
        format.SetMax(10);
        // A value of 50, above the new maximum of 10, is stored as 10.
        format.SetValue(50);
        await s.Run(format);
        IControlFormat cf = control.ControlFormat;
        Assert.Equal(("A1", "B1:B5", 10.0, 10.0), (cf.LinkedCell, cf.ListFillRange, cf.Max, cf.Value));
    }

    [Fact]
    public async Task ShapeTextWritesRunsAndRenameNamesTheShape()
    {
        var s = new TestSession();
        IShape box = s.Sheet.Shapes.AddTextBox(0, 0, 100, 30);
        // Three runs: "Bold" (4 characters), an empty run that adds no characters, and " plain" (6
        // characters). Together they make the 10-character text passed to EditSession.
        var runs = new RichRun.RichText(new[]
        {
            new RichRun { Text = "Bold", Bold = true, Name = "Arial", Size = 12 },
            new RichRun { Text = "" },
            new RichRun { Text = " plain", Name = "Arial", Size = 10, Color = Red },
        });
        await s.Run(new ShapeCommand.ShapeTextCommand(box, new EditSession("Bold plain", runs), ChangeKind.Shapes));
        // GetCharacters takes a start and a length. Characters 0 to 3 carry the first run's
        // format, and 4 to 9 carry the third run's format.
        IFont first = box.TextFrame.GetCharacters(0, 4).Font, second = box.TextFrame.GetCharacters(4, 6).Font;
        Assert.Equal("Bold plain", box.TextFrame.Characters.Text);
        Assert.Equal((true, 12.0, false, 10.0, Red), (first.Bold, first.Size, second.Bold, second.Size, second.Color));
        // A null text with no runs empties the box.
        await s.Run(new ShapeCommand.ShapeTextCommand(box, new EditSession(null, new RichRun.RichText(new RichRun[0])), ChangeKind.Shapes));
        Assert.Equal("", box.TextFrame.Characters.Text);
        await s.Run(new ShapeCommand.RenameShapeCommand(box, "Note"));
        Assert.Equal("Note", box.Name);
    }
}
