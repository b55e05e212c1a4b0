/// <summary>
/// Describes a window with a mode, position, size and caption that can be activated, moved, closed
/// and given an owner; WindowMode lists its normal, minimized and maximized states.
/// </summary>
internal interface IWindow
{
	WindowMode Mode { get; set; }
	int Id { get; }
	int Left { get; set; }
	int Top { get; set; }
	int MinimumWidth { get; }
	int Width { get; set; }
	int Height { get; set; }
	string Caption { get; }

	void Invalidate();
	/// <summary>
	/// Returns the current bounds together with the restored size and the maximized flag in one
	/// call.
	/// </summary>
	void GetBounds(out int left, out int top, out int width, out int height, out int restoredWidth, out int restoredHeight, out bool maximized);
	void Activate();
	void Deactivate();
	void Refresh();
	void Move(int left, int top);
	void Close();
	void SetOwner(object owner);
	void OnModeChanged(object sender, ModeChangedEventArgs e);
}

internal enum WindowMode
{
	Normal,
	Minimized,
	Maximized,
}
