/// <summary>
/// Handles dragging of the editing panel's handles. A point is accepted only while the selection is
/// editing and the point lies in its handle zone. The cursor shows which handle is under the point,
/// ticks move the primary handle, and moves, release, capture loss and leaving keep its hot
/// highlight in step. The nested GuardedTransitionState lets press and release reach the base
/// handling only for Confirm points.
/// </summary>
internal abstract class SplitterDragState : PointerState
{
	internal SplitterDragState(GridInteraction host) : base(host)
	{
	}

	internal EditingPanel.PrimaryHandle Primary()
	{
		// Casts the host's selection to EditingPanel, so any other GridSelection type throws
		// InvalidCastException.
		return ((EditingPanel)Selection()).GetPrimaryHandle();
	}

	internal GridSelection Selection()
	{
		return base.GetHost().EditingPanel();
	}

	internal EditingPanel.SecondaryHandle Secondary()
	{
		return ((EditingPanel)Selection()).GetSecondaryHandle();
	}

	internal override TrackerCursor GetCursor(PointerInput point)
	{
		// The primary handle is tested first, so where both handles contain the point, SplitHandle
		// wins.
		if (Primary().Contains(point.PixelX, point.PixelY))
		{
			return TrackerCursor.SplitHandle;
		}
		if (Secondary().Contains(point.PixelX, point.PixelY))
		{
			return TrackerCursor.SecondaryHandle;
		}
		return TrackerCursor.Default;
	}

	internal override System.Threading.Tasks.Task<bool> AcceptsAsync(UiJob job, PointerInput point)
	{
		return AsyncBridge.FromResult(Selection().IsEditing() && Selection().HandleZone().Contains(point.PixelX, point.PixelY));
	}

	internal override System.Threading.Tasks.Task TickAsync(UiJob job, PointerInput point, int ticks)
	{
		// The primary handle only follows the point once ticks reaches 5; smaller values leave it in
		// place.
		if (ticks >= 5)
		{
			Primary().MoveTo(point.PixelX, point.PixelY);
		}
		return AsyncBridge.CompletedTask;
	}

	internal override void OnCaptureLost(System.EventArgs e)
	{
		base.OnCaptureLost(e);
		Primary().ClearHot();
	}

	internal override System.Threading.Tasks.Task MoveAsync(UiJob job, PointerInput point)
	{
		Primary().UpdateHot(point.PixelX, point.PixelY);
		return AsyncBridge.CompletedTask;
	}

	internal override System.Threading.Tasks.Task<PointerState> ReleaseAsync(UiJob job, PointerInput point)
	{
		// Base release runs before the highlight is touched; the hot flag is then cleared and
		// recomputed at the release point, and the point is marked handled.
		System.Threading.Tasks.Task<PointerState> next = AsyncBridge.Detach<PointerState>(base.ReleaseAsync(job, point));
		Primary().ClearHot();
		Primary().UpdateHot(point.PixelX, point.PixelY);
		point.Handled = true;
		return next;
	}

	internal override System.Threading.Tasks.Task LeaveAsync(UiJob job, bool keep)
	{
		Primary().ClearHot();
		return AsyncBridge.CompletedTask;
	}

	internal abstract class GuardedTransitionState : SplitterDragState
	{
		internal GuardedTransitionState(GridInteraction host) : base(host)
		{
		}

		internal override TrackerCursor GetCursor(PointerInput point)
		{
			// The cursor is always Default, whichever handle lies under the point.
			return TrackerCursor.Default;
		}

		/// <summary>
		/// Only Confirm jobs reach the base handling; every other job ends with PointerState.noNextState.
		/// </summary>
		internal override System.Threading.Tasks.Task<PointerState> PressAsync(UiJob job, PointerInput point)
		{
			if (point.Kind == UiJob.PointerKind.Confirm)
			{
				return base.PressAsync(job, point);
			}
			return PointerState.noNextState;
		}

		internal override System.Threading.Tasks.Task<PointerState> ReleaseAsync(UiJob job, PointerInput point)
		{
			System.Threading.Tasks.Task<PointerState> next;
			if (point.Kind == UiJob.PointerKind.Confirm)
			{
				next = base.ReleaseAsync(job, point);
			}
			else
			{
				next = PointerState.noNextState;
			}
			// The primary hot highlight is cleared whatever the point kind, including after a
			// Confirm release.
			Primary().ClearHot();
			return next;
		}
	}
}
