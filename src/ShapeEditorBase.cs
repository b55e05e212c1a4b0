/*
 * Adapts a sheet command host and a shape view host to the shape-editing interfaces. It remembers
 * the current shape index, a pointer offset and an edit lock state, and creates a ShapeCache on
 * first use. The async pointer methods resolve or collect states through that cache and fall back
 * to a default state built in the constructor. ComputeStateAsync enters a lock; SyncSelectionAsync
 * and ApplyLayoutAsync leave it by ending or cancelling the edit. MoveShapes clamps pixel deltas
 * to the layer bounds, then converts the moved edges back to points, swapping edges and flipping
 * shapes whose edges cross.
 */
using DocumentInfo = WorkbookInternals.DocumentInfo;
using EditorContext = CellFormat;
using PixelConverter = DeviceContext;
using RefreshFlags = RepaintFlags;
using ShapeArea = Canvas;
using ShapeCache = ShapeSelectionController;
using ShapeMetrics = DeviceScale;
using ShapeRenderer = RenderDevice;
using ShapeSheet = IShapeViewHost;
using ShapeUpdate = RefreshArea;
using SpreadsheetGear.Shapes;

internal abstract partial class ShapeEditorBase : IShapeController
{
	/// <summary>
	/// The empty result and default state are built once here and reused by every later call, and
	/// the lock starts at None, so HasStateChange is false until ComputeStateAsync sets a lock.
	/// </summary>
	internal ShapeEditorBase(SheetCommandBase host, ShapeSheet sheet)
	{
		this.host = host;
		this.sheet = sheet;
		this.emptyResult = this.CreateEmptyResult();
		this.defaultState = this.CreateDefaultState(ResultKind.Default);
		this.lockState = EditLock.None;
		this.lockMode = LockMode.None;
	}

	internal ShapeSheet GetSheet()
	{
		return this.sheet;
	}

	internal DocumentInfo GetDocumentInfo()
	{
		return WorkbookInternals.From(this.GetContext().Workbook()).GetDocumentInfo();
	}

	internal bool HasShapeCache()
	{
		return this.shapeCache != null;
	}

	/// <summary>
	/// Any lock other than None counts, including Protected.
	/// </summary>
	internal bool HasStateChange()
	{
		return this.lockState != EditLock.None;
	}

	internal bool NeedsRefresh()
	{
		// Short-circuits so that checking for a refresh never creates the cache.
		return this.HasShapeCache() && this.GetShapeCache().NeedsRefresh();
	}

	internal ShapeRenderer GetRenderer()
	{
		return this.GetContext().GetRenderer();
	}

	internal ShapeMetrics GetMetrics()
	{
		return this.GetContext().GetMetrics();
	}

	/// <summary>
	/// Created lazily on first use; when the sheet host is itself a ShapeCache, the new cache
	/// starts from a copy of the host's record.
	/// </summary>
	internal ShapeCache GetShapeCache()
	{
		if (this.shapeCache == null)
		{
			this.shapeCache = this.CreateShapeCache();
			ShapeCache cache = this.sheet as ShapeCache;
			if (cache != null)
			{
				this.shapeCache.SetRecord(cache.GetRecordCopy());
			}
		}
		return this.shapeCache;
	}

	internal SheetCommandBase GetHost()
	{
		return this.host;
	}

	internal WorkbookCloser GetWorkbook()
	{
		return this.GetHost().GetWorkbook();
	}

	internal EditorContext GetContext()
	{
		return this.GetHost().GetContext();
	}

	/// <summary>
	/// With a cache, only the cache is invalidated. Otherwise a shape repaint goes through the host
	/// options, but only when the active viewport is wider than zero pixels.
	/// </summary>
	internal void Refresh()
	{
		if (this.HasShapeCache())
		{
			this.GetShapeCache().Invalidate();
			return;
		}
		if (this.GetHost().GetActiveTarget().Viewport().Width() > 0)
		{
			this.GetHost().GetOptions().Invalidate(RefreshFlags.Shapes);
		}
	}

