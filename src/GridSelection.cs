/*
 * Manages an editable selection frame on a grid. The frame rectangle lives in the model, and
 * setting it lays out the inner layout again and places the panel in the width left over. Two
 * pointer handlers, one for active points and one for inactive points, are built once in the
 * constructor and chosen per point. MarkPending flags changes, ApplyPending turns the flag into an
 * invalidation plus a deferred reset, and the next Paint carries out that reset. Painting,
 * navigation and change notices each behave differently depending on whether the frame is in
 * editing state.
 */
using CellRect = PixelRect;
using EditOptions = InvalidationState;
using GridCanvas = Canvas;
using LineKind = PenKind;
using SheetDescriptor = ViewHost;
using SheetWindow = CellFormat;

internal abstract partial class GridSelection : GridElement
{
  internal GridSelection(SheetWindow window)
    : base(window)
  {
    this.inactiveHandler = this.CreateHandler(false);
    this.activeHandler = this.CreateHandler(true);
  }

  [System.Runtime.CompilerServices.SpecialName]
  internal override CellRect GetSelectionRect() => this.Model().Bounds();

  [System.Runtime.CompilerServices.SpecialName]
  internal override void SetSelectionRect(CellRect value)
  {
    // Returns early when the rectangle is unchanged, so setting the same value again does not
    // rearrange the layout and the panel.
    if (!CellRect.Differs(this.GetSelectionRect(), value))
      return;
    this.Model().SetBounds(value);
    int areaHeight;
    int innerHeight;
    int panelHeight;
    if (this.IsSimpleStyle())
    {
      areaHeight = this.FrameHeight();
      innerHeight = this.FrameHeight();
      panelHeight = this.FrameHeight();
    }
    else
    {
      // In the non-simple style the area, inner and panel heights are taken one, two and one less
      // than FrameHeight; with FrameHeight 5 that gives 4, 3 and 4.
      areaHeight = this.FrameHeight() - 1;
      innerHeight = this.FrameHeight() - 2;
      panelHeight = this.FrameHeight() - 1;
    }
    // Arrange gets the frame's top-left corner and the two heights, and returns the x position
    // where the panel starts.
    int panelLeft = this.Layout().Arrange(this.FrameLeft(), this.FrameTop(), areaHeight, innerHeight);
    // The panel gets the width the layout did not use: with FrameRight 20 and the layout ending at
    // 6, it spans 14.
    int panelWidth = this.FrameRight() - panelLeft;
    this.Panel().SetBounds(new CellRect(panelLeft, this.FrameTop(), panelWidth, panelHeight));
  }

  [System.Runtime.CompilerServices.SpecialName]
  internal int FrameLeft() => this.Model().Left();

  [System.Runtime.CompilerServices.SpecialName]
  internal int FrameTop() => this.Model().Top();

  [System.Runtime.CompilerServices.SpecialName]
  internal int FrameWidth() => this.Model().Width();

  [System.Runtime.CompilerServices.SpecialName]
  internal int FrameHeight() => this.Model().Height();

  [System.Runtime.CompilerServices.SpecialName]
  internal int FrameBottom() => this.Model().Bottom();

  [System.Runtime.CompilerServices.SpecialName]
  internal int FrameRight() => this.Model().Right();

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
  internal void SetEditing(bool value) => this.editing = value;

  [System.Runtime.CompilerServices.SpecialName]
  internal SheetWindow ActiveSheet() => this.Owner();

  [System.Runtime.CompilerServices.SpecialName]
  internal bool HasPendingChanges() => this.pendingChanges;

  /// <summary>
  /// Does nothing unless MarkPending was called since the last apply; otherwise it invalidates and
  /// leaves the layout reset to the next Paint.
  /// </summary>
  internal void ApplyPending()
  {
    if (!this.pendingChanges)
      return;
    this.Invalidate();
    this.needsReset = true;
    this.pendingChanges = false;
  }

  internal async System.Threading.Tasks.Task<PointerState> GetHandlerAsync(UiJob job, PointerInput point)
  {
    // No handler is offered when the active target is not editable; otherwise the point's IsActive
    // flag decides which handler is asked.
    if (!this.Commands().GetActiveTarget().IsEditable())
      return null;
    if (point.IsActive)
    {
      if (await AsyncBridge.Wrap<bool>(job, this.activeHandler.AcceptsAsync(job, point)))
        return this.activeHandler;
      return null;
    }
    if (await AsyncBridge.Wrap<bool>(job, this.inactiveHandler.AcceptsAsync(job, point)))
      return this.inactiveHandler;
    return null;
  }

