using SpreadsheetGear;
using RichText = RichRun.RichText;

/// <summary>
/// The text of an edit as it is handed between the edit box and the session: its runs, whether it
/// changed, and how it is laid out over the cells (the bounds of the editor, where its text sits
/// inside them, its alignment and the size the host measured).
/// </summary>
internal class EditEventArgs : CommandArgs, ITextLayout, ILayoutBounds, IMeasurable
{
	private readonly RichText.Handle text = new RichText.Handle();
	private bool modified;
	private bool wrapped;
	private float wrapWidth;
	private double width;
	private double height;
	private double contentWidth;
	private HAlign horizontalAlignment;
	private VAlign verticalAlignment;
	private PixelRect bounds = PixelRect.Empty;
	private Rect textBounds;
	private int indentationChars;

	internal RichText.Handle TextHandle() { return text; }

	internal bool IsModified() { return modified; }

	internal void SetModified(bool value) { modified = value; }

	/// <summary>
	/// Takes the other edit's text.
	/// </summary>
	internal void CopyFrom(CommandArgs other)
	{
		EditEventArgs edit = (EditEventArgs)other;
		text.CopyFrom(edit.text);
		modified = edit.modified;
	}

	internal void Initialize() { Reset(); }

	internal virtual void Reset()
	{
		text.Value().SetText("");
		modified = false;
		((ILayoutBounds)this).Reset();
	}

	internal virtual EditCommand DefaultCommand() { return EditCommand.EditText; }

	/// <summary>
	/// The command of the kind of object edited.
	/// </summary>
	internal virtual EditCommand ModeCommand() { return DefaultCommand(); }

	internal void SetIndentationChars(int value) { indentationChars = value; }

	internal int IndentationChars() { return indentationChars; }

	internal void SetTextBounds(Rect value) { textBounds = value; }

	internal Rect TextBounds() { return textBounds; }

	/// <summary>
	/// Where the editor is shown, in the view's pixels; empty until it is laid out.
	/// </summary>
	internal PixelRect Bounds() { return bounds; }

	internal HAlign HorizontalAlignment() { return horizontalAlignment; }

	internal VAlign VerticalAlignment() { return verticalAlignment; }

	string ITextLayout.Text { get { return text.Value().Text; } }

	RichText ITextLayout.Content { get { return text.Value(); } }

	double ITextLayout.Width { get { return width; } }

	double ITextLayout.Height { get { return height; } }

	double ITextLayout.ContentWidth { get { return contentWidth; } }

	void ITextLayout.SetWrapped(bool value) { wrapped = value; }

	void ITextLayout.SetWrapWidth(float value) { wrapWidth = value; }

	void ITextLayout.SetAlignment(HAlign value) { horizontalAlignment = value; }

	void ITextLayout.SetAlignment(VAlign value) { verticalAlignment = value; }

	void ILayoutBounds.Reset()
	{
		bounds = PixelRect.Empty;
		textBounds = Rect.Empty;
		width = height = contentWidth = 0;
	}

	void ILayoutBounds.SetBounds(int left, int top, int width, int height) { bounds = new PixelRect(left, top, width, height); }

	RichText IMeasurable.Content { get { return text.Value(); } }

	bool IMeasurable.Wrapped { get { return wrapped; } }

	float IMeasurable.WrapWidth { get { return wrapWidth; } }

	void IMeasurable.SetSize(double width, double height, double contentWidth)
	{
		this.width = width;
		this.height = height;
		this.contentWidth = contentWidth;
	}
}

/// <summary>
/// What an edit request asks a session to do.
/// </summary>
internal enum EditCommand { EditText, EditCell, EditShape, EditComment }

/// <summary>
/// Where a selection of text is anchored.
/// </summary>
internal enum SelectionAnchor { Default, Start, End }

/// <summary>
/// A text laid out in the editor: its text and runs, wrapped or not to a width, aligned in it; its
/// size is what the host measured last.
/// </summary>
internal interface ITextLayout
{
	string Text { get; }
	RichText Content { get; }
	double Width { get; }
	double Height { get; }
	double ContentWidth { get; }
	void SetWrapped(bool value);
	void SetWrapWidth(float value);
	void SetAlignment(HAlign value);
	void SetAlignment(VAlign value);
}

/// <summary>
/// The place of a laid-out editor.
/// </summary>
internal interface ILayoutBounds
{
	void Reset();
	void SetBounds(int left, int top, int width, int height);
}

/// <summary>
/// A text to measure: its runs, and the width it wraps at when it is wrapped; the measurer gives
/// it its width, height and the width of its widest line.
/// </summary>
internal interface IMeasurable
{
	RichText Content { get; }
	bool Wrapped { get; }
	float WrapWidth { get; }
	void SetSize(double width, double height, double contentWidth);
}