	/// <summary>
	/// An index of -1 means no current shape; SyncSelectionAsync and ApplyLayoutAsync reset it to
	/// that value.
	/// </summary>
	internal ShapeLayerView GetTarget(UiJob job)
	{
		if (this.shapeIndex == -1)
		{
			return null;
		}
		return this.GetSheet().GetChartView(job, this.shapeIndex);
	}

	internal TargetInfo GetTargetInfo(UiJob job)
	{
		ShapeLayerView target = this.GetTarget(job);
		if (target == null)
		{
			return null;
		}
		return target.GetInfo();
	}

	/// <summary>
	/// Stores the index without resolving anything and returns the shared empty result from the
	/// constructor.
	/// </summary>
	internal HitResult SetShapeIndex(int index)
	{
		this.shapeIndex = index;
		return this.emptyResult;
	}

	/// <summary>
	/// The index is stored even when the method then returns null, which happens for a missing
	/// target, a target without shapes, or no result from the cache.
	/// </summary>
	internal async System.Threading.Tasks.Task<HitResult> ResolveShapeAsync(UiJob job, ShapeLayerView target, int index)
	{
		this.shapeIndex = index;
		if (target == null || !target.HasShapes())
		{
			return null;
		}
		HitResult result = await AsyncBridge.Await<HitResult>(job, this.GetShapeCache().ResolveAsync(job, target.GetLayer()));
		if (result != null)
		{
			return result;
		}
		return null;
	}

	/// <summary>
	/// Offsets are stored before ApplyOffset, which reads these fields. Falls back to the default
	/// state when the cache yields no result or the target has no shapes.
	/// </summary>
	internal async System.Threading.Tasks.Task<PointerState> CollectShapesAsync(UiJob job, ShapeLayerView target, int index, PointerInput frame, int offsetX, int offsetY)
	{
		this.shapeIndex = index;
		this.offsetX = offsetX;
		this.offsetY = offsetY;
		frame = this.ApplyOffset(frame);
		if (target != null && target.HasShapes())
		{
			PointerState result = await AsyncBridge.Await<PointerState>(job, this.GetShapeCache().CollectAsync(job, target.GetLayer(), frame));
			if (result != null)
			{
				return result;
			}
		}
		if (await AsyncBridge.Await<bool>(job, this.defaultState.AcceptsAsync(job, frame)))
		{
			return this.defaultState;
		}
		return null;
	}

	/// <summary>
	/// Uses the cache's locked state and returns its result only if BeginAsync accepts the drag.
	/// </summary>
	internal async System.Threading.Tasks.Task<PointerState> BeginSelectionDragAsync(UiJob job, ShapeLayerView target, int index, DragInfo drag)
	{
		this.shapeIndex = index;
		if (target == null || !target.HasShapes())
		{
			return null;
		}
		var state = this.GetShapeCache().GetLockedState();
		if (await AsyncBridge.Await<bool>(job, state.BeginAsync(job, drag)))
		{
			return await AsyncBridge.ResultOf<ShapeDragState>(state);
		}
		return null;
	}

	/// <summary>
	/// Starts the cache's drag state on the item's id, passing true as the flag.
	/// </summary>
	internal async System.Threading.Tasks.Task<PointerState> BeginItemDragAsync(UiJob job, ShapeLayerView target, int index, ShapeItem item)
	{
		this.shapeIndex = index;
		if (target == null || !target.HasShapes())
		{
			return null;
		}
		var state = this.GetShapeCache().GetDragState();
		if (await AsyncBridge.Await<bool>(job, state.BeginAsync(job, item.GetId(), true)))
		{
			return await AsyncBridge.ResultOf<ShapeDragState>(state);
		}
		return null;
	}

