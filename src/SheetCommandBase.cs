/*
 * Routes change notifications from a workbook model into invalidation requests on one active view
 * target, picked from a worksheet, chart and workbook target that subclasses create. OnChanged
 * sorts each event by kind and calls a private helper. The helpers that take a sheet, range, shape
 * list, chart or workbook do nothing while the shared InvalidationState is suspended, and mark the
 * target only when it shows that sheet or workbook. Row changes are gathered into a pending span
 * that Refresh flushes, together with a possible full reset, between BeginRefresh and EndRefresh,
 * and Refresh asks the context for another update if changes remain. Commit rebuilds the targets
 * when Defer was called before it, then picks the target for the context's active sheet.
 */
using CellBlock = CellRange;
using SpreadsheetGear;
using SpreadsheetGear.Charts;
using SpreadsheetGear.Shapes;
using ActiveSheetInfo = ViewHost;
using EditorContext = CellFormat;
using TargetBase = ViewTree.Node;
using ViewTarget = SheetView;
using ViewportInfo = PixelRect;

internal abstract partial class SheetCommandBase
{
	/// <summary>
	/// Supplies the sheet view, closer, active sheet info and update requests; it is also compared
	/// by reference with an event's source to accept only this window's own selection, scroll, zoom
	/// and pane events.
	/// </summary>
	private EditorContext context;

	/// <summary>
	/// Null until ResolveTarget first runs, so GetActiveTarget falls back to workbookTarget until
	/// then.
	/// </summary>
	private ViewTarget activeTarget;

	private ViewTarget sheetTarget;

	private ViewTarget chartTarget;

	private ViewTarget workbookTarget;

	/// <summary>
	/// Set by Commit to the target in use before a deferred rebuild; ApplyAction restores the
	/// action from it once and then clears it.
	/// </summary>
	private ViewTarget pendingTarget;

	/// <summary>
	/// Shared flag state: its suspended state gates most of the work below, and its pending changes
	/// decide whether Refresh requests another update.
	/// </summary>
	private InvalidationState options;

	private IndexMap indexMap;

	/// <summary>
	/// Rows reported by row events, kept as one span with both columns 0 until FlushPendingRows;
	/// hasPendingRange tells whether this span is in use.
	/// </summary>
	private CellBlock pendingRange;

	/// <summary>
	/// Set by shape-selection events and cleared by a window's cell-selection event or
	/// ClearSelectionOnly.
	/// </summary>
	private bool selectionOnly;

	/// <summary>
	/// Set by a Reset event or by dirty with pending changes; ApplyRefresh consumes it with a full
	/// reset of the target.
	/// </summary>
	private bool needsRefresh;

	private bool hasPendingRange;

	/// <summary>
	/// Set by Defer; the next Commit rebuilds all three targets and clears it.
	/// </summary>
	private bool deferred;

	/// <summary>
	/// Set by MarkDirty; ApplyRefresh turns it into a reset only if changes are pending, and clears
	/// it either way.
	/// </summary>
	private bool dirty;

	internal abstract Canvas CreateAction();

	protected abstract ViewTarget CreateChartTarget();

	protected abstract ViewTarget CreateWorkbookTarget();

	protected abstract ViewTarget CreateSheetTarget();

