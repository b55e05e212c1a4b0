using SpreadsheetGear;
using SpreadsheetGear.Commands;

/// <summary>
/// Commands on the text being edited in a cell or a shape.
/// </summary>
internal static class EditedTextCommands
{
	/// <summary>
	/// Applies the font changes to the font of the text being edited. The text is not in the
	/// workbook until the edit ends, so the change is not kept for undo.
	/// </summary>
	internal sealed class FontCommand : Command
	{
		private readonly IFont font;
		private readonly FontFormatting.FontChanges changes = new FontFormatting.FontChanges();

		internal FontCommand(IFont font)
		{
			this.font = font;
		}

		public override string DisplayText
		{
			get { return changes.Description(); }
		}

		public override CommandUndoSupport UndoSupport
		{
			get { return CommandUndoSupport.Ignore; }
		}

		internal FontFormatting.FontChanges GetChanges()
		{
			return changes;
		}

		protected override bool Execute()
		{
			changes.ApplyTo(font);
			return true;
		}
	}
}
