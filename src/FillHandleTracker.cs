/*
 * Tracks a drag of the spreadsheet fill handle, growing a target range out of the source selection
 * as the pointer moves, and on release runs an autofill, fill, or insert command over it. A press
 * starts a drag only when drag-fill or cell drag is allowed and any cell edit can be ended. Moves
 * and autoscroll ticks recompute the target, and release or leave resets every pane's fill
 * tracker. The isDragging and fillVertically fields carry state between these calls, and
 * fillVertically is set during moves and later read by the cursor and the command choice.
 */
using System;
using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Advanced.Cells;
using SpreadsheetGear.Commands;
using static SpreadsheetGear.Commands.CommandRange;
using CellValueType = SpreadsheetGear.Advanced.Cells.ValueType;
using GridCommands = RangeCommand;
using SelectionTracker = DocumentCommandItem;
using ViewSnapshot = WindowController.InputState;

internal abstract class FillHandleTracker : SelectionTracker
{
	/// <summary>
	/// Set only after a successful press; move, tick, release and leave do drag work only while it
	/// is true.
	/// </summary>
	private bool isDragging;
	/// <summary>
	/// Chosen in UpdateFillRange from where the pointer sits relative to the source, then used to
	/// pick FillDown versus FillRight, the insert direction and the Shift cursor.
	/// </summary>
	private bool fillVertically;

	internal FillHandleTracker(GridInteraction context, Document document) : base(context, document)
	{
	}

	internal override bool IsExclusive() => false;

	internal override TrackerCursor GetCursor(PointerInput state)
	{
		// With Shift held, the cursor shows insertion of rows when filling vertically and of
		// columns otherwise, matching the Insert direction used on release.
		if (state.ShiftDown)
		{
			if (!fillVertically)
				return TrackerCursor.InsertColumns;
			return TrackerCursor.InsertRows;
		}
		return TrackerCursor.FillHandle;
	}

	internal override TrackerCursor GetCursor(PointerInput state, TrackerKeys keys)
	{
		return GetCursor(state);
	}

	internal override Task<bool> AcceptsAsync(UiJob job, PointerInput state)
	{
		return AsyncBridge.Wrap(Parent.FillTracker().HitTestAsync(state.PixelX, state.PixelY));
	}

	internal override async Task<PointerState> PressAsync(UiJob job, PointerInput state)
	{
		PointerState result = await AsyncBridge.Track(job, base.PressAsync(job, state));
		if (!AllowsDragFill() && !AllowsCellDrag())
			return result;
		// A locked editor or a failed end-edit leaves the press as a plain base press with no
		// drag.
		bool cancelled = CellEditor().IsLocked();
		if (!cancelled)
			cancelled = !await AsyncBridge.Track(job, CellEditor().TryEndEditAsync(job));
		if (cancelled)
			return result;
		isDragging = true;
		// Clears fill targets left on any pane before the new drag begins.
		ResetPanes();
		return result;
	}

	internal override async Task TickAsync(UiJob job, PointerInput state, int ticks)
	{
		// Autoscroll begins only from the fifth tick, so a brief pause near an edge does not
		// scroll.
		if (!isDragging || ticks < 5)
			return;
		await AsyncBridge.Track(job, Host().AutoScrollAsync(job, state, true, true));
		UpdateFillRange(GetState(state));
	}

	internal override Task MoveAsync(UiJob job, PointerInput state)
	{
		if (isDragging)
		{
			return ActionScope.FromJob(job).RunAsync(() =>
			{
				Host().TrackPointer(state);
				UpdateFillRange(GetState(state));
			});
		}
		return AsyncBridge.Completed;
	}

	internal override bool CanStop(PointerInput state)
	{
		// While dragging, tracking may stop only once input is idle.
		return !isDragging || InputState().IsIdle();
	}

	internal override async Task<PointerState> ReleaseAsync(UiJob job, PointerInput state)
	{
		PointerState result = await AsyncBridge.Track(job, base.ReleaseAsync(job, state));
		if (isDragging)
		{
			// Source and target are read before ResetPanes clears the tracker.
			FillRangeTracker tracker = FillTracker;
			RangeArea source = tracker.Source();
			RangeArea target = tracker.Target();
			ResetPanes();
			Invalidate(RedrawArea.Panes, RedrawFlags.FillRange);
			bool applied = await ShiftRangeAsync(job, source, target);
			if (applied)
				applied = await AsyncBridge.Track(job, ApplyRangeCommandAsync(job, source, target, state.ControlDown, state.ShiftDown));
			if (applied)
			{
				// On success the selection becomes the target range, keeping the existing active
				// cell and its area index.
				IRange range = NameValidator.RangeFor(Worksheet, target);
				IWorksheetWindowInfo windowInfo = Host().WindowInfo();
				windowInfo.SetSelection(range, windowInfo.ActiveCell, windowInfo.ActiveCellAreaIndex);
				Document.Host().RaiseChanged(SelectionChange.Full);
				Invalidate(RedrawArea.All, RedrawFlags.FillRange);
			}
			// Cleared whether or not a command ran.
			isDragging = false;
			state.Handled = true;
		}
		Host().EndTracking();
		return result;
	}

