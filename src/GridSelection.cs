using CanvasBrush = 巾;
using CellRect = PixelRect;
using EditOptions = InvalidationState;
using GridCanvas = Canvas;
using GridHandler = 醘;
using LineKind = PenKind;
using SheetDescriptor = ViewHost;
using SheetWindow = CellFormat;

internal abstract partial class GridSelection : GridElement
{
  internal GridSelection(SheetWindow A_0)
    : base((CellFormat) A_0)
  {
    this.inactiveHandler = this.CreateHandler(false);
    this.activeHandler = this.CreateHandler(true);
  }

  [System.Runtime.CompilerServices.SpecialName]
  internal override CellRect GetSelectionRect() => this.Model().Bounds();

  [System.Runtime.CompilerServices.SpecialName]
  internal override void SetSelectionRect(CellRect A_0)
  {
    // Setting an equal rectangle is a no-op and skips the relayout below.
    if (!CellRect.Differs(this.GetSelectionRect(), A_0))
      return;
    this.Model().SetBounds(A_0);
    int nSheetRow;
    int nFirstColumn;
    int nCount;
    if (this.IsSimpleStyle())
    {
      nSheetRow = this.StartColumn();
      nFirstColumn = this.StartColumn();
      nCount = this.StartColumn();
    }
    else
    {
      // In the non-simple style the row, first column and count are taken one, two and one less
      // than StartColumn; with StartColumn 5 that gives 4, 3 and 4.
      nSheetRow = this.StartColumn() - 1;
      nFirstColumn = this.StartColumn() - 2;
      nCount = this.StartColumn() - 1;
    }
    int num = this.Layout().Arrange(this.StartRow(), this.EndRow(), nSheetRow, nFirstColumn);
    // The panel gets the rows the layout did not use: with 20 total rows and 6 arranged, it spans
    // 14.
    int nRow = this.TotalRows() - num;
    this.Panel().SetBounds(new CellRect(num, this.EndRow(), nRow, nCount));
  }

  [System.Runtime.CompilerServices.SpecialName]
  internal int StartRow() => this.Model().StartRow();

  [System.Runtime.CompilerServices.SpecialName]
  internal int EndRow() => this.Model().EndRow();

  [System.Runtime.CompilerServices.SpecialName]
  internal int EndColumn() => this.Model().EndColumn();

  [System.Runtime.CompilerServices.SpecialName]
  internal int StartColumn() => this.Model().StartColumn();

  [System.Runtime.CompilerServices.SpecialName]
  internal int SheetColumnCount() => this.Model().SheetColumnCount();

  [System.Runtime.CompilerServices.SpecialName]
  internal int TotalRows() => this.Model().TotalRows();

  [System.Runtime.CompilerServices.SpecialName]
  internal SheetDescriptor SheetInfo() => this.ActiveSheet().GetActiveSheetInfo();

  [System.Runtime.CompilerServices.SpecialName]
  internal override GridFeatures GetFeatures()
  {
    return GridFeatures.Selection;
  }

  [System.Runtime.CompilerServices.SpecialName]
  internal bool IsEditing() => this.editing;

  [System.Runtime.CompilerServices.SpecialName]
  internal void SetEditing(bool A_0) => this.editing = A_0;

  [System.Runtime.CompilerServices.SpecialName]
  internal SheetWindow ActiveSheet() => (SheetWindow) this.Owner();

  [System.Runtime.CompilerServices.SpecialName]
  internal bool HasPendingChanges() => this.pendingChanges;

  internal void ApplyPending()
  {
    // Only the first call after MarkPending has an effect; the layout reset itself is deferred to
    // the next Paint.
    if (!this.pendingChanges)
      return;
    this.Invalidate();
    this.needsReset = true;
    this.pendingChanges = false;
  }

  internal async System.Threading.Tasks.Task<GridHandler> GetHandlerAsync(UiJob A_0, 唶 A_1)
  {
    // A read-only sheet offers no handler at all, whatever the context.
    if (!this.Commands().GetActiveTarget().IsEditable())
      return (GridHandler) null;
    // Active and inactive contexts each consult their own handler, created once in the
    // constructor.
    if (A_1.IsActive)
    {
      if (await AsyncBridge.Wrap<bool>(A_0, this.activeHandler.瑭(A_0, A_1)))
        return this.activeHandler;
      return (GridHandler) null;
    }
    if (await AsyncBridge.Wrap<bool>(A_0, this.inactiveHandler.瑭(A_0, A_1)))
      return this.inactiveHandler;
    return (GridHandler) null;
  }

