/// <summary>
/// The context a command handler is asked to run in.
/// </summary>
internal sealed class CommandContext
{
}