	/// <summary>
	/// The target must not be null, because its model is read first. A protected model replaces
	/// whatever lock was requested with Protected.
	/// </summary>
	internal async System.Threading.Tasks.Task<bool> ComputeStateAsync(UiJob job, ShapeLayerView target, int column, int row, EditLock lockState, LockMode lockMode, ShapeUpdate update)
	{
		if (target.GetModel().IsProtected())
		{
			lockState = EditLock.Protected;
		}
		this.SetState(target, lockState, lockMode);
		bool changed;
		// Unlocked case: the change flag is the result of selecting the single cell at column and
		// row, ORed with whether the sheet lets editing start. The update is applied only if
		// either part reports a change.
		if (lockState != EditLock.Protected)
		{
			changed = target.Select(SelectMode.Single, SelectionStyle.None, column, row);
			changed |= await AsyncBridge.Await<bool>(job, this.sheet.CanEditAsync(job, target));
		}
		else
		{
			// Protected case: an existing selection already counts as a change, ORed with the
			// sheet's TryEditAsync result.
			changed = target.GetInfo().HasSelection();
			changed |= await AsyncBridge.Await<bool>(job, this.sheet.TryEditAsync(job));
		}
		if (changed)
		{
			await AsyncBridge.Await(job, this.GetSheet().ApplyAsync(job, update));
		}
		return changed;
	}

	/// <summary>
	/// Always clears the shape index. Without an active lock it returns false and touches nothing
	/// else.
	/// </summary>
	internal async System.Threading.Tasks.Task<bool> SyncSelectionAsync(UiJob job, ShapeLayerView target)
	{
		this.shapeIndex = -1;
		if (!this.HasStateChange())
		{
			return false;
		}
		await AsyncBridge.Await(job, this.sheet.EndEditAsync(job));
		this.SetState(target, EditLock.None, LockMode.None);
		ShapeRecord.SelectionInfo selection = target.GetModel().GetSelectionState();
		SelectionStyle current = selection.GetStyle();
		// Selection protection forces the None style; otherwise the view's own style is used. The
		// style is written only when it differs from the current one.
		SelectionStyle wanted = target.GetProtection().ProtectSelection ? SelectionStyle.None : target.GetInfo().GetSelectionStyle();
		if (current != wanted)
		{
			selection.SetStyle(wanted);
		}
		return true;
	}

	/// <summary>
	/// Unlike SyncSelectionAsync, this cancels the edit instead of ending it. The index is cleared
	/// whether or not a lock was active.
	/// </summary>
	internal async System.Threading.Tasks.Task ApplyLayoutAsync(UiJob job, ShapeLayerView target)
	{
		if (this.HasStateChange())
		{
			await AsyncBridge.Await(job, this.sheet.CancelEditAsync(job));
			this.SetState(target, EditLock.None, LockMode.None);
		}
		this.shapeIndex = -1;
	}

	/// <summary>
	/// Zero offsets return the same instance. Otherwise a new input is built with the offsets
	/// added, for example PixelX 10 with offsetX 3 becomes 13; row and column are shifted in the
	/// same call.
	/// </summary>
	internal PointerInput ApplyOffset(PointerInput frame)
	{
		PointerInput result;
		if (this.offsetX != 0 || this.offsetY != 0)
		{
			result = new PointerInput(frame.Button, frame.Mode, frame.Kind, frame.ClickCount, frame.Row + this.offsetX, frame.Column + this.offsetY, frame.PixelX + this.offsetX, frame.PixelY + this.offsetY, frame.Extent, frame.Visible, frame.ControlDown, frame.AltDown, frame.ShiftDown);
		}
		else
		{
			result = frame;
		}
		return result;
	}

	/// <summary>
	/// Only a ShapeImpl with a record can be located; the anchor index of its record picks the
	/// chart view.
	/// </summary>
	private ShapeLayerView FindTarget(UiJob job, SpreadsheetGear.Shapes.IShape shape)
	{
		ShapeImpl shapeImpl = shape as ShapeImpl;
		if (shapeImpl != null)
		{
			ShapeRecord record = shapeImpl.GetRecord();
			if (record != null)
			{
				return this.GetSheet().GetChartView(job, record.GetAnchor().GetIndex());
			}
		}
		return null;
	}

	/// <summary>
	/// The target is marked idle exactly when the lock is None.
	/// </summary>
	private void SetState(ShapeLayerView target, EditLock lockState, LockMode lockMode)
	{
		this.lockState = lockState;
		this.lockMode = lockMode;
		if (target != null)
		{
			target.SetIdle(this.lockState == EditLock.None);
		}
	}

	System.Threading.Tasks.Task IShapeEditor.ActivateAsync(UiJob job)
	{
		return this.GetSheet().BeginEditAsync(job);
	}

