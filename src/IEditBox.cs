/*
 * Describes a text box for cell editing, with selection by start and length, clipboard and undo
 * actions, repainting of a span and applying a run format.
 */
using SpreadsheetGear;
using TextFormat = RichRun;

internal interface IEditBox : ITextControl
{
	bool IsMultiline { get; }
	IFont Font { get; }
	int SelectionLength { get; }
	int SelectionStart { get; }

	void SelectAll();
	void Select(int start, int length);
	void Cut();
	void Copy();
	void Paste();
	void Undo();
	void InvalidateRange(int start, int length);
	void ApplyFormat(TextFormat format);
}
