/// <summary>
/// The box in which a text is edited; it draws itself as an overlay.
/// </summary>
internal abstract class TextEditor : IRenderable
{
}
