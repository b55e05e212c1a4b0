/// <summary>
/// Lists three check states: unchecked, checked and indeterminate.
/// </summary>
internal enum ToggleState : int
{
	Unchecked = 0,
	Checked = 1,
	Indeterminate = 2,
}
