using 吰 = KeyInput;
using 巩 = TrackerCursor;
using 淆 = TrackerKeys;
using 癹 = SelectionEditorBase;
using 衢 = CellFormat;
using 豺 = WindowController.InputState;
using 鷠 = WindowController;
using 鿬 = SheetView;

internal abstract partial class GridInteraction
{
	private 醘 state;

	private 枢 status;

	private int left;

	private int top;

	private int right;

	private int bottom;

	private int pointerX;

	private int pointerY;

	private int pointerButtons;

	private bool held;

	private bool focused;

	private int beginCount;

	private int committedBegin;

	private int pendingCount;

	private int updateCount;

	private int committedUpdate;

	internal abstract void SetState(巩 A_0);

	internal abstract void OnCommitBegin();

	internal abstract void OnBegin();

	internal abstract void OnCommitUpdate();

	internal abstract void OnUpdate();

	internal GridInteraction(衢 A_0)
	{
		avr = A_0;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal 枢 Status()
	{
		return status;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal bool IsActive()
	{
		// Both a current state and a nonzero status are required.
		if (HasCurrentState())
		{
			return status != 0;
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
	internal 癹 RenderSnapshot()
	{
		return LayoutSource().Editor();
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
	internal 豺 InputSnapshot()
	{
		return Owner().GetController().GetInputState();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal bool IsReady()
	{
		return status == 枢.鲁;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal 醘 CurrentState()
	{
		return state;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal bool IsFinished()
	{
		return status == 枢.鴄;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal 鷠 ControlSnapshot()
	{
		return Owner().GetController();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal 鿬 Bounds()
	{
		return DisplaySource().GetActiveTarget();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal SheetCommandBase DisplaySource()
	{
		return Owner().GetSheetCommand();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal WorkbookCloser LayoutSource()
	{
		return Owner().GetCloser();
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal 衢 Owner()
	{
		return avr;
	}

	internal virtual void Prepare()
	{
	}

	internal void HandleModifiers(吰 A_0)
	{
		// Acts only when one of these two flags is set and a state exists. The built point carries
		// zero coordinates and buttons.
		if (A_0.ControlDown() || A_0.ShiftDown())
		{
			if (HasCurrentState())
			{
				唶 e = new 唶(枢.鯾, 0, 0, 0, 0, A_0.ControlDown(), A_0.AltDown(), A_0.ShiftDown());
				Transition(e, 淆.鯾);
			}
		}
	}

	internal System.Threading.Tasks.Task Dispatch(唶 A_0)
	{
		return Owner().RunJob(UiJob.鯾.Dispatch, job => RecalculateSheetAsync(job, A_0));
	}

	internal System.Threading.Tasks.Task Post(唶 A_0)
	{
		return Owner().RunJob(UiJob.鯾.Post, job => ApplyEditAsync(job, A_0));
	}

	internal System.Threading.Tasks.Task Raise(唶 A_0)
	{
		return Owner().RunJob(UiJob.鯾.Raise, job => ResolveAndSetAsync(job, A_0));
	}

	/// <summary>
	/// Returns nothing, so callers cannot observe when the queued job finishes.
	/// </summary>
	protected void QueueUpdateCache()
	{
		AsyncBridge.Observe(Owner().RunJob<System.Threading.Tasks.Task>(UiJob.鯾.UpdateCache, UpdateCacheAsync));
	}

	protected void QueueRefresh()
	{
		// OnUpdate runs without advancing updateCount, and it runs before the refresh job is
		// queued.
		Update(false);
		AsyncBridge.Observe(Owner().RunJob(UiJob.鯾.Refresh, RefreshEntriesAsync));
	}

	internal void ResetStatusIfReleased(唶 A_0)
	{
		// Status is cleared when the point's frame differs from it or the mouse is no longer
		// captured.
		if (A_0.Frame2 != Status() || !IsMouseCaptured())
		{
			ClearStatus();
		}
	}

	internal System.Threading.Tasks.Task React(唶 A_0)
	{
		return Owner().RunJob(UiJob.鯾.React, job => LoadValueAsync(job, A_0));
	}

	internal void ClearStatus()
	{
		status = 枢.鯾;
	}

	private void CommitBegin()
	{
		// pendingCount and committedBegin are settled before the callback, so OnCommitBegin sees
		// the committed values.
		pendingCount = 0;
		committedBegin = beginCount;
		OnCommitBegin();
	}

	private void Begin()
	{
		// The count rises before OnBegin, but pendingCount is zeroed only after it returns.
		beginCount++;
		OnBegin();
		pendingCount = 0;
	}

	private void CommitUpdate()
	{
		// The snapshot is taken before the callback.
		committedUpdate = updateCount;
		OnCommitUpdate();
	}

	private void Update(bool A_0)
	{
		if (A_0)
		{
			updateCount++;
		}
		OnUpdate();
	}

	private void BeginUpdate()
	{
		Begin();
		Update(true);
	}

	private void Transition(唶 A_0, 淆 A_1)
	{
		// Requires a current state; the caller checks HasCurrentState first.
		SetState(CurrentState().笔(A_0, A_1));
	}
}