  internal void MarkPending() => this.pendingChanges = true;

  internal override void OnSelectionChanged(SelectionChange A_0) => this.RaiseSelectionChanged(this.GetSelectionRect(), A_0);

  internal override void Paint(GridCanvas A_0)
  {
    // Deferred reset from ApplyPending runs before anything is drawn, so the paint below uses the
    // fresh layout.
    if (this.needsReset)
    {
      this.Prepare(A_0, RefreshKind.None);
      this.ResetLayout();
      this.needsReset = false;
    }
    this.DrawBackground(A_0);
    this.BeginPaint(A_0, true);
    if (this.IsEditing())
    {
      if (A_0.IsVisible(this.GetSelectionRect()))
      {
        // Zoom and scale are forced to 100 while the frame is drawn and restored afterwards; the
        // clip is pushed and popped in the same span, so an exception in between leaves them
        // altered.
        CanvasState state = A_0.State();
        int num1 = state.Zoom();
        int num2 = A_0.Scale();
        state.SetZoom(100);
        A_0.SetScale(100);
        A_0.PushClip(this.GetSelectionRect());
        if (!this.IsSimpleStyle())
        {
          CanvasBrush brush = A_0.__n566740bf94e7154d70afd76c(昮.Window);
          ((IBackgroundPainter) this.Model()).FillBackground(A_0, brush, (CanvasPen) null);
        }
        this.Panel().PaintHeader(A_0);
        if (!this.IsSimpleStyle())
        {
          CanvasPen pen = A_0.GetPen(LineKind.Grid);
          A_0.DrawRectangle(pen, this.StartRow(), this.EndRow(), this.EndColumn() - 1, this.StartColumn() - 1);
        }
        this.Panel().PaintBody(A_0);
        this.Layout().Paint(A_0);
        if (!this.IsSimpleStyle())
        {
          // The divider lines start at the bottom of the header area.
          int row = this.Panel().HeaderBounds().Bottom();
          CanvasPen pen = A_0.GetPen(LineKind.Grid);
          A_0.DrawLine(pen, this.StartRow(), this.EndRow(), row, this.EndRow());
          A_0.DrawLine(pen, row, this.EndRow(), row, this.SheetColumnCount());
        }
        A_0.PopClip();
        state.SetZoom(num1);
        A_0.SetScale(num2);
      }
    }
    else
    {
      this.Panel().PaintInactive(A_0);
      this.Layout().PaintInactive(A_0);
    }
    this.EndPaint(A_0, true);
  }

  internal async System.Threading.Tasks.Task DispatchAsync(
    UiJob A_0,
    bool A_1)
  {
    // Navigation only applies while editing.
    if (!this.IsEditing())
      return;
    if (this.CurrentEdit().IsEditing())
    {
      // Moving onto a disabled target alerts and stops before ending the current edit, so the edit
      // stays open.
      NavigationTarget target = A_1 ? this.Panel().NextTarget() : this.Panel().PreviousTarget();
      if (target != null && !target.IsEnabled())
      {
        Dialogs.Alert();
        return;
      }
    }
    // If ending the edit is refused, the cursor does not move.
    if (!await AsyncBridge.Wrap<bool>(A_0, this.ActiveSheet().ConfirmAsync(A_0, default)))
      return;
    if (A_1)
      await AsyncBridge.Wrap(A_0, this.Panel().MoveNextAsync(A_0));
    else
      await AsyncBridge.Wrap(A_0, this.Panel().MovePreviousAsync(A_0));
  }

  [System.Runtime.CompilerServices.SpecialName]
  private SelectionEditorBase CurrentEdit() => this.Closer().Editor();

  [System.Runtime.CompilerServices.SpecialName]
  protected override EditOptions GetEditOptions() => this.Commands().GetOptions();

  [System.Runtime.CompilerServices.SpecialName]
  private SheetCommandBase Commands() => this.ActiveSheet().GetSheetCommand();

  [System.Runtime.CompilerServices.SpecialName]
  private WorkbookCloser Closer() => this.ActiveSheet().GetCloser();

  protected override void RaiseSelectionChanged(CellRect A_0, SelectionChange A_1)
  {
    // Selection notifications are suppressed while not editing.
    if (!this.IsEditing())
      return;
    this.ActiveSheet().GetSheetCommand().RaiseChanged(A_1);
  }
}
