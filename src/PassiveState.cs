internal class PassiveState : PointerState
{
	private bool active;

	public PassiveState(GridInteraction host, bool exclusive) : base(host)
	{
		active = exclusive;
	}

	/// <summary>
	/// Returns the flag given to the constructor; nothing here changes it afterwards.
	/// </summary>
	internal override bool IsExclusive()
	{
		return active;
	}

	internal override System.Threading.Tasks.Task<bool> AcceptsAsync(UiJob job, PointerInput point)
	{
		return AsyncBridge.FromResult(false);
	}
}
