/// <summary>
/// An abstract reset request that carries a range, a Handled flag read and set through accessor
/// methods, a request stage, and Complete.
/// </summary>
internal abstract class ResetArgs
{
	[System.Runtime.CompilerServices.SpecialName]
	internal abstract bool get_Handled();

	[System.Runtime.CompilerServices.SpecialName]
	internal abstract void set_Handled(bool value);

	[System.Runtime.CompilerServices.SpecialName]
	internal abstract SpreadsheetGear.IRange get_Range();

	internal abstract void Complete();

	internal abstract RequestStage GetStage();
}
