/// <summary>
/// The context a command handler is asked to run in: the command it runs.
/// </summary>
internal sealed class CommandContext
{
    private readonly SpreadsheetGear.Commands.Command command;

    internal CommandContext(SpreadsheetGear.Commands.Command command)
    {
        this.command = command;
    }

    internal SpreadsheetGear.Commands.Command GetCommand() { return command; }
}
