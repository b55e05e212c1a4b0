using System.Threading.Tasks;

/// <summary>
/// A state of the pointer interaction with a view (also named GridHandler): the states of the
/// pointer host derive from it.
/// </summary>
internal abstract class 醘
{
    /// <summary>
    /// Whether the state can run in the context.
    /// </summary>
    internal abstract Task<bool> CanExecuteAsync(UiJob job, CommandContext context);
}
