/// <summary>
/// The host's controls of the form controls of a window's views: the view's controller they run
/// their commands through, the view they are on, and the worksheet view that gives their lists.
/// </summary>
internal sealed class ControlHost
{
    private readonly SheetCommandBase context;

    internal ControlHost(SheetCommandBase context)
    {
        this.context = context;
    }

    internal SheetCommandBase GetContext() { return context; }

    internal SheetView GetSheetView() { return context.GetActiveTarget(); }

    internal WorksheetTarget GetOwner() { return context.GetSheetTarget(); }
}