  internal void MarkPending() => this.pendingChanges = true;

  internal override void OnSelectionChanged(SelectionChange change) => this.RaiseSelectionChanged(this.GetSelectionRect(), change);

  internal override void Paint(GridCanvas canvas)
  {
    // The reset runs at most once per ApplyPending, inside Paint, because Prepare needs the
    // canvas.
    if (this.needsReset)
    {
      this.Prepare(canvas, RefreshKind.None);
      this.ResetLayout();
      this.needsReset = false;
    }
    this.DrawBackground(canvas);
    this.BeginPaint(canvas, true);
    if (this.IsEditing())
    {
      if (canvas.IsVisible(this.GetSelectionRect()))
      {
        CanvasState state = canvas.State();
        // Zoom and scale are saved and forced to 100 while the editing frame is drawn, then
        // restored after PopClip.
        int zoom = state.Zoom();
        int scale = canvas.Scale();
        state.SetZoom(100);
        canvas.SetScale(100);
        canvas.PushClip(this.GetSelectionRect());
        // In the non-simple style the frame gets a window-colour fill, a grid border one pixel
        // inside its width and height, and two lines beside the header.
        if (!this.IsSimpleStyle())
        {
          CanvasBrush brush = canvas.GetSystemBrush(SystemColor.Window);
          this.Model().FillBackground(canvas, brush, null);
        }
        this.Panel().PaintHeader(canvas);
        if (!this.IsSimpleStyle())
        {
          CanvasPen pen = canvas.GetPen(LineKind.Grid);
          canvas.DrawRectangle(pen, this.FrameLeft(), this.FrameTop(), this.FrameWidth() - 1, this.FrameHeight() - 1);
        }
        this.Panel().PaintBody(canvas);
        this.Layout().Paint(canvas);
        if (!this.IsSimpleStyle())
        {
          // The header's bottom edge is passed as an x position: one line runs along the top from
          // the frame's left edge to it, and the other runs down from it to the frame bottom.
          int row = this.Panel().HeaderBounds().Bottom();
          CanvasPen pen = canvas.GetPen(LineKind.Grid);
          canvas.DrawLine(pen, this.FrameLeft(), this.FrameTop(), row, this.FrameTop());
          canvas.DrawLine(pen, row, this.FrameTop(), row, this.FrameBottom());
        }
        canvas.PopClip();
        state.SetZoom(zoom);
        canvas.SetScale(scale);
      }
    }
    else
    {
      this.Panel().PaintInactive(canvas);
      this.Layout().PaintInactive(canvas);
    }
    this.EndPaint(canvas, true);
  }

  internal async System.Threading.Tasks.Task DispatchAsync(
    UiJob job,
    bool forward)
  {
    if (!this.IsEditing())
      return;
    // While the current editor is editing, a step onto a target that exists but is disabled raises
    // an alert and stops before confirming; a null target goes through.
    if (this.CurrentEdit().IsEditing())
    {
      NavigationTarget target = forward ? this.Panel().NextTarget() : this.Panel().PreviousTarget();
      if (target != null && !target.IsEnabled())
      {
        Dialogs.Alert();
        return;
      }
    }
    // The move happens only after the sheet confirms, so a false answer leaves the position where
    // it was.
    if (!await AsyncBridge.Wrap<bool>(job, this.ActiveSheet().ConfirmAsync(job, default)))
      return;
    if (forward)
      await AsyncBridge.Wrap(job, this.Panel().MoveNextAsync(job));
    else
      await AsyncBridge.Wrap(job, this.Panel().MovePreviousAsync(job));
  }

  [System.Runtime.CompilerServices.SpecialName]
  private SelectionEditorBase CurrentEdit() => this.Closer().Editor();

  [System.Runtime.CompilerServices.SpecialName]
  protected override EditOptions GetEditOptions() => this.Commands().GetOptions();

  [System.Runtime.CompilerServices.SpecialName]
  private SheetCommandBase Commands() => this.ActiveSheet().GetSheetCommand();

  [System.Runtime.CompilerServices.SpecialName]
  private WorkbookCloser Closer() => this.ActiveSheet().GetCloser();

  /// <summary>
  /// Change notices reach the sheet command only while editing, so selection changes made outside
  /// edit mode raise nothing.
  /// </summary>
  protected override void RaiseSelectionChanged(CellRect rect, SelectionChange change)
  {
    if (!this.IsEditing())
      return;
    this.ActiveSheet().GetSheetCommand().RaiseChanged(change);
  }
}
