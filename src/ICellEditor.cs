/*
 * Declares an in-cell text editor that exposes its edit box, owner and text, tracks editing and
 * modification state, and begins, ends or formats an edit.
 */
using TextFormat = RichRun;

internal interface ICellEditor : IEditable
{
	string Name { get; }
	IEditBox EditBox { get; }
	object Owner { get; }
	string Text { get; set; }
	bool IsEditing { get; }
	WorkbookCloser Closer { get; }
	bool IsModified { get; }

	void EndEdit(bool cancel);
	void BeginEdit();
	void OnEditChanged(object sender, EditEventArgs e);
	void ApplyFormat(TextFormat format);
}
