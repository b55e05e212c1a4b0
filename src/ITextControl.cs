/// <summary>
/// A control of the host that holds text: its text, its focus and its caret.
/// </summary>
internal interface ITextControl
{
	string Text { get; set; }
	bool CaretVisible { get; set; }
	void Focus();
}
