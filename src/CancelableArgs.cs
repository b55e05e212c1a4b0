/// <summary>
/// Base for arguments that carry a cancel flag, which subclasses read and write through abstract
/// accessor methods.
/// </summary>
internal abstract class CancelableArgs
{
	[System.Runtime.CompilerServices.SpecialName]
	internal abstract bool get_Cancel();

	[System.Runtime.CompilerServices.SpecialName]
	internal abstract void set_Cancel(bool value);
}
