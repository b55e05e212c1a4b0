/// <summary>
/// A view that resolves the value under a position.
/// </summary>
internal interface IValueSource
{
}
