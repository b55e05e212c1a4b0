using 巩 = TrackerCursor;

internal abstract class SplitterDragState : 醘
{
	internal SplitterDragState(GridInteraction A_0) : base(A_0)
	{
	}

	internal EditingPanel.PrimaryHandle Primary()
	{
		return ((EditingPanel)Selection()).GetPrimaryHandle();
	}

	internal GridSelection Selection()
	{
		return base.鯾().__n08480ab8f3de50c4f25a2960();
	}

	internal EditingPanel.SecondaryHandle Secondary()
	{
		return ((EditingPanel)Selection()).GetSecondaryHandle();
	}

	/// <summary>
	/// The primary handle is checked first, so where both handles match the point, SplitHandle
	/// wins; a miss on both gives the default value.
	/// </summary>
	internal override 巩 珪(唶 A_0)
	{
		if (Primary().Contains(A_0.EndRow, A_0.EndColumn))
		{
			return 巩.SplitHandle;
		}
		if (Secondary().Contains(A_0.EndRow, A_0.EndColumn))
		{
			return 巩.ꐮ;
		}
		return 巩.鴄;
	}

	internal override System.Threading.Tasks.Task<bool> 瑭(UiJob A_0, 唶 A_1)
	{
		return AsyncBridge.FromResult(Selection().IsEditing() && Selection().HandleZone().Contains(A_1.EndRow, A_1.EndColumn));
	}

	internal override System.Threading.Tasks.Task 碅(UiJob A_0, 唶 A_1, int A_2)
	{
		// The primary handle only follows the point once A_2 reaches 5; smaller values leave it in
		// place.
		if (A_2 >= 5)
		{
			Primary().MoveTo(A_1.EndRow, A_1.EndColumn);
		}
		return AsyncBridge.CompletedTask;
	}

	internal override void 税(System.EventArgs A_0)
	{
		base.税(A_0);
		Primary().ClearHot();
	}

	internal override System.Threading.Tasks.Task 窑(UiJob A_0, 唶 A_1)
	{
		Primary().UpdateHot(A_1.EndRow, A_1.EndColumn);
		return AsyncBridge.CompletedTask;
	}

	internal override System.Threading.Tasks.Task<醘> 畳(UiJob A_0, 唶 A_1)
	{
		// The base result is taken before the primary is reset and moved to the final point, and
		// the point is flagged only after that.
		System.Threading.Tasks.Task<醘> e = AsyncBridge.Detach<醘>(base.畳(A_0, A_1));
		Primary().ClearHot();
		Primary().UpdateHot(A_1.EndRow, A_1.EndColumn);
		A_1.Handled = true;
		return e;
	}

	internal override System.Threading.Tasks.Task 痶(UiJob A_0, bool A_1)
	{
		Primary().ClearHot();
		return AsyncBridge.CompletedTask;
	}

	internal abstract class GuardedTransitionState : SplitterDragState
	{
		internal GuardedTransitionState(GridInteraction A_0) : base(A_0)
		{
		}

		internal override 巩 珪(唶 A_0)
		{
			return 巩.鴄;
		}

		/// <summary>
		/// Only Confirm jobs reach the base handling; every other job ends with 醘.ass.
		/// </summary>
		internal override System.Threading.Tasks.Task<醘> 瓰(UiJob A_0, 唶 A_1)
		{
			if (A_1.Justify == UiJob.鯾.Confirm)
			{
				return base.瓰(A_0, A_1);
			}
			return 醘.ass;
		}

		internal override System.Threading.Tasks.Task<醘> 畳(UiJob A_0, 唶 A_1)
		{
			System.Threading.Tasks.Task<醘> e;
			if (A_1.Justify == UiJob.鯾.Confirm)
			{
				e = base.畳(A_0, A_1);
			}
			else
			{
				e = 醘.ass;
			}
			// The primary is reset on both branches, so a cancelled drag leaves nothing pending.
			Primary().ClearHot();
			return e;
		}
	}
}
