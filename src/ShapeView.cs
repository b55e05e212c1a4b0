using SpreadsheetGear.Shapes;

/// <summary>
/// The view of one shape that a control of the host shows (a form control's list, scroll bar or
/// button): the shape's item, whether the control may be used, and its release.
/// </summary>
internal abstract class ShapeView
{
    private readonly ShapeItem entry;
    private bool disposed;

    internal ShapeView(ShapeItem entry)
    {
        this.entry = entry;
    }

    internal IShape GetShape() { return entry.GetShape(); }

    internal ShapeItem GetShapeInfo() { return entry; }

    /// <summary>
    /// A control may be used unless it is locked on a sheet that protects its drawing objects.
    /// </summary>
    internal bool IsEnabled() { return !((ShapeImpl)GetShape()).GetRecord().IsLocked(); }

    internal bool IsDisposed() { return disposed; }

    internal virtual void Release()
    {
        disposed = true;
    }
}

/// <summary>
/// How a control of the host is shown.
/// </summary>
internal enum ViewState { Normal, Disabled }