	/// <summary>
	/// Every scroll, invalidate, header and grid flag is set at the start, so the first state is
	/// fully invalidated.
	/// </summary>
	internal SheetCommandBase(EditorContext context)
	{
		this.context = context;
		// The targets are created before the index map receives this instance.
		CreateTargets();
		indexMap = new IndexMap(this);
		options = new InvalidationState();
		options.Set(ScrollFlags.All);
		options.Set(InvalidateFlags.All);
		options.Set(HeaderFlags.All);
		options.Set(GridFlags.All);
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal ViewportInfo GetViewport()
	{
		// The viewport getters all read the current active target, so their values follow any
		// switch made by ResolveTarget.
		return GetActiveTarget().Viewport();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal int GetViewportLeft()
	{
		return GetActiveTarget().ViewportLeft();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal int GetViewportTop()
	{
		return GetActiveTarget().ViewportTop();
	}

	/// <summary>
	/// Returns ViewportWidth of the active target, which SetViewport also compares
	/// against the requested width.
	/// </summary>
	[System.Runtime.CompilerServices.SpecialName]
	internal int GetViewportWidth()
	{
		return GetActiveTarget().ViewportWidth();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal int GetViewportHeight()
	{
		return GetActiveTarget().ViewportHeight();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal int GetViewportBottom()
	{
		return GetActiveTarget().ViewportBottom();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal int GetViewportRight()
	{
		return GetActiveTarget().ViewportRight();
	}

	internal SheetView GetSheetView()
	{
		return GetContext().GetSheetView();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal bool HasPendingChanges()
	{
		// True if either the shared options or the active target still hold changes; Refresh uses
		// it to request a follow-up update and ApplyRefresh to turn dirty into a reset.
		return GetOptions().HasChanges() || GetActiveTarget().HasChanges();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal bool IsSelectionOnly()
	{
		return selectionOnly;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal InvalidationState GetOptions()
	{
		return options;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal ViewTarget GetActiveTarget()
	{
		if (activeTarget != null)
		{
			return activeTarget;
		}
		return workbookTarget;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal WorkbookCloser GetWorkbook()
	{
		return GetContext().GetCloser();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal EditorContext GetContext()
	{
		return context;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal WorksheetTarget GetSheetTarget()
	{
		// The as cast yields null whenever the active target is not a WorksheetTarget.
		return GetActiveTarget() as WorksheetTarget;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal Document GetWorkbookTarget()
	{
		// The as cast yields null whenever the active target is not a Document.
		return GetActiveTarget() as Document;
	}

	internal void MarkDirty()
	{
		dirty = true;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal bool HasDeferredUpdate()
	{
		// True from Defer until the next Commit, or while the options report a pending state.
		return deferred || GetOptions().IsPending();
	}

	internal void Commit()
	{
		// On a deferred commit the old active target is remembered before all targets are released
		// and recreated, so ApplyAction can restore the action from it.
		if (deferred)
		{
			pendingTarget = GetActiveTarget();
			ReleaseTargets();
			CreateTargets();
			deferred = false;
		}
		// Runs on every commit, deferred or not, to pick the target for the current active sheet.
		ResolveTarget();
	}

	internal void ClearSelectionOnly()
	{
		selectionOnly = false;
	}

	/// <summary>
	/// Releases the three stored targets; activeTarget keeps pointing at its old instance until
	/// ResolveTarget replaces it.
	/// </summary>
	internal virtual void ReleaseTargets()
	{
		chartTarget.Release();
		workbookTarget.Release();
		sheetTarget.Release();
	}

	internal void Defer()
	{
		deferred = true;
	}

	internal void RequestUpdate(UpdateKind kind)
	{
		// Asks the context to redraw the active target's current viewport, tagged as a viewport
		// update of the given kind.
		GetContext().RequestUpdate(this.GetViewport(), UpdateReason.Viewport, kind);
	}

	internal void RequestUpdate(UpdateKind kind, InvalidateFlags flags)
	{
		GetOptions().Set(flags);
		RequestUpdate(kind);
	}

	internal void SetViewport(ViewportInfo viewport)
	{
		ViewTarget target = GetActiveTarget();
		// Only a change of size counts. A viewport that only moves does not reset the target or
		// force a full invalidate.
		if (target.ViewportWidth() != viewport.Width() || target.ViewportHeight() != viewport.Height())
		{
			target.SetViewport(viewport);
			// OnTargetChanged invalidates the whole target unless a subclass overrides it.
			OnTargetChanged();
		}
	}

	internal int MapToView(int index)
	{
		return indexMap.ToView(index);
	}

	internal int MapToModel(int index)
	{
		return indexMap.ToModel(index);
	}

	protected void Refresh(UpdateKind kind)
	{
		// The order is fixed: flush the pending rows, then a possible full reset, both inside one
		// Begin/End bracket on the target.
		BeginRefresh();
		FlushPendingRows();
		ApplyRefresh();
		EndRefresh();
		// A follow-up update is requested only when the options or the active target still report
		// changes after the bracket.
		if (HasPendingChanges())
		{
			RequestUpdate(kind);
		}
	}

	protected virtual void OnTargetChanged()
	{
		GetActiveTarget().InvalidateAll();
	}

	protected void InvalidateSelection()
	{
		GetOptions().Set(InvalidateFlags.Selection);
	}

	/// <summary>
	/// Each event is mapped to the narrowest invalidation. InvalidateSheet's booleans are, in
	/// order, headers, gridlines, cells, layout, scroll, relayout, shapes and outline;
	/// InvalidateRange's are layout, scroll, relayout, includeMerged and includeOverflow. Reset
	/// events only set needsRefresh and row events only extend the pending span, so both take
	/// effect at the next Refresh, while a Refresh event runs one at once. Kinds without a case
	/// have no effect.
	/// </summary>
	internal void OnChanged(object sender, ChangeEventArgs e)
	{
		ChangeKind kind = e.GetKind();
		switch (kind)
		{
		case ChangeKind.Reset:
			needsRefresh = true;
			break;
		case ChangeKind.Range:
			switch (e.GetRangeChangeKind())
			{
			case RangeChangeKind.ColumnWidths:
				// Column widths redraw headers, gridlines and cells, relayout the target and mark
				// the shapes layer; row heights below do the same without shapes.
				InvalidateSheet(e.GetRange().Worksheet, true, true, true, false, false, true, true, false);
				break;
			case RangeChangeKind.RowHeights:
				InvalidateSheet(e.GetRange().Worksheet, true, true, true, false, false, true, false, false);
				break;
			case RangeChangeKind.Values:
				// A value change marks only the range's cells, merged areas included, with no
				// layout, scroll or relayout; formats add scroll, relayout and overflow.
				InvalidateRange(e.GetRange(), false, false, false, true, false);
				break;
			case RangeChangeKind.Formats:
				InvalidateRange(e.GetRange(), false, true, true, true, true);
				break;
			case RangeChangeKind.All:
				InvalidateRange(e.GetRange(), true, true, true, true, true);
				break;
			case RangeChangeKind.Inserted:
			case RangeChangeKind.Deleted:
				// Insertions, deletions and merges redraw headers, gridlines and cells, mark
				// layout and relayout the target.
				InvalidateSheet(e.GetRange().Worksheet, true, true, true, true, false, true, false, false);
				break;
			case RangeChangeKind.Merged:
				InvalidateSheet(e.GetRange().Worksheet, true, true, true, true, false, true, false, false);
				break;
			case RangeChangeKind.Hidden:
				// Hiding redraws headers, gridlines and cells only, with no layout or relayout.
				InvalidateSheet(e.GetRange().Worksheet, true, true, true, false, false, false, false, false);
				break;
			}
			break;
		case ChangeKind.Refresh:
			Refresh(UpdateKind.Recalculated);
			break;
		case ChangeKind.Rows:
		{
			CellBlock block = e.GetBlock();
			AddPendingRows(e.GetWorksheet(), block.GetRow1(), block.GetRow2());
			break;
		}
		case ChangeKind.Shapes:
			switch (e.GetShapeChangeKind())
			{
			case ShapeChangeKind.Added:
			case ShapeChangeKind.Removed:
				// Adding or removing shapes marks only the pictures overlay.
				InvalidateOverlays(e.GetShapes(), false, true, false, false);
				break;
			case ShapeChangeKind.Moved:
			case ShapeChangeKind.Resized:
			{
				ShapeList shapes = e.GetShapes();
				InvalidateOverlays(shapes, false, true, false, false);
				// A move or resize also redraws the single anchor cell when the event carries one;
				// an anchor at row 4, column 2 marks the block 4,2 to 4,2 with no layout.
				CellAnchor anchor = e.GetAnchor();
				if (anchor == null)
				{
					break;
				}
				int row = anchor.GetRow();
				int column = anchor.GetColumn();
				InvalidateCells((IWorksheet)shapes.GetSheet(), row, column, row, column, false, false, false);
				break;
			}
			case ShapeChangeKind.Visibility:
				InvalidateOverlays(e.GetShapes(), false, false, false, true);
				break;
			case ShapeChangeKind.Formatted:
			{
				// The pictures overlay is included only if at least one shape in the list is a
				// picture, and the loop stops at the first one; the shapes overlay is marked in
				// every case here.
				bool hasPicture = false;
				ShapeList shapes = e.GetShapes();
				for (int i = 0; i < shapes.Count; i++)
				{
					if (shapes.GetItem(i).IsPicture())
					{
						hasPicture = true;
						break;
					}
				}
				InvalidateOverlays(e.GetShapes(), false, hasPicture, true, false);
				break;
			}
			case ShapeChangeKind.Text:
				InvalidateOverlays(e.GetShapes(), false, true, true, false);
				break;
			case ShapeChangeKind.Anchored:
				InvalidateSheetLayout((ISheet)e.GetShapes().GetSheet());
				break;
			case ShapeChangeKind.Ordered:
				// A change of z-order marks only the controls overlay.
				InvalidateOverlays(e.GetShapes(), true, false, false, false);
				break;
			}
			break;
		case ChangeKind.Chart:
			switch (e.GetChartChangeKind())
			{
			case ChartChangeKind.SeriesValues:
			case ChartChangeKind.SeriesAdded:
			case ChartChangeKind.SeriesRemoved:
			case ChartChangeKind.Points:
			case ChartChangeKind.Trendline:
				// Data changes redraw only the series part; the cases below widen the parts with
				// the reach of the change, Type redraws all of them and a rename redraws nothing.
				InvalidateChart(e.GetChart(), ChartParts.Series);
				break;
			case ChartChangeKind.SeriesFormat:
			case ChartChangeKind.Labels:
				InvalidateChart(e.GetChart(), ChartParts.Series | ChartParts.DataLabels);
				break;
			case ChartChangeKind.AxisLabels:
				InvalidateChart(e.GetChart(), ChartParts.Series | ChartParts.DataLabels | ChartParts.Axes);
				break;
			case ChartChangeKind.Area:
			case ChartChangeKind.Plot:
				InvalidateChart(e.GetChart(), ChartParts.Series | ChartParts.PlotArea | ChartParts.ChartArea);
				break;
			case ChartChangeKind.Legend:
			case ChartChangeKind.LegendEntry:
				InvalidateChart(e.GetChart(), ChartParts.Legend);
				break;
			case ChartChangeKind.Title:
				InvalidateChart(e.GetChart(), ChartParts.Title);
				break;
			case ChartChangeKind.Style:
				InvalidateChart(e.GetChart(), ChartParts.Style);
				break;
			case ChartChangeKind.Axis:
				InvalidateChart(e.GetChart(), ChartParts.Axes);
				break;
			case ChartChangeKind.Layout:
				InvalidateChart(e.GetChart(), ChartParts.DataLabels | ChartParts.Series | ChartParts.Gridlines | ChartParts.Axes | ChartParts.Title | ChartParts.PlotArea | ChartParts.ChartArea);
				break;
			case ChartChangeKind.Type:
				InvalidateChart(e.GetChart(), ChartParts.All);
				break;
			case ChartChangeKind.Name:
				break;
			}
			break;
		case ChangeKind.Sheet:
			switch (e.GetSheetChangeKind())
			{
			case SheetChangeKind.Layout:
				InvalidateSheetLayout(e.GetSheet());
				break;
			case SheetChangeKind.Display:
				InvalidateSheet(e.GetSheet(), true, true, true, false, false, true, false, false);
				break;
			case SheetChangeKind.Objects:
				InvalidateSheetOverlays(e.GetSheet(), false, true, false, false);
				break;
			}
			break;
		case ChangeKind.Block:
		{
			CellBlock block = e.GetBlock();
			InvalidateCells(e.GetWorksheet(), block.GetRow1(), block.GetColumn1(), block.GetRow2(), block.GetColumn2(), true, true, true);
			break;
		}
		case ChangeKind.Workbook:
			switch (e.GetWorkbookChangeKind())
			{
			case WorkbookChangeKind.Names:
				InvalidateWorkbookLayout(e.GetWorkbook());
				break;
			case WorkbookChangeKind.Objects:
				InvalidateOverlays(e.GetWorkbook(), true, false, false, false);
				break;
			case WorkbookChangeKind.Styles:
			case WorkbookChangeKind.Theme:
				InvalidateWorkbook(e.GetWorkbook());
				break;
			}
			break;
		case ChangeKind.Calculation:
		{
			CalculationKind calculation = e.GetCalculationKind();
			// Only full and partial recalculations mark cells, and then for the whole workbook the
			// active target shows rather than one sheet.
			if (calculation != CalculationKind.Full && calculation != CalculationKind.Partial)
			{
				break;
			}
			InvalidateWorkbookCells(e.GetScope().Workbook);
			break;
		}
		case ChangeKind.Window:
			switch (e.GetWindowChangeKind())
			{
			case WindowChangeKind.Scrolled:
				InvalidateScroll(e.GetWindow().Worksheet, false);
				break;
			case WindowChangeKind.Display:
				InvalidateSheet(e.GetWindow().Worksheet, true, true, true, true, false, false, false, false);
				break;
			case WindowChangeKind.Panes:
				// With every flag false this still calls Invalidate with no flags and redraws the
				// background layer, without relayout.
				InvalidateSheet(e.GetWindow().Worksheet, false, false, false, false, false, false, false, false);
				break;
			case WindowChangeKind.Zoom:
				InvalidateSheet(e.GetWindow().Worksheet, true, true, true, false, true, false, false, false);
				break;
			case WindowChangeKind.Selection:
				// selectionOnly is cleared first; then gridlines, cells, scroll and the outline
				// are redrawn.
				this.ClearSelectionOnly();
				InvalidateSheet(e.GetWindow().Worksheet, false, true, true, false, true, false, false, true);
				break;
			case WindowChangeKind.ShapeSelection:
			{
				RangeAdapter.WindowInfo window = e.GetWindow();
				ISheet sheet = window.GetOwner().AsSheet();
				// Ignored unless the window's sheet is the one shown.
				if (GetActiveTarget().ActiveSheet() != sheet)
				{
					break;
				}
				IShapeRange selection = window.ShapeSelection;
				if (selection != null)
				{
					// True only for a single comment shape; two comments or one picture give
					// false, while no shape selection at all gives true.
					selectionOnly = selection.Count == 1 && ((ShapeImpl)selection[0]).GetKind() == ShapeImpl.ShapeKind.Comment;
				}
				else
				{
					selectionOnly = true;
				}
				InvalidateScroll(sheet, true);
				break;
			}
			case WindowChangeKind.SheetActivated:
			{
				ISheet sheet = e.GetWindow().GetOwner().AsSheet();
				// A chart sheet resets the whole target through OnTargetChanged and redraws cells,
				// legend and shapes; a worksheet redraws headers, gridlines, cells and shapes.
				if (sheet.Type == SheetType.Chart)
				{
					InvalidateSheetContent(sheet, true, true, true, true);
					break;
				}
				InvalidateSheet(sheet, true, true, true, false, false, false, true, false);
				break;
			}
			case WindowChangeKind.Activated:
				break;
			}
			break;
		case ChangeKind.Selection:
			// Selection, scroll, zoom and pane events count only when they come from this window's
			// own context; zoom and panes also mark layout.
			if (GetContext() == e.GetSource())
			{
				InvalidateSelection();
			}
			break;
		case ChangeKind.Scroll:
			if (GetContext() == e.GetSource())
			{
				InvalidateScroll(false);
			}
			break;
		case ChangeKind.Zoom:
			if (GetContext() == e.GetSource())
			{
				InvalidateScroll(true);
			}
			break;
		case ChangeKind.Panes:
			if (GetContext() == e.GetSource())
			{
				InvalidateScroll(true);
			}
			break;
		}
	}

	/// <summary>
	/// Each area of a multi-area range is marked on its own; the last row is Row + RowCount - 1, so
	/// an area at row 10 with 3 rows covers rows 10 to 12. Relayout runs even when the range is on
	/// another sheet, as long as updates are not suspended.
	/// </summary>
	private void InvalidateRange(IRange range, bool layout, bool scroll, bool relayout, bool includeMerged, bool includeOverflow)
	{
		if (GetOptions().IsSuspended())
		{
			return;
		}
		ViewTarget target = GetActiveTarget();
		if (target.ActiveSheet() == range.Worksheet)
		{
			int areaCount = range.AreaCount;
			for (int i = 0; i < areaCount; i++)
			{
				IRange area = range.GetArea(i);
				target.InvalidateCells(area.Row, area.Column, area.Row + area.RowCount - 1, area.Column + area.ColumnCount - 1, includeMerged, includeOverflow);
			}
			InvalidateFlags flags = InvalidateFlags.Cells;
			if (layout)
			{
				flags |= InvalidateFlags.Layout;
			}
			if (scroll)
			{
				flags |= InvalidateFlags.Scroll;
			}
			target.Invalidate(flags);
		}
		if (relayout)
		{
			target.UpdateLayout();
		}
	}

	/// <summary>
	/// Like InvalidateRange for one block of cells, but merged areas are never included and scroll
	/// is never marked.
	/// </summary>
	private void InvalidateCells(IWorksheet worksheet, int row1, int column1, int row2, int column2, bool layout, bool relayout, bool includeOverflow)
	{
		if (GetOptions().IsSuspended())
		{
			return;
		}
		ViewTarget target = GetActiveTarget();
		if (target.ActiveSheet() == worksheet)
		{
			target.InvalidateCells(row1, column1, row2, column2, false, includeOverflow);
			InvalidateFlags flags = InvalidateFlags.Cells;
			if (layout)
			{
				flags |= InvalidateFlags.Layout;
			}
			target.Invalidate(flags);
		}
		if (relayout)
		{
			target.UpdateLayout();
		}
	}

	/// <summary>
	/// Builds three flag sets: Background is always in the sheet layers, gridlines add gridlines,
	/// headers, borders and the pictures overlay, and outline counts only together with gridlines.
	/// Scroll also marks the extent, and chart parts stay None here.
	/// </summary>
	private void InvalidateSheet(ISheet sheet, bool headers, bool gridlines, bool cells, bool layout, bool scroll, bool relayout, bool shapes, bool outline)
	{
		if (GetOptions().IsSuspended())
		{
			return;
		}
		ViewTarget target = GetActiveTarget();
		if (target.ActiveSheet() == sheet)
		{
			InvalidateFlags flags = InvalidateFlags.None;
			SheetEventArgs sheetFlags = SheetEventArgs.Background;
			OverlayFlags overlays = OverlayFlags.None;
			ChartParts parts = ChartParts.None;
			if (headers)
			{
				flags |= InvalidateFlags.Headers;
			}
			if (gridlines)
			{
				sheetFlags |= SheetEventArgs.Gridlines | SheetEventArgs.Headers | SheetEventArgs.Borders;
				overlays |= OverlayFlags.Pictures;
				if (outline)
				{
					sheetFlags |= SheetEventArgs.Outline;
				}
			}
			if (cells)
			{
				flags |= InvalidateFlags.Cells;
			}
			if (layout)
			{
				flags |= InvalidateFlags.Layout;
			}
			if (scroll)
			{
				flags |= InvalidateFlags.Scroll;
				flags |= InvalidateFlags.Extent;
			}
			if (shapes)
			{
				overlays |= OverlayFlags.Shapes;
			}
			target.Invalidate(flags);
			target.InvalidateLayers(sheetFlags, overlays, parts);
		}
		if (relayout)
		{
			target.UpdateLayout();
		}
	}

	/// <summary>
	/// Style and theme changes redraw cells and every sheet layer, overlay and chart part, but only
	/// when the active target shows that workbook.
	/// </summary>
	private void InvalidateWorkbook(IWorkbook workbook)
	{
		if (!GetOptions().IsSuspended())
		{
			ViewTarget target = GetActiveTarget();
			if (target.ActiveWorkbook() == workbook)
			{
				InvalidateFlags flags = InvalidateFlags.Cells;
				SheetEventArgs sheetFlags = SheetEventArgs.All;
				OverlayFlags overlays = OverlayFlags.All;
				ChartParts parts = ChartParts.All;
				target.Invalidate(flags);
				target.InvalidateLayers(sheetFlags, overlays, parts);
			}
		}
	}

	/// <summary>
	/// Only rows are tracked and the columns stay 0; a later event is merged into the existing span
	/// through Include instead of starting a new one.
	/// </summary>
	private void AddPendingRows(IWorksheet worksheet, int row1, int row2)
	{
		if (!GetOptions().IsSuspended() && GetActiveTarget().ActiveSheet() == worksheet)
		{
			if (hasPendingRange)
			{
				pendingRange.Include(row1, 0, row2, 0);
				return;
			}
			hasPendingRange = true;
			pendingRange = new CellBlock(row1, 0, row2, 0);
		}
	}

	private void InvalidateScroll(ISheet sheet, bool layout)
	{
		if (!GetOptions().IsSuspended() && GetActiveTarget().ActiveSheet() == sheet)
		{
			InvalidateScroll(layout);
		}
	}

	/// <summary>
	/// Unlike the sheet overload, this checks neither the suspended state nor the sheet before
	/// marking scroll and extent.
	/// </summary>
	internal void InvalidateScroll(bool layout)
	{
		InvalidateFlags flags = InvalidateFlags.Scroll | InvalidateFlags.Extent;
		if (layout)
		{
			flags |= InvalidateFlags.Layout;
		}
		GetActiveTarget().Invalidate(flags);
	}

	private void InvalidateOverlays(ShapeList shapes, bool controls, bool pictures, bool shapeLayer, bool comments)
	{
		if (!GetOptions().IsSuspended() && GetActiveTarget().ActiveSheet() == shapes.GetSheet().AsSheet())
		{
			InvalidateOverlays(controls, pictures, shapeLayer, comments);
		}
	}

	private void InvalidateSheetOverlays(ISheet sheet, bool controls, bool pictures, bool shapeLayer, bool comments)
	{
		if (!GetOptions().IsSuspended() && GetActiveTarget().ActiveSheet() == sheet)
		{
			InvalidateOverlays(controls, pictures, shapeLayer, comments);
		}
	}

	private void InvalidateOverlays(IWorkbook workbook, bool controls, bool pictures, bool shapeLayer, bool comments)
	{
		if (!GetOptions().IsSuspended() && GetActiveTarget().ActiveWorkbook() == workbook)
		{
			InvalidateOverlays(controls, pictures, shapeLayer, comments);
		}
	}

	/// <summary>
	/// Each flag adds one overlay layer; sheet layers and chart parts are left untouched.
	/// </summary>
	private void InvalidateOverlays(bool controls, bool pictures, bool shapeLayer, bool comments)
	{
		OverlayFlags overlays = OverlayFlags.None;
		if (controls)
		{
			overlays |= OverlayFlags.Controls;
		}
		if (pictures)
		{
			overlays |= OverlayFlags.Pictures;
		}
		if (shapeLayer)
		{
			overlays |= OverlayFlags.Shapes;
		}
		if (comments)
		{
			overlays |= OverlayFlags.Comments;
		}
		GetActiveTarget().InvalidateLayers(SheetEventArgs.None, overlays, ChartParts.None);
	}

	private void InvalidateChart(IChart chart, ChartParts parts)
	{
		if (!GetOptions().IsSuspended() && GetActiveTarget().ActiveSheet() == chart.Sheet)
		{
			InvalidateChartParts(parts);
		}
	}

	/// <summary>
	/// When targetChanged is set, the full invalidation of OnTargetChanged runs before the narrower
	/// cell, legend and shape flags.
	/// </summary>
	private void InvalidateSheetContent(ISheet sheet, bool targetChanged, bool cells, bool legend, bool shapes)
	{
		if (!GetOptions().IsSuspended())
		{
			ViewTarget target = GetActiveTarget();
			if (target.ActiveSheet() == sheet)
			{
				InvalidateFlags flags = InvalidateFlags.None;
				OverlayFlags overlays = OverlayFlags.None;
				ChartParts parts = ChartParts.None;
				if (targetChanged)
				{
					OnTargetChanged();
				}
				if (cells)
				{
					flags |= InvalidateFlags.Cells;
				}
				if (legend)
				{
					parts |= ChartParts.Legend;
				}
				if (shapes)
				{
					overlays |= OverlayFlags.Shapes;
				}
				target.Invalidate(flags);
				target.InvalidateLayers(SheetEventArgs.None, overlays, parts);
			}
		}
	}

	private void InvalidateChartParts(ChartParts parts)
	{
		// Redraws only the given chart parts, with no sheet layers or overlays and no check of
		// suspension or sheet.
		GetActiveTarget().InvalidateLayers(SheetEventArgs.None, OverlayFlags.None, parts);
	}

	private void InvalidateWorkbookCells(IWorkbook workbook)
	{
		if (!GetOptions().IsSuspended())
		{
			ViewTarget target = GetActiveTarget();
			if (target.ActiveWorkbook() == workbook)
			{
				target.Invalidate(InvalidateFlags.Cells);
			}
		}
	}

	private void InvalidateSheetLayout(ISheet sheet)
	{
		if (!GetOptions().IsSuspended())
		{
			ViewTarget target = GetActiveTarget();
			if (target.ActiveSheet() == sheet)
			{
				target.Invalidate(InvalidateFlags.Layout);
			}
		}
	}

	private void InvalidateWorkbookLayout(IWorkbook workbook)
	{
		if (!GetOptions().IsSuspended())
		{
			ViewTarget target = GetActiveTarget();
			if (target.ActiveWorkbook() == workbook)
			{
				target.Invalidate(InvalidateFlags.Layout);
			}
		}
	}

	private void BeginRefresh()
	{
		if (!GetOptions().IsSuspended())
		{
			GetActiveTarget().BeginRefresh();
		}
	}

	private void ApplyRefresh()
	{
		// dirty turns into a reset only when changes are pending, and is cleared either way.
		if (dirty)
		{
			if (HasPendingChanges())
			{
				needsRefresh = true;
			}
			dirty = false;
		}
		if (!needsRefresh)
		{
			return;
		}
		// needsRefresh is cleared even while suspended, so a reset requested then does not carry
		// over to a later refresh.
		if (!GetOptions().IsSuspended())
		{
			ViewTarget target = GetActiveTarget();
			target.Reset();
			target.UpdateLayout();
		}
		needsRefresh = false;
	}

	private void EndRefresh()
	{
		if (!GetOptions().IsSuspended())
		{
			GetActiveTarget().EndRefresh();
		}
	}

	private void FlushPendingRows()
	{
		// The span is cleared even while suspended, so rows reported then are not refreshed later.
		if (hasPendingRange)
		{
			if (!GetOptions().IsSuspended())
			{
				bool headersChanged;
				ViewTarget target = GetActiveTarget();
				// RefreshRows reports whether the rows changed and, through headersChanged,
				// whether headers must be redrawn as well; nothing is marked when it returns
				// false.
				if (target.RefreshRows(pendingRange.GetRow1(), pendingRange.GetRow2(), out headersChanged))
				{
					InvalidateFlags flags = InvalidateFlags.Cells;
					if (headersChanged)
					{
						flags |= InvalidateFlags.Headers;
					}
					target.Invalidate(flags);
				}
			}
			pendingRange.Set(0, 0, 0, 0);
			hasPendingRange = false;
		}
	}

	/// <summary>
	/// Target selection is skipped while updates are suspended, and the target flag stays set. A
	/// worksheet without a window falls back to the workbook target.
	/// </summary>
	private void ResolveTarget()
	{
		if (!GetOptions().IsSuspended())
		{
			ViewTarget previous = GetActiveTarget();
			// The viewport is read from the old target and passed to Attach, so the new target
			// starts with the same viewport.
			ViewportInfo viewport = this.GetViewport();
			// The workbook target is the default; a worksheet with a window picks sheetTarget, a
			// chart sheet picks chartTarget, and other sheet types or no active sheet keep the
			// default.
			activeTarget = workbookTarget;
			ActiveSheetInfo info = GetContext().GetActiveSheetInfo();
			if (info != null)
			{
				switch (info.GetSheet().Type)
				{
				case SheetType.Worksheet:
					if (info.GetWindow() != null)
					{
						activeTarget = sheetTarget;
					}
					break;
				case SheetType.Chart:
					activeTarget = chartTarget;
					break;
				}
			}
			activeTarget.Attach(info, viewport);
			// The previous target is released only when the choice changed.
			if (!object.ReferenceEquals(previous, activeTarget))
			{
				previous.Release();
			}
			GetOptions().Clear(InvalidateFlags.Target);
		}
	}

	private void CreateTargets()
	{
		// The three targets come from the subclass's factory methods.
		sheetTarget = CreateSheetTarget();
		chartTarget = CreateChartTarget();
		workbookTarget = CreateWorkbookTarget();
	}

	private void PrepareAction(Canvas action)
	{
		GetActiveTarget().Prepare(action, true);
	}

	private void ApplyAction(Canvas action)
	{
		// After a deferred rebuild the action is restored from the old target once; otherwise it
		// is detached from each target that is not active before the active one applies it.
		if (pendingTarget != null)
		{
			pendingTarget.Transfer(action, ActionMode.Restore);
			pendingTarget = null;
		}
		else
		{
			DetachAction(action, sheetTarget);
			DetachAction(action, chartTarget);
			DetachAction(action, workbookTarget);
		}
		GetActiveTarget().Apply(action);
		((TargetBase.Editable)GetActiveTarget()).Apply(action, true);
	}

	private void DetachAction(Canvas action, ViewTarget target)
	{
		if (!object.ReferenceEquals(GetActiveTarget(), target))
		{
			target.Transfer(action, ActionMode.Detach);
		}
	}

	// ---- Commands of the views, selection changes and the commit of a sheet change.

	/// <summary>
	/// Runs a command of a view through the controller's command manager, in a job of this window.
	/// </summary>
	internal void Execute(SpreadsheetGear.Commands.Command command)
	{
		// The task goes to AsyncBridge.Observe instead of being awaited, so this can return before
		// the command finishes.
		AsyncBridge.Observe(GetWorkbook().GetCommandManager().ExecuteAsync(new UiJob(false, GetContext(), GetWorkbook()), command));
	}

	/// <summary>
	/// Runs a command of a view in the job; with selectCells the window's cells are selected again.
	/// </summary>
	internal async System.Threading.Tasks.Task Execute(UiJob job, SpreadsheetGear.Commands.Command command, bool selectCells)
	{
		await GetWorkbook().GetCommandManager().ExecuteAsync(job, command);
		// Runs only after the awaited command has completed.
		if (selectCells)
			GetContext().SelectShapes(null);
	}

	/// <summary>
	/// Runs the command, then hands its arguments to the active view.
	/// </summary>
	internal void Execute(SpreadsheetGear.Commands.Command command, CommandArgs args)
	{
		Execute(command);
		// OnCommand gets the arguments right after Execute starts the command, which may still be
		// running.
		GetActiveTarget().OnCommand(args);
	}

	/// <summary>
	/// A full change redraws the selection and brings the commands' state up to date.
	/// </summary>
	internal void RaiseChanged(SelectionChange change)
	{
		// Any other change value does nothing.
		if (change == SelectionChange.Full)
		{
			InvalidateSelection();
			GetWorkbook().UpdateState();
		}
	}

	/// <summary>
	/// Updates are suspended while a sheet change is committed; afterwards the whole target is
	/// redrawn once.
	/// </summary>
	protected virtual void BeforeCommit(SheetChange change)
	{
		// Suspend here pairs with Resume in AfterCommit; an override that skips the base call
		// leaves the options suspended or unresumed.
		GetOptions().Suspend();
	}

	protected virtual void AfterCommit(SheetChange change)
	{
		GetOptions().Resume();
		OnTargetChanged();
	}
}
