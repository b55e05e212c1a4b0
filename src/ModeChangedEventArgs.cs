/*
 * Carries a name and an Undoing state with a mode-change event. The state can be read, tested for
 * Active or replaced after construction, while the name is fixed once built. The shared Empty
 * instance has a null name and None.
 */
using System;

internal class ModeChangedEventArgs : EventArgs
{
	internal new static readonly ModeChangedEventArgs Empty = new ModeChangedEventArgs(null, Undoing.None);

	private string name;

	private Undoing mode;

	internal ModeChangedEventArgs(string name, Undoing mode)
	{
		this.name = name;
		this.mode = mode;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal bool IsActive()
	{
		return mode == Undoing.Active;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal Undoing GetMode()
	{
		return mode;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal void SetMode(Undoing value)
	{
		mode = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal string GetName()
	{
		return name;
	}
}

/// <summary>
/// Whether a named mode is in force.
/// </summary>
internal enum Undoing
{
	None,
	Active,
}
