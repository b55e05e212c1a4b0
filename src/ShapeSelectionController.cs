internal abstract partial class ShapeSelectionController : IShapeViewHost {
    /// <summary>
    /// The shape state and the five pointer states come from abstract factories that run before the
    /// subclass constructor body, so they must not depend on subclass fields.
    /// </summary>
    internal ShapeSelectionController(SheetCommandBase context, IShapeEditor owner) {
        this.context = context;
        editor = owner;
        shapeState = this.CreateShapeState();
        defaultState = this.CreateState(ShapeStateKind.Default);
        lockedState = this.CreateState(ShapeStateKind.Locked);
        hoverState = this.CreateState(ShapeStateKind.Hover);
        dragState = this.CreateState(ShapeStateKind.Drag);
        resizeState = this.CreateState(ShapeStateKind.Resize);
        selectionRecord = new ShapeSelectionRecord();
        dragKind = SelectionSource.None;
        selectionFlags = ShapeActions.None;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal ShapeEditorBase GetCache() {
        if (dataCache == null)
            dataCache = this.CreateChartShapeEditor();
        return dataCache;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal ShapeSelectionRecord GetSelectionRecord() {
        this.SyncSelection();
        return selectionRecord;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal SpreadsheetGear.Commands.CommandManager GetCommandManager() => this.GetWorkbookEnv().GetCommandManager();
    [System.Runtime.CompilerServices.SpecialName]
    internal SelectionEditorBase GetEditor() => this.GetWorkbookEnv().Editor();
    [System.Runtime.CompilerServices.SpecialName]
    internal bool HasCache() => dataCache != null;
    [System.Runtime.CompilerServices.SpecialName]
    internal bool IsMoveable() => (selectionFlags & ShapeActions.Move) != 0;
    [System.Runtime.CompilerServices.SpecialName]
    internal bool IsResizable() => (selectionFlags & ShapeActions.Resize) != 0;
    /// <summary>
    /// HasCache is checked before GetCache so that this test never creates the editor; a drag in
    /// progress is enough on its own.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal bool NeedsRefresh() => dragKind != SelectionSource.None || (this.HasCache() && this.GetCache().NeedsRefresh());
    [System.Runtime.CompilerServices.SpecialName]
    internal WindowController.InputState GetInputState() => this.GetSheetView().GetController().GetInputState();
    [System.Runtime.CompilerServices.SpecialName]
    internal ScrollLayoutHost GetViewLayout() => this.GetSheetView().GetScrollLayout();
    [System.Runtime.CompilerServices.SpecialName]
    internal PointerState GetDefaultState() => defaultState;
    [System.Runtime.CompilerServices.SpecialName]
    internal Client GetShapeState() => shapeState;
    /// <summary>
    /// The locked state is read with a soft cast and yields null if it is not a drag state, while
    /// the drag state uses a hard cast that throws in that case.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal ShapeDragState GetLockedState() => lockedState as ShapeDragState;
    [System.Runtime.CompilerServices.SpecialName]
    internal ShapeDragState GetDragState() => (ShapeDragState)this.dragState;
    [System.Runtime.CompilerServices.SpecialName]
    internal ShapeItem.PendingAction GetPendingAction() => pendingAction;
    /// <summary>
    /// While the cached editor has a state change the text is empty; otherwise it comes from the
    /// freshly synced record.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    internal string GetDisplayText() {
        if (this.HasCache() && this.GetCache().HasStateChange())
            return "";
        return this.GetSelectionRecord().GetText();
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal string GetDisplayName() {
        if (this.HasCache() && this.GetCache().HasStateChange()) {
            ChartView item = this.GetCache().GetTarget(null) as ChartView;
            if (item != null)
                return TextFormatter.Format(item.GetSelection().GetElementId());
        }
        return this.GetSelectionRecord().GetName();
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal ShapeSelectionRecord GetRecordCopy() => selectionRecord;
    [System.Runtime.CompilerServices.SpecialName]
    internal void SetRecord(ShapeSelectionRecord record) => selectionRecord = record;
    [System.Runtime.CompilerServices.SpecialName]
    internal IShapeEditor GetOwner() => editor;
    [System.Runtime.CompilerServices.SpecialName]
    internal SpreadsheetGear.Shapes.IShapes GetShapes() => this.GetOwner().GetShapes();
    [System.Runtime.CompilerServices.SpecialName]
    internal ShapesImpl GetShapeImpl() {
        return this.GetShapes() as ShapesImpl;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal SpreadsheetGear.Shapes.IShapeRange GetSelectedShapes() => this.GetOwner().GetSelectedShapes();
    [System.Runtime.CompilerServices.SpecialName]
    internal SheetCommandBase GetContext() => this.context;
    [System.Runtime.CompilerServices.SpecialName]
    internal WorkbookCloser GetWorkbookEnv() => this.GetContext().GetWorkbook();
    [System.Runtime.CompilerServices.SpecialName]
    internal CellFormat GetSheetView() => this.GetContext().GetContext();
    /// <summary>
    /// Runs only while the selection invalidate flag is set. The record is rebuilt from the current
    /// selected shapes unless a refresh is pending, and the flag is cleared in both cases, so a
    /// change skipped during a drag is not retried through this flag.
    /// </summary>
    internal void SyncSelection() {
        if (this.GetContext().GetOptions().Has(InvalidateFlags.Selection)) {
            if (!this.NeedsRefresh()) {
                this.selectionRecord.Clear(false);
                SpreadsheetGear.Shapes.IShapeRange shapeRange = this.GetSelectedShapes();
                if (shapeRange != null)
                    this.selectionRecord.Add(shapeRange);
            }
            this.GetContext().GetOptions().Clear(InvalidateFlags.Selection);
        }
    }
    internal System.Threading.Tasks.Task<System.Tuple<ShapeItem, Pane>> CreateShapeViewAsync(UiJob job, SpreadsheetGear.Shapes.IShape shape, bool exact) {
        // The canvas exists only inside the using block and is disposed once GetPairAsync has
        // returned its task.
        using (Canvas canvas = this.GetContext().CreateAction())
            return this.GetOwner().GetPairAsync(job, canvas, shape, exact);
    }
    /// <summary>
    /// Clearing both fields makes IsMoveable and IsResizable false and removes the drag condition
    /// from NeedsRefresh.
    /// </summary>
    internal void ResetDragState() {
        this.dragKind = SelectionSource.None;
        this.selectionFlags = ShapeActions.None;
    }
    /// <summary>
    /// Both rectangles keep their own sizes; only their top-left corners are passed separately
    /// through AdjustPosition with the same index.
    /// </summary>
    internal void GetShapeBounds(int index, ShapeItem shape, out PixelRect outerBounds, out PixelRect innerBounds) {
        outerBounds = shape.GetBounds();
        innerBounds = shape.GetInnerBounds();
        int x = outerBounds.Left();
        int y = outerBounds.Top();
        this.GetOwner().AdjustPosition(shape, index, ref x, ref y);
        outerBounds.MoveTo(x, y);
        x = innerBounds.Left();
        y = innerBounds.Top();
        this.GetOwner().AdjustPosition(shape, index, ref x, ref y);
        innerBounds.MoveTo(x, y);
    }
    internal DeviceContext BeginMeasure() => this.GetOwner().BeginMeasure();
    internal void EndMeasure() => this.GetOwner().EndMeasure();
    internal bool ContainsShape(SpreadsheetGear.Shapes.IShape shape) => this.GetSelectionRecord().Contains(shape);
    /// <summary>
    /// Stays false until BeginShapeDrag has measured the shapes, then compares the measured count
    /// with the synced record's count.
    /// </summary>
    internal bool AllShapesTracked() => this.selectedShapes != null && this.selectedShapes.Count == this.GetSelectionRecord().Count();
    internal bool IsOwnerSelected() => this.GetSelectionRecord().IsLayerSelected(this.GetOwner());
    /// <summary>
    /// Must run before UpdateShapeDrag, which passes the measurements stored here to MoveShapes;
    /// the last moved range is reset for the new drag.
    /// </summary>
    internal void BeginShapeDrag() {
        SpreadsheetGear.Shapes.IShapeRange shapeRange = this.GetSelectedShapeRange();
        this.selectedShapes = this.GetOwner().MeasureShapes(shapeRange);
        this.lastShapeRange = null;
        this.GetShapeImpl().BeginDrag();
    }
    internal void UpdateShapeDrag(int startX, int startY, int endX, int endY, DragInfo mode) {
        SpreadsheetGear.Shapes.IShapeRange shapeRange = this.GetSelectedShapeRange();
        // Only a move that MoveShapes reports as done records the range and repaints the shapes.
        if (this.GetOwner().MoveShapes(shapeRange, this.selectedShapes, startX, startY, endX, endY, mode)) {
            this.lastShapeRange = shapeRange;
            this.GetSheetView().InvalidateShapes(RefreshArea.Shapes);
        }
    }
    /// <summary>
    /// A null shape, a missing view or a non-chart item gives false, with the outputs left null
    /// where they could not be found.
    /// </summary>
    private bool TryGetChartShape(ShapeItem shape, out ShapeLayerView view, out ChartShapeItem chart) {
        view = shape != null ? shape.GetView() : null;
        chart = view != null ? view.GetItem() as ChartShapeItem : null;
        return view != null && chart != null;
    }
    [System.Runtime.CompilerServices.SpecialName]
    private SpreadsheetGear.Shapes.IShapeRange GetSelectedShapeRange() {
        System.Collections.Generic.List<SpreadsheetGear.Shapes.IShape> list = this.GetSelectionRecord().GetShapes();
        if (list.Count > 0)
            return this.GetShapes().GetShapeRange(list.ToArray());
        return null;
    }
    System.Threading.Tasks.Task IShapeViewHost.BeginEditAsync(UiJob job) => this.GetOwner().ActivateAsync(job);
    System.Threading.Tasks.Task<bool> IShapeViewHost.TryEditAsync(UiJob job) {
        // Selects with no shape, a leave source, the resize action and no refresh.
        return this.SelectShapeAsync(job, null, SelectionSource.Leave, ShapeActions.Resize, RefreshArea.None);
    }
    System.Threading.Tasks.Task IShapeViewHost.EndEditAsync(UiJob job) => AsyncBridge.Join<bool>(job, this.EndLayerEditAsync(job));
    System.Threading.Tasks.Task IShapeViewHost.CancelEditAsync(UiJob job) => AsyncBridge.Join(job, this.CancelLayerEditAsync(job));
    /// <summary>
    /// Only a shape whose type is chart yields a view; any other shape, or no shape at the index,
    /// gives null.
    /// </summary>
    ShapeLayerView IShapeViewHost.GetChartView(UiJob job, int index) {
        ShapeItem shape = this.GetOwner().GetItem(job, index);
        if (shape != null && shape.GetShape().ShapeType == SpreadsheetGear.Shapes.ShapeType.Chart)
            return (shape as ChartShapeItem).GetChartView();
        return null;
    }
    SpreadsheetGear.Shapes.IShapeRange IShapeViewHost.GetShapeSelection() => this.GetSelectedShapes();
    void IShapeViewHost.SetShapeSelection(SpreadsheetGear.Shapes.IShapeRange shapeRange) => this.GetOwner().SelectShapes(shapeRange);
    DeviceContext IShapeViewHost.AcquireDeviceContext() => this.BeginMeasure();
    void IShapeViewHost.ReleaseDeviceContext() => this.EndMeasure();
    PointerInput IShapeViewHost.Normalize(PointerInput target) => this.GetOwner().AdjustFrame(target);
    System.Threading.Tasks.Task IShapeViewHost.ApplyAsync(UiJob job, RefreshArea mode) => this.GetOwner().UpdateAsync(job, mode);
    bool IShapeViewHost.CanEdit(PointerInput target) => this.GetOwner().HitsFrame(target);
    private readonly SheetCommandBase context;
    private Client shapeState;
    private PointerState defaultState;
    private PointerState lockedState;
    private PointerState hoverState;
    private PointerState dragState;
    private PointerState resizeState;
    private ShapeItem.PendingAction pendingAction;
    private ShapeSelectionRecord selectionRecord;
    /// <summary>
    /// The drag source and allowed actions are cleared together by ResetDragState; any source other
    /// than none counts as a drag in NeedsRefresh.
    /// </summary>
    private SelectionSource dragKind;
    private ShapeActions selectionFlags;
    /// <summary>
    /// Measured bounds captured by BeginShapeDrag and reused on every UpdateShapeDrag call.
    /// </summary>
    private System.Collections.Generic.List<ShapeBounds> selectedShapes;
    private SpreadsheetGear.Shapes.IShapeRange lastShapeRange;
    internal abstract Client CreateShapeState();
    internal abstract PointerState CreateState(ShapeStateKind kind);
}
