internal abstract partial class GridInteraction
{
	/// <summary>
	/// Current pointer state; when null, IsActive is false and HandleModifiers does nothing.
	/// </summary>
	private PointerState state;

	/// <summary>
	/// Recorded button: Left makes IsReady true, Right makes IsFinished true, and ClearStatus sets
	/// None.
	/// </summary>
	private PointerButton status;

	/// <summary>
	/// Bounds edges; Width and Height are right minus left and bottom minus top, with no check that
	/// they are ordered.
	/// </summary>
	private int left;

	private int top;

	private int right;

	private int bottom;

	private int pointerX;

	private int pointerY;

	private int pointerButtons;

	private bool held;

	private bool focused;

	/// <summary>
	/// Incremented by every Begin call; CommitBegin copies it into committedBegin.
	/// </summary>
	private int beginCount;

	private int committedBegin;

	/// <summary>
	/// Set back to zero by both Begin and CommitBegin.
	/// </summary>
	private int pendingCount;

	/// <summary>
	/// Incremented only by Update(true), so QueueRefresh's Update(false) leaves it unchanged;
	/// CommitUpdate copies it into committedUpdate.
	/// </summary>
	private int updateCount;

	private int committedUpdate;

	/// <summary>
	/// Subclass hooks: SetState receives the cursor the current state picks, and the other four run
	/// inside the matching private begin, commit and update steps.
	/// </summary>
	internal abstract void SetState(TrackerCursor cursor);

	internal abstract void OnCommitBegin();

	internal abstract void OnBegin();

	internal abstract void OnCommitUpdate();

	internal abstract void OnUpdate();

	internal GridInteraction(CellFormat window)
	{
		owner = window;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal PointerButton Status()
	{
		return status;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal bool IsActive()
	{
		// Active needs both a state object and a status other than None.
		if (HasCurrentState())
		{
			return status != PointerButton.None;
		}
		return false;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal bool IsHeld()
	{
		return held;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal int Width()
	{
		return right - left;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal int Height()
	{
		return bottom - top;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal SelectionEditorBase Editor()
	{
		return Closer().Editor();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal bool HasCurrentState()
	{
		return CurrentState() != null;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal bool IsFocused()
	{
		return focused;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal bool IsMouseCaptured()
	{
		return Owner().IsMouseCaptured;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal WindowController.InputState InputSnapshot()
	{
		return Owner().GetController().GetInputState();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal bool IsReady()
	{
		return status == PointerButton.Left;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal PointerState CurrentState()
	{
		return state;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal bool IsFinished()
	{
		return status == PointerButton.Right;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal WindowController Controller()
	{
		return Owner().GetController();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal SheetView ActiveView()
	{
		return SheetCommand().GetActiveTarget();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal SheetCommandBase SheetCommand()
	{
		return Owner().GetSheetCommand();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal WorkbookCloser Closer()
	{
		return Owner().GetCloser();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal CellFormat Owner()
	{
		return owner;
	}

	internal virtual void Prepare()
	{
	}

	internal void HandleModifiers(KeyInput key)
	{
		// Only Control or Shift trigger a cursor recheck; Alt alone is ignored, though its flag is
		// still passed on.
		if (key.ControlDown() || key.ShiftDown())
		{
			if (HasCurrentState())
			{
				// Synthetic point with no button and zero coordinates, carrying only the modifier
				// flags, so the state can choose a cursor for the new key combination.
				PointerInput point = new PointerInput(PointerButton.None, 0, 0, 0, 0, key.ControlDown(), key.AltDown(), key.ShiftDown());
				UpdateCursorForKeys(point, TrackerKeys.ModifiersChanged);
			}
		}
	}

	internal System.Threading.Tasks.Task Dispatch(PointerInput point)
	{
		// Dispatch, Post and Raise each wrap a handler in an owner job of their own kind and
		// return the task RunJob gives back.
		return Owner().RunJob(UiJob.PointerKind.Dispatch, job => OnPressAsync(job, point));
	}

	internal System.Threading.Tasks.Task Post(PointerInput point)
	{
		return Owner().RunJob(UiJob.PointerKind.Post, job => OnMoveAsync(job, point));
	}

	internal System.Threading.Tasks.Task Raise(PointerInput point)
	{
		return Owner().RunJob(UiJob.PointerKind.Raise, job => OnReleaseAsync(job, point));
	}

	protected void QueueCursorUpdate()
	{
		// The cursor update is not awaited; its task goes to AsyncBridge.Observe instead.
		AsyncBridge.Observe(Owner().RunJob<System.Threading.Tasks.Task>(UiJob.PointerKind.UpdateCache, UpdateCursorAsync));
	}

	protected void QueueRefresh()
	{
		// OnUpdate runs at once without bumping updateCount, then the refresh commit is queued as
		// a separate job.
		Update(false);
		AsyncBridge.Observe(Owner().RunJob(UiJob.PointerKind.Refresh, CommitRefreshAsync));
	}

	internal void ResetStatusIfReleased(PointerInput point)
	{
		// Status is cleared when the point's button differs from it or the mouse is no longer
		// captured.
		if (point.Button != Status() || !IsMouseCaptured())
		{
			ClearStatus();
		}
	}

	internal System.Threading.Tasks.Task React(PointerInput point)
	{
		return Owner().RunJob(UiJob.PointerKind.React, job => OnTickAsync(job, point));
	}

	internal void ClearStatus()
	{
		status = PointerButton.None;
	}

	private void CommitBegin()
	{
		pendingCount = 0;
		// Makes committedBegin equal beginCount; after three Begin calls it becomes 3.
		committedBegin = beginCount;
		OnCommitBegin();
	}

	private void Begin()
	{
		beginCount++;
		// OnBegin sees the already incremented count, and pendingCount is zeroed after the hook,
		// discarding any value the hook set.
		OnBegin();
		pendingCount = 0;
	}

	private void CommitUpdate()
	{
		committedUpdate = updateCount;
		OnCommitUpdate();
	}

	private void Update(bool count)
	{
		if (count)
		{
			updateCount++;
		}
		OnUpdate();
	}

	private void BeginUpdate()
	{
		// Each call raises both beginCount and updateCount by one, begin first.
		Begin();
		Update(true);
	}

	private void UpdateCursorForKeys(PointerInput point, TrackerKeys keys)
	{
		// Requires a non-null current state; HandleModifiers checks this before calling.
		SetState(CurrentState().GetCursor(point, keys));
	}
}
