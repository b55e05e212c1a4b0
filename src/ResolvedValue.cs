/// <summary>
/// The value found under a position of a view.
/// </summary>
internal sealed class ResolvedValue
{
}
