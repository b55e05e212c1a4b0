/// <summary>
/// The arguments a view is given with a command it runs.
/// </summary>
internal class CommandArgs : System.EventArgs
{
}