	internal override bool CanShowHint(PointerInput state)
	{
		return !isDragging || FillTracker.IsTargetVisible();
	}

	internal override async Task LeaveAsync(UiJob job, bool commit)
	{
		if (isDragging)
		{
			// The pane reset runs under an exclusive job lock, which is released even if the reset
			// throws.
			await AsyncBridge.Track(job, job.BeginAsync(UiJob.LockMode.Exclusive));
			try
			{
				ResetPanes();
			}
			finally
			{
				await AsyncBridge.Track(job, job.EndAsync());
			}
			isDragging = false;
		}
		Host().EndTracking();
	}

	/// <summary>
	/// The fill tracker of the pane where the press happened holds the source and target.
	/// </summary>
	private FillRangeTracker FillTracker => PressedPane.FillTracker();

	private async Task<bool> ShiftRangeAsync(UiJob job, RangeArea source, RangeArea target)
	{
		bool allowed = false;
		try
		{
			// Narrows the target to the cells outside the source: source rows 1-3 dragged to rows
			// 1-8 gives rows 4-8, and source rows 5-6 dragged up to rows 2-6 gives rows 2-4.
			if (source.TopRow() == target.TopRow() && source.LeftColumn() == target.LeftColumn())
			{
				if (target.BottomRow() > source.BottomRow())
					target.SetTopRow(source.BottomRow() + 1);
				else if (target.BottomRow() == source.BottomRow() && target.RightColumn() > source.RightColumn())
					target.SetLeftColumn(source.RightColumn() + 1);
			}
			else if (source.BottomRow() == target.BottomRow() && source.RightColumn() == target.RightColumn())
			{
				if (target.TopRow() < source.TopRow())
					target.SetBottomRow(source.TopRow() - 1);
				else if (target.TopRow() == source.TopRow() && target.LeftColumn() < source.LeftColumn())
					target.SetRightColumn(source.LeftColumn() - 1);
			}
			// An exception from the permission check is shown as a message and counts as not
			// allowed.
			allowed = Document.CanChangeCells(target.TopRow(), target.LeftColumn(), target.BottomRow(), target.RightColumn(), true);
		}
		catch (Exception ex)
		{
			await AsyncBridge.Track(job, Document.HostContext().ShowMessageAsync(job, AsyncBridge.GetMessage(ex), WorkbookControllerBase.MessageButtons.Ok));
		}
		return allowed;
	}

	private async Task<bool> ApplyRangeCommandAsync(UiJob job, RangeArea source, RangeArea target, bool copyModifier, bool insertModifier)
	{
		// An unchanged range means nothing was dragged, so no command runs.
		if (source.SameAs(target))
			return false;
		ViewSnapshot snapshot = await AsyncBridge.Track(job, AcquireSnapshotAsync(job));
		Command command = null;
		// In this mode Shift-drag produces no command, and a plain drag fills down or right over
		// the target.
		if (snapshot.UsesFillCommands())
		{
			if (!insertModifier)
			{
				IRange range = NameValidator.RangeFor(Worksheet, target);
				if (fillVertically)
					command = new GridCommands.FillDownCommand(range);
				else
					command = new GridCommands.FillRightCommand(range);
			}
		}
		else if (insertModifier)
		{
			// The inserted area excludes the source: source rows 2-3 dragged to rows 2-6 inserts
			// rows 4-6, while dragging upward ends the area one row above the source top.
			RangeArea area = target;
			InsertShiftDirection direction;
			if (fillVertically)
			{
				if (area.TopRow() == source.TopRow())
					area.SetTopRow(source.BottomRow() + 1);
				else
					area.SetBottomRow(source.TopRow() - 1);
				direction = InsertShiftDirection.Down;
			}
			else
			{
				if (area.LeftColumn() == source.LeftColumn())
					area.SetLeftColumn(source.RightColumn() + 1);
				else
					area.SetRightColumn(source.LeftColumn() - 1);
				direction = InsertShiftDirection.Right;
			}
			command = new Insert(NameValidator.RangeFor(Worksheet, area), direction);
		}
		else
		{
			IRange sourceRange = NameValidator.RangeFor(Worksheet, source);
			IRange targetRange = NameValidator.RangeFor(Worksheet, target);
			AutoFillType fillType;
			// Ctrl-drag copies, except that a single source cell holding a number and no formula
			// is filled as a series.
			if (copyModifier)
			{
				fillType = AutoFillType.FillCopy;
				if (sourceRange.CellCount == 1L)
				{
					IValue value = NameValidator.GetValue(sourceRange);
					if (value != null && !value.HasFormula && value.Type == CellValueType.Number)
						fillType = AutoFillType.FillSeries;
				}
			}
			else
			{
				fillType = AutoFillType.FillDefault;
			}
			command = new GridCommands.AutoFill(sourceRange, targetRange, fillType);
		}
		if (command == null)
			return false;
		return await ExecuteCommandAsync(job, command, false);
	}

