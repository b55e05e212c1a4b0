using System.Threading.Tasks;

/// <summary>
/// The keys while shapes are selected that the base handler does not know: Escape and the key of
/// an input method.
/// </summary>
internal abstract partial class 譴
{
    internal 譴(CellFormat host) : base(host)
    {
    }

    /// <summary>
    /// Escape leaves the shapes: the window's cells are selected again.
    /// </summary>
    private async Task<bool> HandleEscapeAsync(UiJob job, KeyInput keys)
    {
        GetView().SelectShapes(null);
        await GetView().UpdateAsync(job, null);
        return true;
    }

    /// <summary>
    /// The key of an input method goes to the editor of the text; while nothing is edited the host
    /// keeps it.
    /// </summary>
    private async Task<bool> HandleProcessKeyAsync(UiJob job, KeyInput keys)
    {
        await GetView().Controller.Editor().HandleKeyDownAsync(job, this, keys);
        return GetView().IsEditing();
    }
}
