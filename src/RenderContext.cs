/// <summary>
/// The host's context of a view's render.
/// </summary>
internal abstract class RenderContext
{
}
