/*
 * Handles pointer gestures on row or column headers for resizing. AcceptsAsync claims input only
 * when formatting is allowed and a render result exists. PressAsync either resizes at once on a
 * double-click or starts a drag, MoveAsync repaints the overlay when the two header marks change,
 * and ReleaseAsync or LeaveAsync end the drag. Dragging and the two marks are the state these
 * calls share.
 */
#nullable enable

using System.Threading.Tasks;
using AbstractAction = DocumentCommandItem;
using AbstractManager = GridInteraction;

internal abstract partial class RowCol : AbstractAction
{
	internal RowCol(AbstractManager manager, Document document, bool isColumn)
		: base(manager, document)
	{ this.isColumn = isColumn; }

	internal bool Dragging
	{
		get => dragging; 
		set => dragging = value;
	}

	internal bool SaveState
	{
		get => saveState; 
		set => saveState = value;
	}

	internal int CalcWidthHeightCanFreeze
	{
		get => calcWidthHeightCanFreeze;
		set => calcWidthHeightCanFreeze = value;
	}

	internal override async Task<bool> AcceptsAsync(UiJob job, PointerInput transition)
	{
		// When formatting is not allowed, rendering is skipped and the stored result becomes null,
		// so the input is declined.
		renderResult = CanFormat
			? await AsyncBridge.Run(job, RenderAsync(job, transition))
			: null;
		return renderResult is not null;
	}

	internal override async Task<PointerState> PressAsync(UiJob job, PointerInput transition)
	{
		PointerState next = await AsyncBridge.Run(job, base.PressAsync(job, transition));
		Dragging = false;

		if (IsActive && CanFormat)
		{
			// A double-click sizes to fit at once and returns without starting a drag, so
			// Dragging stays false.
			if (transition.ClickCount == 2)
			{
				await AsyncBridge.Run(job, ResizeAsync(job, true));
				return next;
			}

			Dragging = true;
			UpdateMarks();
			RepaintMarks();
		}

		// A press that is inactive or may not format hands control back to the host's default
		// state.
		if (!Dragging)
			next = Host().DefaultState();

		return next;
	}

	internal override Task MoveAsync(UiJob job, PointerInput transition)
	{
		if (Dragging)
		{
			// The old marks are kept so their overlay can be redrawn before the new marks are
			// painted; if both marks are unchanged, nothing is repainted.
			HeaderMark oldFirst = firstMark;
			HeaderMark oldSecond = secondMark;
			UpdateMarks();
			if (HeaderMark.Differs(oldFirst, firstMark) || HeaderMark.Differs(oldSecond, secondMark))
			{
				RepaintMarks(oldFirst, oldSecond);
				RepaintMarks();
			}
		}
		return AsyncBridge.Completed;
	}

	internal override bool CanSkip(PointerInput transition)
	{
		// Input may be skipped when no drag is under way or the selection has no areas.
		return !Dragging || Document.GetSelection().Areas().Count == 0;
	}

	internal override async Task<PointerState> ReleaseAsync(UiJob job, PointerInput transition)
	{
		PointerState next = await AsyncBridge.Run(job, base.ReleaseAsync(job, transition));

		if (Dragging)
		{
			Dragging = false;
			// Dragging is cleared first, so this repaint clears the overlay marks.
			RepaintMarks();
			transition.Handled = true;
			if (CanFormat)
				await AsyncBridge.Run(job, ResizeAsync(job, false));
		}

		return next;
	}

	internal override Task LeaveAsync(UiJob job, bool keep)
	{
		if (!keep)
		{
			Dragging = false;
		}
		ClearMarks();
		return AsyncBridge.Completed;
	}

	/// <summary>
	/// Returns true if the rows or columns may be formatted.
	/// </summary>
	bool CanFormat
	{
		get
		{
			// A read-only document blocks all resizing; on a protected sheet, the row or column
			// permission decides.
			if (Document.IsReadOnly())
				return false;

			if (!Worksheet.ProtectContents)
				return true;

			return isColumn
				? Worksheet.Protection.AllowFormattingColumns
				: Worksheet.Protection.AllowFormattingRows;
		}
	}

	void RepaintMarks(HeaderMark first, HeaderMark second)
	{
		// While dragging, the given marks are painted; otherwise the overlay is cleared whatever
		// the arguments.
		if (Dragging)
		{
			PaintMarks(first, second);
			return;
		}
		ClearMarks();
	}

	void RepaintMarks()
	{
		RepaintMarks(firstMark, secondMark);
	}

	void ClearMarks()
	{
		PaintMarks(HeaderMark.None, HeaderMark.None);
	}

	void PaintMarks(HeaderMark first, HeaderMark second)
	{
		// The overlay area is invalidated only when Update reports a change.
		if (Host().Overlay().Update(first, second, this.Target, this.Options))
			Invalidate(RedrawArea.All, RedrawFlags.Overlay);
	}

	#region impl details for row width works

	RenderResult? renderResult;
	HeaderMark firstMark;
	HeaderMark secondMark;
	bool isColumn;
	bool dragging;
	bool saveState;
	int calcWidthHeightCanFreeze;

	#endregion
}
