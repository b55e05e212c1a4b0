/// <summary>
/// A view whose content can be edited.
/// </summary>
internal interface IEditTarget
{
}
