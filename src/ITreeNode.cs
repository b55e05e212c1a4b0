/// <summary>
/// Describes a tree node with a label, a value, checked and hidden flags, a depth, a parent and
/// indexed children.
/// </summary>
internal interface ITreeNode
{
	bool IsChecked { get; set; }
	bool IsHidden { get; set; }
	int Depth { get; }
	ITreeNode Parent { get; }
	object Value { get; set; }
	string Label { get; set; }

	void AddChild(ITreeNode child);
	ITreeNode GetChild(int index);
}