	/// <summary>
	/// Beginning and ending a drag are no-ops here and complete at once.
	/// </summary>
	System.Threading.Tasks.Task IShapeEditor.BeginDragAsync(UiJob job, PointerInput frame)
	{
		return AsyncBridge.CompletedTask;
	}

	System.Threading.Tasks.Task IShapeEditor.EndDragAsync(UiJob job, PointerInput frame)
	{
		return AsyncBridge.CompletedTask;
	}

	/// <summary>
	/// The second element of the pair is always null; only the shape item is looked up.
	/// </summary>
	async System.Threading.Tasks.Task<System.Tuple<ShapeItem, Pane>> IShapeEditor.GetPairAsync(UiJob job, ShapeArea area, SpreadsheetGear.Shapes.IShape shape, bool exact)
	{
		return new System.Tuple<ShapeItem, Pane>(await AsyncBridge.Await<ShapeItem>(job, this.GetShapeAsync(job, area, shape)), null);
	}

	private async System.Threading.Tasks.Task<ShapeItem> GetShapeAsync(UiJob job, ShapeArea area, SpreadsheetGear.Shapes.IShape shape)
	{
		// Null comes back when the shape has no chart view or that view returns no layer.
		ShapeItem.Layer layer = await AsyncBridge.Await<ShapeItem.Layer>(job, this.FindShapeAsync(job, area, shape));
		if (layer != null)
		{
			return layer.FindItem(shape);
		}
		return null;
	}

	private async System.Threading.Tasks.Task<ShapeItem.Layer> FindShapeAsync(UiJob job, ShapeArea area, SpreadsheetGear.Shapes.IShape shape)
	{
		ShapeLayerView target = this.FindTarget(job, shape);
		if (target == null)
		{
			return null;
		}
		return await AsyncBridge.Await<ShapeItem.Layer>(job, target.GetLayerAsync(job, area));
	}

	void IShapeEditor.Reset()
	{
	}

	/// <summary>
	/// Acquires the host device context, which EndMeasure must release, so calls have to be paired.
	/// </summary>
	PixelConverter IShapeEditor.BeginMeasure()
	{
		return this.GetSheet().AcquireDeviceContext();
	}

	void IShapeEditor.EndMeasure()
	{
		this.GetSheet().ReleaseDeviceContext();
	}

	/// <summary>
	/// Reports no handle for any shape and sets the handle to 0.
	/// </summary>
	HandleKind IShapeEditor.GetHandle(SpreadsheetGear.Shapes.IShape shape, int index, bool exact, out int handle)
	{
		handle = 0;
		return HandleKind.None;
	}

	/// <summary>
	/// Uses the current target, or else the view found from the item's own shape anchor. The view
	/// layout adjusts the point first, then, if the host is a ShapeCache, its owner adjusts it
	/// again with index -1.
	/// </summary>
	void IShapeEditor.AdjustPosition(ShapeItem item, int index, ref int x, ref int y)
	{
		ShapeLayerView target = this.GetTarget(null);
		if (target == null)
		{
			target = this.FindTarget(null, item.GetShape());
		}
		if (target != null)
		{
			target.GetLayout().AdjustPosition(index, ref x, ref y);
			ShapeCache cache = this.sheet as ShapeCache;
			if (cache != null)
			{
				cache.GetOwner().AdjustPosition(item, -1, ref x, ref y);
			}
		}
	}

