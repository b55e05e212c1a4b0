/// <summary>
/// Lets an object be told to refresh itself.
/// </summary>
internal interface IRefreshable
{
	void Refresh();
}
