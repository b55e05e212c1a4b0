/// <summary>
/// The end of a manipulation, which the host hands in: an item of the view is to take what it did.
/// </summary>
internal abstract class ItemsArgs
{
	[System.Runtime.CompilerServices.SpecialName]
	internal abstract bool get_Handled();

	[System.Runtime.CompilerServices.SpecialName]
	internal abstract void set_Handled(bool value);

	internal abstract RequestStage GetStage();
}
