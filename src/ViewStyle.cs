using System.Threading.Tasks;

/// <summary>
/// The controller's cell editing as its views see it: whether it is active for the view shown, and
/// the commit of a pending edit when a view commits.
/// </summary>
internal sealed class ViewStyle
{
    private readonly WorkbookControllerBase controller;
    private bool active = true;

    internal ViewStyle(WorkbookControllerBase controller)
    {
        this.controller = controller;
    }

    internal bool IsActive() { return active; }

    internal void SetActive(bool value) { active = value; }

    internal Task CommitAsync(UiJob job)
    {
        if (active && controller.Editor().IsEditing())
            controller.CommitEdit(controller.Editor());
        return Task.CompletedTask;
    }
}
