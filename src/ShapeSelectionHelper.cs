using SpreadsheetGear.Shapes;

/// <summary>
/// What kinds of shapes a shape selection holds.
/// </summary>
internal static class ShapeSelectionHelper
{
    internal static ShapeSelectionKind GetKind(IShapeRange shapes)
    {
        ShapeSelectionKind kind = ShapeSelectionKind.None;
        for (int index = 0; index < shapes.Count; index++)
        {
            kind |= shapes[index].HasChart ? ShapeSelectionKind.Chart : ShapeSelectionKind.Lined;
            if (HoldsText(shapes[index]))
                kind |= ShapeSelectionKind.Text;
            if (!shapes[index].HasChart && shapes[index].ShapeType != ShapeType.Line)
                kind |= ShapeSelectionKind.Filled;
        }
        return kind;
    }

    /// <summary>
    /// Whether the shape holds text: an AutoShape or a text box.
    /// </summary>
    internal static bool HoldsText(IShape shape)
    {
        return shape.ShapeType == ShapeType.AutoShape || shape.ShapeType == ShapeType.TextBox;
    }

    /// <summary>
    /// Shapes may be changed freely unless their sheet protects its drawing objects.
    /// </summary>
    internal static ShapePermission PermissionOf(SpreadsheetGear.ISheet sheet)
    {
        bool locked = sheet is SpreadsheetGear.IWorksheet worksheet ? worksheet.ProtectDrawingObjects : ((SpreadsheetGear.IChartSheet)sheet).ProtectDrawingObjects;
        return locked ? ShapePermission.None : ShapePermission.Full;
    }

    /// <summary>
    /// The position of the shape among the sheet's shapes, or -1.
    /// </summary>
    internal static int IndexOf(IShapes shapes, IShape shape)
    {
        for (int index = 0; index < shapes.Count; index++)
            if (shapes[index] == shape)
                return index;
        return -1;
    }
}

/// <summary>
/// Lined marks shapes drawn with a line format (every shape but a chart); Filled, those with a fill (but a
/// chart or a line); Text, shapes that hold text.
/// </summary>
[System.Flags]
internal enum ShapeSelectionKind
{
    None = 0,
    Chart = 1,
    Filled = 512,
    Text = 2048,
    Lined = 4096,
}
