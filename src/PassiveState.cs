internal class PassiveState : 醘
{
	private bool active;

	public PassiveState(GridInteraction A_0, bool A_1) : base(A_0)
	{
		active = A_1;
	}

	/// <summary>
	/// Returns the flag given to the constructor; nothing here changes it afterwards.
	/// </summary>
	internal override bool 砂()
	{
		return active;
	}

	internal override System.Threading.Tasks.Task<bool> 瑭(UiJob A_0, 唶 A_1)
	{
		return AsyncBridge.FromResult(false);
	}
}
