/// <summary>
/// What the touch handles of a pane's selection ask of it: the
/// device they are drawn and measured with, and the pointer's interaction, whose mode shows them.
/// </summary>
internal partial class SelectionRenderer
{
    private RenderDevice device;

    internal RenderDevice GetDevice()
    {
        return device ??= new RenderDevice(this.GetDocument());
    }

    internal GridInteraction GetInteractionState()
    {
        return this.GetAppContext().GetInteraction();
    }
}