	/// <summary>
	/// Right and bottom are converted from left + width and top + height, so each edge is rounded
	/// on its own. The device context is released in the finally block even if a conversion throws.
	/// </summary>
	System.Collections.Generic.List<ShapeBounds> IShapeEditor.MeasureShapes(SpreadsheetGear.Shapes.IShapeRange shapes)
	{
		System.Collections.Generic.List<ShapeBounds> list = new System.Collections.Generic.List<ShapeBounds>(shapes.Count);
		PixelConverter device = this.GetSheet().AcquireDeviceContext();
		System.Collections.Generic.List<ShapeBounds> result;
		try
		{
			for (int i = 0; i < shapes.Count; i++)
			{
				ShapeImpl shapeImpl = shapes[i] as ShapeImpl;
				double left = shapeImpl.GetLeft();
				double top = shapeImpl.GetTop();
				double width = shapeImpl.GetWidth();
				double height = shapeImpl.GetHeight();
				int leftPixel = device.PointsToPixelsX(left);
				int topPixel = device.PointsToPixelsY(top);
				int rightPixel = device.PointsToPixelsX(left + width);
				int bottomPixel = device.PointsToPixelsY(top + height);
				list.Add(new ShapeBounds(shapeImpl, leftPixel, topPixel, rightPixel, bottomPixel));
			}
			result = list;
		}
		finally
		{
			this.GetSheet().ReleaseDeviceContext();
		}
		return result;
	}

	SpreadsheetGear.Shapes.IShapeRange IShapeEditor.GetSelectedShapes()
	{
		return this.GetSheet().GetShapeSelection();
	}

	SpreadsheetGear.Shapes.IShapes IShapeEditor.GetShapes()
	{
		ShapeLayerView target = this.GetTarget(null);
		if (target == null)
		{
			return null;
		}
		return target.GetModel().Shapes;
	}

	ShapeItem IShapeEditor.GetItem(UiJob job, int index)
	{
		ShapeLayerView target = this.GetTarget(job);
		if (target == null || !target.HasShapes())
		{
			return null;
		}
		return target.GetLayer().GetItem(index);
	}

