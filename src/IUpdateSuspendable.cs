/// <summary>
/// Lets a caller suspend updates and later resume them.
/// </summary>
internal interface IUpdateSuspendable
{
	void SuspendUpdates();
	void ResumeUpdates();
}
