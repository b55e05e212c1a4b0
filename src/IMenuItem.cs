/// <summary>
/// Describes a menu entry with text, name, tag, and checked, enabled and expanded states, which
/// takes child items through AddRange.
/// </summary>
internal interface IMenuItem
{
	object Tag { get; set; }
	bool IsChecked { get; set; }
	bool Visible { set; }
	bool IsEnabled { get; }
	bool IsExpanded { get; set; }
	string Name { get; set; }
	object Parent { get; }
	object Data { set; }
	string Text { get; set; }

	void AddRange(IMenuItem[] items);
	void Dispose();
}
