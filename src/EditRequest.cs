/*
 * Carries the details of a request to edit text: the session it targets, selection anchors and
 * length, an optional caret position, and rich text reached through TextHandle. ModeCommand maps
 * the target session's mode to an edit command, and the copy helpers move state or text from one
 * request to another.
 */
using RichText = RichRun.RichText;

internal class EditRequest : EditEventArgs
{
	private EditSession target;

	private bool selected;

	private bool hasCaretPosition;

	private SelectionAnchor startAnchor;

	private int selectionLength;

	private int caretPosition;

	private SelectionAnchor endAnchor;

	internal EditSession Target()
	{
		return target;
	}

	internal void SetTarget(EditSession value)
	{
		target = value;
	}

	/// <summary>
	/// Reads the mode from the target session, so a target must be set before this or ModeCommand
	/// is called.
	/// </summary>
	internal EditMode TargetKind()
	{
		return Target().Mode();
	}

	internal bool IsSelected()
	{
		return selected;
	}

	internal void SetSelected(bool value)
	{
		selected = value;
	}

	internal bool HasCaretPosition()
	{
		return hasCaretPosition;
	}

	internal void SetHasCaretPosition(bool value)
	{
		hasCaretPosition = value;
	}

	internal SelectionAnchor StartAnchor()
	{
		return startAnchor;
	}

	internal void SetStartAnchor(SelectionAnchor value)
	{
		startAnchor = value;
	}

	internal int SelectionLength()
	{
		return selectionLength;
	}

	internal void SetSelectionLength(int value)
	{
		selectionLength = value;
	}

	internal int CaretPosition()
	{
		return caretPosition;
	}

	internal void SetCaretPosition(int value)
	{
		caretPosition = value;
	}

	internal SelectionAnchor EndAnchor()
	{
		return endAnchor;
	}

	internal void SetEndAnchor(SelectionAnchor value)
	{
		endAnchor = value;
	}

	internal override EditCommand DefaultCommand()
	{
		return EditCommand.EditText;
	}

	/// <summary>
	/// Comment and cell modes map to their own commands; every other mode, Shape and None included,
	/// falls through to EditShape.
	/// </summary>
	internal override EditCommand ModeCommand()
	{
		switch (TargetKind())
		{
		case EditMode.Comment:
			return EditCommand.EditComment;
		case EditMode.Cell:
			return EditCommand.EditCell;
		default:
			return EditCommand.EditShape;
		}
	}

	internal virtual void ClearTarget()
	{
		SetTarget(null);
	}

	/// <summary>
	/// Copies the base state first, then the end anchor, selection and caret fields, and finally
	/// clears the modified flag so the copy starts out unchanged.
	/// </summary>
	internal void CopyStateFrom(EditRequest other)
	{
		CopyFrom(other);
		SetEndAnchor(other.EndAnchor());
		SetSelected(other.IsSelected());
		SetHasCaretPosition(other.HasCaretPosition());
		SetCaretPosition(other.CaretPosition());
		SetSelectionLength(other.SelectionLength());
		SetModified(false);
	}

	internal void CopyTextFrom(EditRequest other)
	{
		TextHandle().CopyFrom(other.TextHandle());
	}

	internal bool HasSameText(EditRequest other)
	{
		return TextHandle().ContentEquals(other.TextHandle());
	}

	/// <summary>
	/// Builds a fresh initialized request whose rich text is assigned from this request's runs and
	/// then given the new text; only the rich text is taken from this request.
	/// </summary>
	internal EditRequest WithText(string text, bool flag)
	{
		EditRequest copy = new EditRequest();
		copy.Initialize();
		RichText.Handle sourceHandle = TextHandle();
		RichText.Handle targetHandle = copy.TextHandle();
		RichText sourceText = sourceHandle.Value();
		RichText targetText = targetHandle.Value();
		targetText.Assign(sourceText);
		targetText.SetText(text);
		return copy;
	}

	internal override void Reset()
	{
		base.Reset();
		SetEndAnchor(SelectionAnchor.Default);
	}

	/// <summary>
	/// Setting a position also raises the flag, so HasCaretPosition reports true from then on.
	/// </summary>
	internal void MoveCaret(int position)
	{
		SetCaretPosition(position);
		SetHasCaretPosition(true);
	}
}
