using System.Threading.Tasks;

/// <summary>
/// Something that draws itself on a canvas: under the content, as content, or later as an overlay.
/// What has nothing to draw in a place draws nothing there.
/// </summary>
internal interface IRenderable
{
    void DrawUnder(Canvas canvas) { }

    void Render(Canvas canvas, CanvasState state, RenderOptions options) { }

    Task DrawAsync(UiJob job, Canvas canvas) { return Task.CompletedTask; }

    /// <summary>
    /// Something drawn inside bounds of its own.
    /// </summary>
    internal interface IBounded
    {
        void Prepare(Canvas canvas) { }

        void BeginDraw(Canvas canvas, bool clip);

        void EndDraw(Canvas canvas, bool clip);
    }
}

/// <summary>
/// Options of a render; none are set by the views.
/// </summary>
internal sealed class RenderOptions
{
}
