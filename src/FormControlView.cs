/*
 * Base view for a form control shape, such as a list box or scroll bar, drawn on a sheet. It reads
 * the control's format values and pushes user changes back. The owner link supplies both the
 * command context and the sheet view, and Release clears it to detach the view. A value change on
 * a control with a linked cell runs as a range command through the owner's context. Without a
 * linked cell, the value is written to the control itself. Errors become tasks that go to the
 * workbook's error handler while the view is still attached.
 */
using System.Collections.Generic;
using System.Globalization;
using RangeCommands = RangeCommand;

internal abstract class FormControlView : ShapeView {
    private ControlHost owner;
    private int index;
    internal abstract void SetState(ViewState state);
    internal FormControlView(ControlHost owner, ShapeItem entry, int index) : base(entry) {
        this.owner = owner;
        this.index = index;
    }
    internal double GetLargeChange() {
        return this.GetControlFormat().LargeChange;
    }
    internal int GetListIndex() {
        return this.GetControlFormat().ListIndex;
    }
    /// <summary>
    /// A list index equal to the current one does nothing and returns a completed task. When the
    /// control has a linked cell, the change runs as a ListBoxEntry command for that cell.
    /// Otherwise the index is set directly on the control.
    /// </summary>
    internal System.Threading.Tasks.Task SetListIndex(UiJob job, int listIndex) {
        try {
            ShapeImpl.ControlShapeImpl control = GetControlImpl();
            if (control.ListIndex != listIndex) {
                SpreadsheetGear.IRange linkedCell = control.GetLinkedCell();
                if (linkedCell != null) {
                    RangeCommands.ListBoxEntry command = new RangeCommands.ListBoxEntry(linkedCell, control, listIndex);
                    return ExecuteCommand(job, command);
                }
                control.ListIndex = listIndex;
            }
        } catch (System.Exception ex) {
            // Exceptions are not rethrown. OnError turns them into a task tied to the job.
            return AsyncBridge.Attach(job, OnError(job, ex));
        }
        return AsyncBridge.Completed;
    }
    internal double GetMax() {
        return this.GetControlFormat().Max;
    }
    internal double GetMin() {
        return this.GetControlFormat().Min;
    }
    internal double GetSmallChange() {
        return this.GetControlFormat().SmallChange;
    }
    internal virtual double GetValue() {
        return this.GetControlFormat().Value;
    }
    /// <summary>
    /// Works like SetListIndex, but uses a ScrollBarEntry command for the value when a linked cell
    /// exists.
    /// </summary>
    internal virtual System.Threading.Tasks.Task SetValue(UiJob job, double value) {
        try {
            ShapeImpl.ControlShapeImpl control = GetControlImpl();
            if (control.Value != value) {
                SpreadsheetGear.IRange linkedCell = control.GetLinkedCell();
                if (linkedCell != null) {
                    RangeCommands.ScrollBarEntry command = new RangeCommands.ScrollBarEntry(linkedCell, control, value);
                    return ExecuteCommand(job, command);
                }
                control.Value = value;
            }
        } catch (System.Exception ex) {
            return AsyncBridge.Attach(job, OnError(job, ex));
        }
        return AsyncBridge.Completed;
    }
    internal NumberFormatInfo GetFormatInfo() {
        return GetWorkbook().GetFormatInfo();
    }
    /// <summary>
    /// Both checks go through owner, so both turn false after Release sets it to null.
    /// </summary>
    internal bool HasOwnerShape() {
        return GetCommandContext() != null;
    }
    internal bool HasControl() {
        return GetSheetView() != null;
    }
    internal SpreadsheetGear.Shapes.IControlFormat GetControlFormat() {
        return base.GetShape().ControlFormat;
    }
    internal ShapeImpl.ControlShapeImpl GetControlImpl() {
        return (ShapeImpl.ControlShapeImpl)this.GetControlFormat();
    }
    internal int GetIndex() {
        return index;
    }
    internal ControlHost GetParent() {
        return owner;
    }
    internal SheetCommandBase GetCommandContext() {
        if (owner == null) {
            return null;
        }
        return owner.GetContext();
    }
    internal WorkbookCloser GetWorkbook() {
        return GetCommandContext().GetWorkbook();
    }
    internal virtual bool CanRefresh() {
        return true;
    }
    internal bool IsViewReady() {
        SheetView view = GetSheetView();
        return view != null && view.IsActive();
    }
    internal SheetView GetSheetView() {
        return owner?.GetSheetView();
    }
    /// <summary>
    /// Calls to this method are dropped from builds that do not define DEBUG.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    internal void CheckAttached() {
        HasControl();
    }
    /// <summary>
    /// Does nothing when CanRefresh returns false. Otherwise it picks Normal or Disabled from the
    /// shape's enabled state.
    /// </summary>
    internal virtual void RefreshState() {
        if (CanRefresh()) {
            if (base.IsEnabled()) {
                SetState(ViewState.Normal);
                return;
            }
            SetState(ViewState.Disabled);
        }
    }
    /// <summary>
    /// Clears owner before the base release runs. Later command, error and queue calls then find no
    /// context or view and return early.
    /// </summary>
    internal override void Release() {
        owner = null;
        base.Release();
    }
    internal System.Threading.Tasks.Task ExecuteCommand(UiJob job, SpreadsheetGear.Commands.Command command) {
        // Skipped after disposal or after Release, and a completed task is returned instead.
        if (!base.IsDisposed() && HasOwnerShape()) {
            return GetCommandContext().Execute(job, command, false);
        }
        return AsyncBridge.Completed;
    }
    internal List<string> GetListItems(bool expanded, out int topIndex) {
        List<string> items = GetParent().GetOwner().GetControlItems(base.GetShapeInfo(), GetIndex(), expanded, out topIndex);
        // The top index reported by the owner is moved back three rows and clamped at zero. For
        // example, 5 becomes 2, and 1 becomes 0.
        topIndex = System.Math.Max(topIndex - 3, 0);
        return items;
    }
    internal virtual System.Threading.Tasks.Task OnError(UiJob job, System.Exception exception) {
        return AsyncBridge.Attach(job, ReportError(job, exception));
    }
    internal System.Threading.Tasks.Task ReportError(UiJob job, System.Exception exception) {
        // Errors are passed on only while the view is live and attached. Otherwise they are
        // dropped and a completed task is returned.
        if (!base.IsDisposed() && HasControl()) {
            return AsyncBridge.Attach(job, GetWorkbook().HandleError(job, exception));
        }
        return AsyncBridge.Completed;
    }
    internal void QueueOnView(UiJob.Kind kind, System.Action<UiJob> callback) {
        SheetView view = GetSheetView();
        if (view != null) {
            view.Enqueue(kind, job => {
                // The view is captured when the work is queued and checked again when it runs. If
                // the control was released, or is now shown by another view, the callback is
                // skipped.
                if (object.ReferenceEquals(view, GetSheetView())) {
                    callback.Invoke(job);
                }
            });
        }
    }
}
