using SpreadsheetGear.Shapes;

/// <summary>
/// What may be done to a shape on its sheet.
/// </summary>
public static partial class ShapeRules
{
    /// <summary>
    /// A shape's text is locked when the shape locks it and its sheet protects its drawing objects.
    /// </summary>
    public static bool IsTextLocked(IShape shape)
    {
        return shape.TextFrame.LockText && ShapeSelectionHelper.PermissionOf(shape.Sheet) != ShapePermission.Full;
    }
}
