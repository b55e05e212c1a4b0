/*
 * Returns a control object for a given shape.
 */
using SpreadsheetGear.Shapes;

internal interface IShapeControlProvider
{
	object GetControl(IShape shape);
}
