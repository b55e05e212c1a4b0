/// <summary>
/// The cell editor as the controller starts it for the active cell of a window.
/// </summary>
internal sealed class CellEditSession : CellEditor
{
	internal CellEditSession(WorkbookCloser host) : base(host)
	{
	}
}
