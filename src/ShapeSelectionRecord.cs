using System.Collections.Generic;
using SpreadsheetGear.Shapes;

/// <summary>
/// The record of the shapes selected in a layer, as the name box and the formula bar show them.
/// </summary>
internal sealed class ShapeSelectionRecord
{
    private readonly List<IShape> shapes = new List<IShape>();

    /// <summary>
    /// Clears the record; with true, of the shapes that are no longer in their sheet only.
    /// </summary>
    internal void Clear(bool keepLive)
    {
        shapes.RemoveAll(shape => !keepLive || ShapeSelectionHelper.IndexOf(((ShapeImpl)shape).Owner, shape) < 0);
    }

    /// <summary>
    /// Records the shapes of the range.
    /// </summary>
    internal void Add(IShapeRange range)
    {
        for (int index = 0; index < range.Count; index++)
            if (!shapes.Contains(range[index]))
                shapes.Add(range[index]);
    }

    /// <summary>
    /// Whether the owner's layer itself is what is selected: it holds shapes and none is recorded.
    /// </summary>
    internal bool IsLayerSelected(IShapeEditor owner)
    {
        return shapes.Count == 0 && owner.GetShapes() != null;
    }

    internal bool Contains(IShape shape) { return shapes.Contains(shape); }

    internal int Count() { return shapes.Count; }

    internal List<IShape> GetShapes() { return new List<IShape>(shapes); }

    /// <summary>
    /// The name of the one shape selected, for the name box; none for several.
    /// </summary>
    internal string GetName()
    {
        return shapes.Count == 1 ? shapes[0].Name : "";
    }

    /// <summary>
    /// The text of the one shape selected, for the formula bar.
    /// </summary>
    internal string GetText()
    {
        return shapes.Count == 1 && shapes[0].TextFrame != null ? shapes[0].TextFrame.Characters.Text : "";
    }
}
