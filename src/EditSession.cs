/// <summary>
/// An edit of a cell's, shape's or comment's text: the text it holds and that text's runs, which a shape
/// entry writes into the shape.
/// </summary>
internal partial class EditSession
{
	private readonly string text;
	private readonly RichRun.RichText runs;

	internal EditSession(string text, RichRun.RichText runs)
	{
		this.text = text;
		this.runs = runs;
	}

	internal string Text()
	{
		return text;
	}

	internal RichRun.RichText Runs()
	{
		return runs;
	}
}
