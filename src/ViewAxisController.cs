/// <summary>
/// The manipulation (pan and zoom) of a window's active view, which the host hands its touch
/// manipulation events to.
/// </summary>
internal sealed class ViewAxisController : AxisController
{
    internal ViewAxisController(CellFormat window) : base(window)
    {
    }

    /// <summary>
    /// An item took the manipulation: it is over.
    /// </summary>
    protected override void OnApplyItems(object sender, ItemsArgs args)
    {
        set_IsBusy(false);
        set_IsClosed(false);
        set_State(HandlerState.Applied);
    }

    /// <summary>
    /// The manipulation is dropped: the axes it latched are free again and the view goes back to
    /// where it started.
    /// </summary>
    protected override void OnReset()
    {
        set_IsBusy(false);
        set_IsClosed(false);
        GetPrimaryItem().Reset();
    }
}
