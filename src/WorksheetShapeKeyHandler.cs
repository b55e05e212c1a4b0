using System.Threading;
using System.Threading.Tasks;
using SpreadsheetGear.Shapes;

/// <summary>
/// The keys while shapes are selected that the base handler does not know: Escape and the key of
/// an input method.
/// </summary>
internal abstract partial class WorksheetShapeKeyHandler
{
    internal WorksheetShapeKeyHandler(CellFormat host) : base(host)
    {
    }

    /// <summary>
    /// The editor of the window's texts (GetEditor), the shapes the window has selected
    /// (GetSelectedShapes), and the two steps of the keys that end the edit under way
    /// (ConfirmEditAsync) or begin the edit of the first selected shape's text (BeginTextEditAsync).
    /// </summary>
    private EditController GetEditor() { return (EditController)GetView().GetCloser().Editor(); }

    private IShapeRange GetSelectedShapes() { return GetView().ShapeRange(); }

    private Task<bool> ConfirmEditAsync(UiJob job) { return GetView().ConfirmAsync(job, CancellationToken.None); }

    private Task<bool> BeginTextEditAsync(UiJob job) { return GetView().BeginEditAsync(job, EditTrigger.Key); }

    /// <summary>
    /// Escape cancels an open text edit, then leaves the shapes: the window's cells are selected
    /// again.
    /// </summary>
    private async Task<bool> HandleEscapeAsync(UiJob job, KeyInput keys)
    {
        if (GetEditor().IsEditOpen())
            await GetEditor().CancelAsync(job);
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
        await GetView().GetCloser().Editor().HandleKeyDownAsync(job, this, keys);
        return GetView().IsEditing();
    }
}
