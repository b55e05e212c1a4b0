using System.Collections.Generic;
using SpreadsheetGear;

/// <summary>
/// A run of typed text with one font.
/// </summary>
internal sealed class RichRun
{
	internal string Text;
	internal string Name;
	internal double Size;
	internal bool Bold;
	internal bool Italic;
	internal bool Strikethrough;
	internal UnderlineStyle Underline;
	internal int Color;

	/// <summary>
	/// Typed text as its runs, in order.
	/// </summary>
	internal sealed class RichText
	{
		private readonly List<RichRun> runs;

		internal RichText(IEnumerable<RichRun> runs)
		{
			this.runs = new List<RichRun>(runs);
		}

		/// <summary>
		/// Text in one font is plain: the cell's own font shows it.
		/// </summary>
		internal bool IsRich
		{
			get { return runs.Count > 1; }
		}

		internal int RichRunCount
		{
			get { return runs.Count; }
		}

		internal RichRun GetRichRun(int index)
		{
			return runs[index];
		}
	}
}
