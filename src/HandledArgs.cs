/// <summary>
/// Arguments whose handled flag a subclass stores, read and written through two abstract accessors.
/// </summary>
internal abstract class HandledArgs
{
	[System.Runtime.CompilerServices.SpecialName]
	internal abstract bool get_Handled();

	[System.Runtime.CompilerServices.SpecialName]
	internal abstract void set_Handled(bool value);
}
