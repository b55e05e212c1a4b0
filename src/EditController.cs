/*
 * Wraps an optional edit session behind a controller: most queries and input handlers first check
 * IsActive, which needs a session that exists and reports itself open, and otherwise return null,
 * false, EditMode.None or a completed task. Workbook-wide services such as options, the edit
 * context, tracking, the last outcome and update batching are forwarded to the host given at
 * construction. Asynchronous work is tied to the caller's UiJob through AsyncBridge. Detach closes
 * and drops the session and resets the commit mode.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using SpreadsheetGear;
using EditContext = CellFormat;
using EditSelection = CellFormat;
using KeyPressInput = TextInput;

internal sealed partial class EditController : SelectionEditorBase
{
	private WorkbookCloser host;

	/// <summary>
	/// The session being edited may be non-null yet closed, so callers go through IsActive rather
	/// than a null check.
	/// </summary>
	private EditSession session;

	private bool isBusy;

	private bool isPinned;

	private bool isClosing;

	private bool enabled = true;

	/// <summary>
	/// Detach resets this to CommitMode.None, and IsCommitState compares it against
	/// CommitMode.Commit.
	/// </summary>
	private CommitMode commitMode;

	private bool suspended;

	internal EditController(WorkbookCloser host)
	{
		this.host = host;
	}

	internal EditContext Context()
	{
		return Host().GetEditContext();
	}

	internal override bool IsModified()
	{
		if (IsActive())
		{
			return Target().IsModified();
		}
		return false;
	}

	internal IFont Font()
	{
		return Target().Font();
	}

	internal override EditSession Target()
	{
		if (!IsActive())
		{
			return null;
		}
		return session;
	}

	internal EditSession.Flusher TargetText()
	{
		if (!IsActive())
		{
			return null;
		}
		return session.GetFlusher();
	}

	internal EditorOptions Options()
	{
		return Host().GetOptions();
	}

	internal CommitMode GetCommitMode()
	{
		return commitMode;
	}

	internal void SetCommitMode(CommitMode mode)
	{
		commitMode = mode;
	}

	internal ISheet Sheet()
	{
		if (!IsActive())
		{
			return null;
		}
		return session.Sheet();
	}

	internal EditMode Mode()
	{
		if (!IsActive())
		{
			return EditMode.None;
		}
		return session.Mode();
	}

	internal IWorkbook Workbook()
	{
		if (!IsActive())
		{
			return null;
		}
		return session.Workbook();
	}

	internal EditContext TargetContext()
	{
		if (!IsActive())
		{
			return null;
		}
		return session.Context();
	}

	internal EditSelection Selection()
	{
		if (!IsActive())
		{
			return null;
		}
		return session.Selection();
	}

	internal bool IsTracking()
	{
		return Host().IsTracking();
	}

	internal override bool IsPinned()
	{
		return isPinned;
	}

	/// <summary>
	/// A closed session that is still held here counts as inactive, exactly as a missing one does.
	/// </summary>
	internal override bool IsActive()
	{
		if (session != null)
		{
			return session.IsOpen();
		}
		return false;
	}

	/// <summary>
	/// True only for shape and comment text edits; cell edits give false, as does the EditMode.None
	/// returned when no session is active.
	/// </summary>
	internal bool IsEditingShapeText()
	{
		EditMode mode = Mode();
		if (mode != EditMode.Shape && mode != EditMode.Comment)
		{
			return false;
		}
		return true;
	}

	internal bool HasChanges()
	{
		if (IsActive())
		{
			return session.HasChanges();
		}
		return false;
	}

	internal bool IsEnabled()
	{
		return enabled;
	}

	internal void SetEnabled(bool value)
	{
		enabled = value;
	}

	internal bool IsCommitState()
	{
		return commitMode == CommitMode.Commit;
	}

	internal bool IsSuspended()
	{
		return suspended;
	}

	internal void SetSuspended(bool value)
	{
		suspended = value;
	}

	internal EditOutcome LastOutcome()
	{
		return Host().LastOutcome();
	}

	internal bool IsAttached()
	{
		if (IsActive())
		{
			return session.IsAttached();
		}
		return false;
	}

	internal WorkbookCloser Host()
	{
		return host;
	}

	[Conditional("DEBUG")]
	private void AssertValid()
	{
	}

	/// <summary>
	/// Starts an edit with the caret at the end, commit as the ending action and null text, and
	/// hands the resulting task to the job so its outcome is tracked.
	/// </summary>
	internal Task<bool> BeginEditAsync(UiJob job, EditTrigger trigger)
	{
		return AsyncBridge.TrackResult<bool>(job, BeginEditAsync(job, trigger, CaretPlacement.End, EditEnd.Commit, null));
	}

	internal Task<bool> CommitAsync(UiJob job)
	{
		return EndEditAsync(job, EditEnd.Commit);
	}

	internal Task<bool> CancelAsync(UiJob job)
	{
		return EndEditAsync(job, EditEnd.Cancel);
	}

	internal void Refresh()
	{
		if (IsActive())
		{
			session.Refresh();
		}
	}

	internal void Invalidate(bool value)
	{
		if (IsActive())
		{
			session.Invalidate(value);
		}
	}

	internal Task TypeTextAsync(UiJob job, string text)
	{
		return AsyncBridge.Track(job, Host().TypeText(job, text));
	}

	internal bool IsTarget(EditSession other)
	{
		return session == other;
	}

	/// <summary>
	/// These caret methods call the session without the IsActive guard, so a session must be set
	/// before they are used.
	/// </summary>
	internal void ShowCaret()
	{
		session.ShowCaret();
	}

	internal void HideCaret()
	{
		session.HideCaret();
	}

	internal void UpdateCaret()
	{
		session.UpdateCaret();
	}

	internal void BeginUpdate()
	{
		Host().BeginUpdate();
	}

	internal void EndUpdate()
	{
		Host().EndUpdate();
	}

	/// <summary>
	/// Posts the action through the host's edit context; when there is no context the action is
	/// dropped and never runs.
	/// </summary>
	internal void Post(UiJob.Kind kind, Action<UiJob> action)
	{
		EditContext context = Context();
		if (context != null)
		{
			context.Post(kind, action);
		}
	}

	/// <summary>
	/// Key-down returns the session's task as is, while key-press and pointer tasks are tied to the
	/// job through AsyncBridge.Track.
	/// </summary>
	internal override Task HandleKeyDownAsync(UiJob job, object sender, KeyInput input)
	{
		if (IsActive())
		{
			return session.HandleKeyDownAsync(job, sender, input);
		}
		return AsyncBridge.Completed;
	}

	internal Task HandleKeyPressAsync(UiJob job, object sender, KeyPressInput input)
	{
		if (IsActive())
		{
			return AsyncBridge.Track(job, session.HandleKeyPressAsync(job, sender, input));
		}
		return AsyncBridge.Completed;
	}

	internal void HandlePreviewKey(object sender, KeyInput input)
	{
		if (IsActive())
		{
			session.HandlePreviewKey(sender, input);
		}
	}

	internal Task HandlePointerAsync(UiJob job, object sender, PointerInput input)
	{
		if (IsActive())
		{
			return AsyncBridge.Track(job, session.HandlePointerAsync(job, sender, input));
		}
		return AsyncBridge.Completed;
	}

	internal void HandleRequest(object sender, EditRequest request)
	{
		if (IsActive())
		{
			session.HandleRequest(sender, request);
		}
	}

	/// <summary>
	/// CancelEdit always cancels; Escape cancels only when raised with the default trigger, so
	/// Escape from any other trigger and every other command complete without effect.
	/// </summary>
	internal Task HandleCommandAsync(UiJob job, object sender, CommandInput input)
	{
		CommandKind command = input.Command();
		if (command != CommandKind.CancelEdit)
		{
			if (command == CommandKind.Escape && input.Trigger() == CommandTrigger.Default)
			{
				return CancelAsync(job);
			}
			return AsyncBridge.Completed;
		}
		return CancelAsync(job);
	}

	/// <summary>
	/// Closes the session before clearing the field so a later IsActive sees no session, and resets
	/// the commit mode even when no session was held.
	/// </summary>
	private void Detach()
	{
		if (session != null)
		{
			session.Close();
			session = null;
		}
		commitMode = CommitMode.None;
	}
}
