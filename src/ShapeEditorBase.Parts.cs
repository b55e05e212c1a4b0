/// <summary>
/// The state of a ShapeEditorBase: the view and sheet it edits the shapes of, its lock, the active
/// layer (-1 for none) with the offset of the view's points, and what it makes: the result of no hit,
/// the state that takes a press on no shape, and the selection controller of its layer (its shape
/// cache), which the host makes.
/// </summary>
internal abstract partial class ShapeEditorBase
{
    private readonly SheetCommandBase host;
    private readonly IShapeViewHost sheet;
    private readonly HitResult emptyResult;
    private readonly PointerState defaultState;
    private EditLock lockState;
    private LockMode lockMode;
    private ShapeSelectionController shapeCache;
    private int shapeIndex = -1;
    private int offsetX;
    private int offsetY;

    internal abstract ShapeSelectionController CreateShapeCache();

    /// <summary>
    /// Whether the chart of a shape of the layer is being edited: the editor of the layer below holds it.
    /// </summary>
    internal bool IsChartSelected()
    {
        return HasShapeCache() && GetShapeCache().HasCache() && GetShapeCache().GetCache().HasStateChange();
    }

    internal HitResult CreateEmptyResult()
    {
        return HitResult.None;
    }

    /// <summary>
    /// The default state of the layer's selection controller.
    /// </summary>
    internal PointerState CreateDefaultState(ResultKind kind)
    {
        return GetShapeCache().GetDefaultState();
    }
}

/// <summary>
/// Whether an edit holds the layer: none, an edit, or the protection of the layer's model.
/// </summary>
internal enum EditLock { None, Edit, Protected }

/// <summary>
/// How the layer is held: not at all, or for the layer's own shapes.
/// </summary>
internal enum LockMode { None, Shapes }

/// <summary>
/// Which result an editor makes: the default one.
/// </summary>
internal enum ResultKind { Default }
