internal abstract class AsyncValueReader : 鿬 {
    internal AsyncValueReader(SheetCommandBase context)
                 : base(context) {
        this.defaultResult = this.CreateDefaultResult();
        this.defaultState = this.CreateDefaultState();
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal override SpreadsheetGear.IWorksheetWindowInfo 㠋() => null;
    [System.Runtime.CompilerServices.SpecialName]
    internal override bool 㢎() => false;
    internal override void 㨗(髎 paintArgs) => this.InvalidateRange();
    internal override void 㪚() {
        base.㪚();
        // Dropping the painter makes the next paint build it again, with the new layout.
        this.placeholderPainter = null;
    }
    internal override System.Threading.Tasks.Task<觫> 㬝(UiJob job) => AsyncBridge.鯾<觫>(this.defaultResult);
    internal override void 㲦(뎈 target, 眑 bounds) {
        base.㲦(target, bounds);
        this.placeholderPainter = null;
    }
    internal override void 㰣(깪 flags) {
        this.ActiveRange().鯾(flags);
        this.InvalidateRange();
    }
    internal override void 㶬() => this.㰣((깪)64);
    internal override System.Threading.Tasks.Task 㼵(UiJob job) => this.Style().鴄(job);
    internal override void 㾸() { }
    internal override System.Threading.Tasks.Task 䀻(UiJob job, 髎 paintArgs, bool flag) {
        // Only one paint pass draws the notice; every other pass does nothing and finishes at
        // once.
        if (paintArgs.鲁() == 欷.鲁) {
            满 canvas = paintArgs.鴄();
            // With no active sheet, a different background colour is used.
            巾 background = this.ActiveSheet() == null ? canvas.__n566740bf94e7154d70afd76c((昮)6) : canvas.__n566740bf94e7154d70afd76c((昮)15);
            // The painter and style are made once and then reused; the message and layout are set
            // again on every paint.
            if (this.placeholderPainter == null) {
                canvas.艓();
                this.placeholderPainter = new 걉.鸊();
                this.placeholderPainter.鯾("Tahoma", 10.0, 愐.鯾, SpreadsheetGear.SystemColors.WindowText);
                this.placeholderStyle = new 깕();
            }
            this.placeholderPainter.鯾(this.GetPlaceholderMessage());
            this.placeholderPainter.鲁(this.ꭘ(), this.ViewportLeft(), this.ViewportFirstRow(), this.ViewportFirstColumn());
            this.placeholderPainter.鲁(canvas, this.placeholderStyle);
            this.placeholderPainter.䍢(canvas, this.placeholderStyle, background, null);
        }
        return AsyncBridge.鯾;
    }
    [System.Runtime.CompilerServices.SpecialName]
    private string GetPlaceholderMessage() {
        if (this.ActiveSheet() != null) {
            switch (this.ActiveSheet().Type) {
            case SpreadsheetGear.SheetType.XLMacrosheet:
                return "Macro Sheet Not Supported";
            case SpreadsheetGear.SheetType.VBModule:
                return "Visual Basic Module Sheet Not Supported";
            case SpreadsheetGear.SheetType.DialogSheet:
                return "Dialog Sheet Not Supported";
            default:
                break;
            }
        }
        // Any sheet type not listed, and also the case with no active sheet, falls through to this
        // general message.
        return "Invalid Workbook or Display Reference";
    }
    private void InvalidateRange() => this.ActiveRange().鲁((깪)50);
    private 걉 placeholderPainter;
    private 깕 placeholderStyle;
    private 觫 defaultResult;
    private 醘 defaultState;
    internal abstract 觫 CreateDefaultResult();
    internal abstract 醘 CreateDefaultState();
}
