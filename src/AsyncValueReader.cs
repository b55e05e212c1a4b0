internal abstract partial class AsyncValueReader : SheetView {
    /// <summary>
    /// Both factory calls run while the subclass constructor body has not yet run, so overrides of
    /// CreateDefaultResult and CreateDefaultState must not rely on fields that the subclass sets in
    /// its own constructor.
    /// </summary>
    internal AsyncValueReader(SheetCommandBase context)
                 : base(context) {
        this.defaultResult = this.CreateDefaultResult();
        this.defaultState = this.CreateDefaultState();
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal override SpreadsheetGear.IWorksheetWindowInfo GetWorksheetWindowInfo() => null;
    [System.Runtime.CompilerServices.SpecialName]
    internal override bool IsDirty() => false;
    /// <summary>
    /// No layout work is done here; it only asks the active range to repaint its selection, status
    /// and scroll bar areas.
    /// </summary>
    internal override void Layout(RenderArgs paintArgs) => this.InvalidateRange();
    /// <summary>
    /// Dropping the painter makes the next background draw rebuild the painter and its style, so
    /// both are recreated after every layout or attach.
    /// </summary>
    internal override void OnLayout() {
        base.OnLayout();
        this.placeholderPainter = null;
    }
    /// <summary>
    /// Every call gets an already completed task holding the single result built in the
    /// constructor, so callers share one instance.
    /// </summary>
    internal override System.Threading.Tasks.Task<Client> GetKeyHandlerAsync(UiJob job) => AsyncBridge.FromResult<Client>(this.defaultResult);
    internal override void Attach(ViewHost target, PixelRect bounds) {
        base.Attach(target, bounds);
        this.placeholderPainter = null;
    }
    /// <summary>
    /// The requested flags go to the active range first; selection, status and scroll bars are then
    /// refreshed whatever flags were passed.
    /// </summary>
    internal override void Invalidate(RepaintFlags flags) {
        this.ActiveRange().Invalidate(flags);
        this.InvalidateRange();
    }
    internal override void InvalidateAll() => this.Invalidate(RepaintFlags.Frame);
    internal override System.Threading.Tasks.Task CommitAsync(UiJob job) => this.Style().CommitAsync(job);
    internal override void OnDeactivated() { }
    /// <summary>
    /// Only the background phase paints anything: a centred line of text filling the viewport.
    /// Every other phase returns a completed task at once.
    /// </summary>
    internal override System.Threading.Tasks.Task DrawAsync(UiJob job, RenderArgs paintArgs, bool flag) {
        if (paintArgs.GetPhase() == DrawPhase.Background) {
            Canvas canvas = paintArgs.GetCanvas();
            CanvasBrush background = this.ActiveSheet() == null ? canvas.GetSystemBrush((SystemColor)6) : canvas.GetSystemBrush(SystemColor.ButtonFace);
            // Canvas preparation, the font and the text style are set up only when the painter is
            // created, not on each draw.
            if (this.placeholderPainter == null) {
                canvas.Prepare();
                this.placeholderPainter = new TextPainter.CenteredLine();
                this.placeholderPainter.SetFont("Tahoma", 10.0, TextFontStyle.Regular, SpreadsheetGear.SystemColors.WindowText);
                this.placeholderStyle = new TextStyle();
            }
            // Text and bounds are reapplied on every draw, so the message follows sheet type
            // changes and the box follows viewport resizing.
            this.placeholderPainter.SetText(this.GetPlaceholderMessage());
            this.placeholderPainter.SetBounds(this.ViewportOriginX(), this.ViewportTop(), this.ViewportWidth(), this.ViewportHeight());
            this.placeholderPainter.Layout(canvas, this.placeholderStyle);
            this.placeholderPainter.Draw(canvas, this.placeholderStyle, background, null);
        }
        return AsyncBridge.CompletedTask;
    }
    [System.Runtime.CompilerServices.SpecialName]
    private string GetPlaceholderMessage() {
        if (this.ActiveSheet() != null) {
            switch (this.ActiveSheet().Type) {
            case SpreadsheetGear.SheetType.XLMacrosheet:
                return UiUtility.MacroSheetNotSupportedMessage;
            case SpreadsheetGear.SheetType.VBModule:
                return UiUtility.ModuleSheetNotSupportedMessage;
            case SpreadsheetGear.SheetType.DialogSheet:
                return UiUtility.DialogSheetNotSupportedMessage;
            default:
                break;
            }
        }
        return UiUtility.InvalidReferenceMessage;
    }
    private void InvalidateRange() => this.ActiveRange().Update(RepaintFlags.Selection | RepaintFlags.Status | RepaintFlags.ScrollBars);
    private TextPainter placeholderPainter;
    private TextStyle placeholderStyle;
    private Client defaultResult;
    private PointerState defaultState;
    internal abstract Client CreateDefaultResult();
    internal abstract PointerState CreateDefaultState();
}
