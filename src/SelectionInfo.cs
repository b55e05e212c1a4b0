using System.Threading.Tasks;
using SpreadsheetGear.Shapes;

/// <summary>
/// The selection of a sheet's shapes: its name, the shapes, whether they may be edited, and the
/// start of their editing.
/// </summary>
internal abstract class SelectionInfo
{
    internal abstract string GetDisplayName();

    internal abstract void Refresh();

    internal abstract ShapeList GetShapeList();

    internal abstract Settings GetSettings();

    internal abstract Task BeginEditAsync(UiJob job, IShapeRange shapes, EditMode mode);

    internal sealed class Settings
    {
        private readonly bool allowsEditing;

        internal Settings(bool allowsEditing)
        {
            this.allowsEditing = allowsEditing;
        }

        internal bool AllowsEditing() { return allowsEditing; }
    }
}

/// <summary>
/// The mode of an edit: of a view (Begin), of the cell editor (Ready, Enter, Edit, Point), and what an edit
/// edits (None, Cell, Shape, Comment).
/// </summary>
internal enum EditMode { Begin, None, Ready, Enter, Edit, Point, Cell, Shape, Comment }
