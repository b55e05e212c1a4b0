using System.Collections.Generic;
using SpreadsheetGear.Shapes;

/// <summary>
/// A shape editor that also says whether shapes may be edited at all.
/// </summary>
internal interface IShapeController : IShapeEditor
{
    bool CanEdit(List<IShape> shapes);
}