	private void UpdateFillRange(PointerInput state)
	{
		BorderStyle layout = Book.GetLayout();
		FillRangeTracker tracker = FillTracker;
		RangeArea source = tracker.Source();
		RangeArea target = source;
		int x = state.PixelX;
		int y = state.PixelY;
		PixelRect cellBounds;
		CellPosition cell = layout.HitTestCell(x, y, out cellBounds);
		int row = cell.Row();
		int column = cell.Column();
		if (cellBounds.Height() > 0)
		{
			// A row outside the source counts only once the pointer passes that cell's middle
			// toward it: with the source starting at row 10, the lower half of row 7 maps to row
			// 8.
			int middle = (cellBounds.Top() + cellBounds.Bottom()) / 2;
			if (row < source.TopRow())
			{
				if (y > middle)
					row++;
			}
			else if (row > source.BottomRow() && y < middle)
			{
				row--;
			}
		}
		if (cellBounds.Width() > 0)
		{
			int center = (cellBounds.Left() + cellBounds.Right()) / 2;
			if (column < source.LeftColumn())
			{
				if (x > center)
					column++;
			}
			else if (column > source.RightColumn() && x < center)
			{
				column--;
			}
		}
		PixelRect sourceBounds = tracker.SourceBounds();
		if (!sourceBounds.IsEmpty())
		{
			int left = sourceBounds.Left();
			int top = sourceBounds.Top();
			int right = sourceBounds.Right();
			int bottom = sourceBounds.Bottom();
			// Inside the source's column span the fill is vertical, and inside its row span it is
			// horizontal. Diagonally it is horizontal when the vertical gap divided by the
			// horizontal gap is below 1, so 10 pixels below and 30 pixels right gives horizontal.
			if (x >= left && x <= right)
			{
				fillVertically = true;
			}
			else if (y >= top && y <= bottom)
			{
				fillVertically = false;
			}
			else
			{
				fillVertically = true;
				double dx = Math.Abs((x < left ? left : right) - x);
				if (dx > 0d)
				{
					if (Math.Abs((y < top ? top : bottom) - y) / dx < 1d)
						fillVertically = false;
				}
			}
		}
		// The target grows along only one axis to reach the hit cell; a cell inside the source
		// leaves it equal to the source.
		if (!target.Contains(row, column))
		{
			if (fillVertically)
			{
				target.SetTopRow(Math.Min(target.TopRow(), row));
				target.SetBottomRow(Math.Max(target.BottomRow(), row));
			}
			else
			{
				target.SetLeftColumn(Math.Min(target.LeftColumn(), column));
				target.SetRightColumn(Math.Max(target.RightColumn(), column));
			}
		}
		// Redraw happens only when some pane's target actually changed.
		if (SetTargetOnPanes(target))
			Invalidate(RedrawArea.All, RedrawFlags.FillRange);
	}

	private void ResetPanes()
	{
		Pane.PaneList panes = Host().Panes();
		for (int i = 0; i < panes.Count; i++)
			panes[i].FillTracker().Reset();
	}

	private bool SetTargetOnPanes(RangeArea target)
	{
		bool changed = false;
		bool allPanes = Host().LinksAllPanes();
		Pane.PaneList panes = Host().Panes();
		for (int i = 0; i < panes.Count; i++)
		{
			FillRangeTracker tracker = panes[i].FillTracker();
			// Linked panes all mirror the target; otherwise only the pressed pane's tracker is
			// updated.
			if (allPanes || ReferenceEquals(tracker, FillTracker))
				changed |= tracker.SetTarget(target);
		}
		return changed;
	}
}
