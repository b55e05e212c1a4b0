/// <summary>
/// An object of the host's window that edits text in place.
/// </summary>
internal interface IEditable
{
}
