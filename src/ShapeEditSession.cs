using SpreadsheetGear;

/// <summary>
/// The editor of the text of a shape or a comment, as the controller starts it for the shape a
/// window has selected.
/// </summary>
internal sealed class ShapeEditSession : ShapeTextSession
{
	internal ShapeEditSession(EditController controller) : base(controller)
	{
	}

	/// <summary>
	/// The font of the shape's text.
	/// </summary>
	internal override IFont Font()
	{
		return Fitting().TextFrame().Characters.Font;
	}

	/// <summary>
	/// Writes the text to the shape with the "Shape Entry" command; Cancel leaves the shape as it was.
	/// </summary>
	internal override async System.Threading.Tasks.Task<bool> EndAsync(UiJob job, EditEnd end)
	{
		_Commit();
		ShapeCommand.ShapeTextCommand command = end == EditEnd.Commit && HasChanges() ? Fitting().CreateCommand(ChangeKind.Shapes) : null;
		if (command != null && !await Controller().Host().GetCommandManager().ExecuteAsync(job, command))
			return false;
		await EndEditAsync(job);
		return true;
	}
}