	/// <summary>
	/// Returns false at the first shape that is not editable; an empty list returns true.
	/// </summary>
	bool IShapeController.CanEdit(System.Collections.Generic.List<SpreadsheetGear.Shapes.IShape> shapes)
	{
		for (int i = 0; i < shapes.Count; i++)
		{
			if (!ShapeRules.IsEditable(shapes[i]))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Nothing moves, and false is returned, when the range is a single chart with formatting
	/// protection or when its record is locked.
	/// </summary>
	bool IShapeEditor.MoveShapes(SpreadsheetGear.Shapes.IShapeRange shapes, System.Collections.Generic.List<ShapeBounds> bounds, int leftDelta, int topDelta, int rightDelta, int bottomDelta, DragInfo drag)
	{
		bool result = false;
		if (shapes.Count != 1 || !shapes[0].HasChart || !shapes[0].Chart.ProtectFormatting)
		{
			ShapeRecord record = (shapes as ShapeRangeImpl).GetRecord();
			if (record == null || !record.IsLocked())
			{
				PixelConverter device = this.GetSheet().AcquireDeviceContext();
				try
				{
					ShapeItem.Layer layer = this.GetTarget(null).GetLayer();
					int minLeft;
					int maxLeft;
					int minTop;
					int maxTop;
					int minRight;
					int maxRight;
					int minBottom;
					int maxBottom;
					// Extents across all bounds; a pure move limits the whole group box from
					// minLeft to maxRight and from minTop to maxBottom.
					ShapeBounds.GetExtents(bounds, out minLeft, out maxLeft, out minTop, out maxTop, out minRight, out maxRight, out minBottom, out maxBottom);
					int leftEdge = minLeft;
					int topEdge = minTop;
					int rightEdge = maxRight;
					int bottomEdge = maxBottom;
					int horizontal = leftDelta;
					int vertical = topDelta;
					// In a resize, the edge that moves decides the limit. A left edge moving right
					// is capped so that no left edge, up to maxLeft, passes the layer's right
					// side. A right edge moving left is capped so that no right edge, down to
					// minRight, passes the layer's left side.
					if (!drag.IsMoveOnly())
					{
						if (leftDelta != 0)
						{
							if (leftDelta > 0)
							{
								rightEdge = maxLeft;
							}
						}
						else if (rightDelta != 0)
						{
							horizontal = rightDelta;
							if (rightDelta < 0)
							{
								leftEdge = minRight;
							}
						}
						if (topDelta != 0)
						{
							if (topDelta > 0)
							{
								bottomEdge = maxTop;
							}
						}
						else if (bottomDelta != 0)
						{
							vertical = bottomDelta;
							if (bottomDelta < 0)
							{
								topEdge = minBottom;
							}
						}
					}
					// Example: horizontal -20, layer left 0 and leftEdge 15 give Max(-20, -15) =
					// -15, so the group stops at the layer edge.
					if (horizontal < 0)
					{
						horizontal = System.Math.Max(horizontal, layer.GetLeft() - leftEdge);
					}
					else if (horizontal > 0)
					{
						horizontal = System.Math.Min(horizontal, layer.GetRight() - rightEdge);
					}
					if (vertical < 0)
					{
						vertical = System.Math.Max(vertical, layer.GetTop() - topEdge);
					}
					else if (vertical > 0)
					{
						vertical = System.Math.Min(vertical, layer.GetBottom() - bottomEdge);
					}
					// The clamped amount is written back only to deltas that were nonzero, so
					// edges that were not dragged stay unmoved.
					if (leftDelta != 0)
					{
						leftDelta = horizontal;
					}
					if (rightDelta != 0)
					{
						rightDelta = horizontal;
					}
					if (topDelta != 0)
					{
						topDelta = vertical;
					}
					if (bottomDelta != 0)
					{
						bottomDelta = vertical;
					}
					for (int i = 0; i < bounds.Count; i++)
					{
						ShapeImpl shapeImpl = shapes[i] as ShapeImpl;
						ShapeBounds item = bounds[i];
						bool canFlip = ShapeRules.CanFlip(shapeImpl);
						bool flipVertical = item.IsFlippedVertical();
						// Only moved edges go from pixel plus delta back to points; an unmoved
						// edge keeps its exact point value and avoids rounding.
						double top = (double)((topDelta == 0) ? item.GetTop() : device.FromPixelY(item.GetTopPixel() + topDelta));
						double bottom = (double)((bottomDelta == 0) ? item.GetBottom() : device.FromPixelY(item.GetBottomPixel() + bottomDelta));
						// If a drag pushes one edge past the other, the two are swapped so height
						// stays positive. The flip is toggled only for shapes that can flip.
						if (bottom < top)
						{
							if (canFlip)
							{
								flipVertical = !flipVertical;
							}
							double oldTop = top;
							top = bottom;
							bottom = oldTop;
						}
						double height = bottom - top;
						bool flipHorizontal = item.IsFlippedHorizontal();
						double left = (double)((leftDelta == 0) ? item.GetLeft() : device.FromPixelX(item.GetLeftPixel() + leftDelta));
						double right = (double)((rightDelta == 0) ? item.GetRight() : device.FromPixelX(item.GetRightPixel() + rightDelta));
						if (right < left)
						{
							if (canFlip)
							{
								flipHorizontal = !flipHorizontal;
							}
							double oldLeft = left;
							left = right;
							right = oldLeft;
						}
						double width = right - left;
						// The last argument is true for a resize and false for a pure move.
						bool changed = shapeImpl.SetBounds(left, top, width, height, false, flipHorizontal, flipVertical, !drag.IsMoveOnly());
						result = changed;
					}
				}
				finally
				{
					this.GetSheet().ReleaseDeviceContext();
				}
			}
		}
		return result;
	}

	void IShapeEditor.SelectShapes(SpreadsheetGear.Shapes.IShapeRange shapes)
	{
		this.GetSheet().SetShapeSelection(shapes);
	}

	System.Threading.Tasks.Task IShapeEditor.ActivateShapeAsync(UiJob job, SpreadsheetGear.Shapes.IShape shape)
	{
		return AsyncBridge.CompletedTask;
	}

	PointerInput IShapeEditor.AdjustFrame(PointerInput frame)
	{
		return frame;
	}

	/// <summary>
	/// Forwards the update to the sheet host, the same call ComputeStateAsync makes when something
	/// changed.
	/// </summary>
	System.Threading.Tasks.Task IShapeEditor.UpdateAsync(UiJob job, ShapeUpdate update)
	{
		return this.GetSheet().ApplyAsync(job, update);
	}

	/// <summary>
	/// Hit testing is left entirely to the sheet host's CanEdit check on the frame.
	/// </summary>
	bool IShapeEditor.HitsFrame(PointerInput frame)
	{
		return this.GetSheet().CanEdit(frame);
	}
}
