namespace SpreadsheetGear.Commands
{
	/// <summary>
	/// CommandUndoSupport defines undo support for commands.
	/// </summary>
	public enum CommandUndoSupport : int
	{
		/// <summary>
		/// None.
		/// </summary>
		None = 0,
		/// <summary>
		/// Full undo support.
		/// </summary>
		Full = 1,
		/// <summary>
		/// Ignored.
		/// </summary>
		Ignore = 2
	}
}
