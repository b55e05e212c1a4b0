/// <summary>
/// The state of the document a window shows.
/// </summary>
internal sealed class DocumentState
{
}
