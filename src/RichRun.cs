using System.Collections.Generic;
using SpreadsheetGear;

/// <summary>
/// A run of typed text with one font.
/// </summary>
internal sealed partial class RichRun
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
	internal sealed partial class RichText
	{
		private List<RichRun> runs;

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

/// <summary>
/// Runs as an edit holds its text: set as one text, copied, compared, and handed on.
/// </summary>
internal sealed partial class RichRun
{
	internal void SetText(string value) { Text = value; }

	/// <summary>
	/// A run of the text in the font.
	/// </summary>
	internal static RichRun Of(string text, IFont font)
	{
		return new RichRun { Text = text, Name = font.Name, Size = font.Size, Bold = font.Bold, Italic = font.Italic, Strikethrough = font.Strikethrough, Underline = font.Underline, Color = font.Color };
	}

	internal sealed partial class RichText
	{
		internal string Text
		{
			get { return string.Concat(runs.ConvertAll(run => run.Text)); }
		}

		internal RichRun LastRun
		{
			get { return runs.Count > 0 ? runs[runs.Count - 1] : null; }
		}

		/// <summary>
		/// Takes copies of the other text's runs.
		/// </summary>
		internal void Assign(RichText other)
		{
			runs = other.runs.ConvertAll(run => (RichRun)run.MemberwiseClone());
		}

		/// <summary>
		/// The text becomes one run in the format of the first run.
		/// </summary>
		internal void SetText(string value)
		{
			RichRun first = runs.Count > 0 ? runs[0] : new RichRun();
			first.Text = value;
			runs = new List<RichRun> { first };
		}

		internal bool ContentEquals(RichText other)
		{
			if (other.runs.Count != runs.Count)
				return false;
			for (int i = 0; i < runs.Count; i++)
				if (runs[i].Text != other.runs[i].Text || runs[i].Name != other.runs[i].Name || runs[i].Size != other.runs[i].Size || runs[i].Bold != other.runs[i].Bold
					|| runs[i].Italic != other.runs[i].Italic || runs[i].Strikethrough != other.runs[i].Strikethrough || runs[i].Underline != other.runs[i].Underline || runs[i].Color != other.runs[i].Color)
					return false;
			return true;
		}

		/// <summary>
		/// Where an edit keeps its text, which it replaces or compares as a whole.
		/// </summary>
		internal sealed class Handle
		{
			private readonly RichText value = new RichText(new RichRun[0]);

			internal RichText Value() { return value; }

			internal void CopyFrom(Handle other) { value.Assign(other.value); }

			internal bool ContentEquals(Handle other) { return value.ContentEquals(other.value); }
		}
	}
}
