/// <summary>
/// Extends a window with the index, name and title of a pane, and lets a caller select a pane by
/// index.
/// </summary>
internal interface IPaneWindow : IWindow
{
	int PaneIndex { get; }
	string PaneName { get; }
	string PaneTitle { get; }

	void SelectPane(int index);
}
