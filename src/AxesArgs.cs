internal abstract class AxesArgs
{
	[System.Runtime.CompilerServices.SpecialName]
	internal abstract AxisInfo get_OldAxis();

	[System.Runtime.CompilerServices.SpecialName]
	internal abstract AxisInfo get_NewAxis();

	[System.Runtime.CompilerServices.SpecialName]
	internal abstract bool get_Handled();

	[System.Runtime.CompilerServices.SpecialName]
	internal abstract void set_Handled(bool value);

	[System.Runtime.CompilerServices.SpecialName]
	internal abstract bool get_IsRows();

	[System.Runtime.CompilerServices.SpecialName]
	internal abstract SpreadsheetGear.IRange get_Range();

	internal abstract void Complete();

	// ---- What the axis controller asks of a move of the manipulation: its stage, whether it goes
	// on by inertia, and how far it moved.

	internal abstract RequestStage GetStage();

	internal abstract bool IsRepeatable();

	internal abstract void Repeat();

	internal AxisInfo GetDelta()
	{
		return get_NewAxis().Minus(get_OldAxis());
	}
}
