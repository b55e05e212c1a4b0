using 亏 = CommandState;
using 倭 = CellRange;
using SpreadsheetGear;

internal abstract class HyperlinkFormatting
{

	protected HyperlinkFormatting()
	{
	}

	internal class HyperlinkState
	{

		internal string Address;

		internal string EmailSubject;

		internal string SubAddress;

		internal string ScreenTip;

		internal string TextToDisplay;

		internal 損 LinkKind;

		internal bool CanEdit;

		private bool captured;

		/// <summary>
		/// Compares every field except the private captured flag; string.Equals treats two nulls as
		/// equal.
		/// </summary>
		internal bool SameAs(HyperlinkFormatting.HyperlinkState A_0)
		{
			return this.LinkKind == A_0.LinkKind && this.CanEdit == A_0.CanEdit && string.Equals(this.Address, A_0.Address) && string.Equals(this.EmailSubject, A_0.EmailSubject) && string.Equals(this.SubAddress, A_0.SubAddress) && string.Equals(this.ScreenTip, A_0.ScreenTip) && string.Equals(this.TextToDisplay, A_0.TextToDisplay);
		}

		/// <summary>
		/// Reads the hyperlink state of the selected range and returns true only when it differs
		/// from what is stored or nothing was captured yet, so callers can skip refreshing on no
		/// change.
		/// </summary>
		internal bool Capture(WorkbookCloser A_0)
		{
			bool storeFlag = false;
			損 store = 損.鯾;
			string text = null;
			string text2 = null;
			string text3 = null;
			string text4 = null;
			string text5 = null;
			亏 activeValidator = A_0.GetCommandManager().ActiveValidator;
			if (activeValidator.HasSelection())
			{
				IRange range = activeValidator.Selection();
				IHyperlinks hyperlinks = range.Hyperlinks;
				int count = hyperlinks.Count;
				IHyperlink hyperlink = (count > 0) ? hyperlinks[0] : null;
				// Editable with no hyperlinks, or with one hyperlink whose range matches the whole
				// selection; two or more leave CanEdit false and all text null.
				if (count == 0)
				{
					storeFlag = true;
				}
				else if (count == 1)
				{
					倭 other = NameValidator.GetCellBlock(range);
					storeFlag = NameValidator.GetCellBlock(hyperlink.Range).Equals(other);
				}
				if (storeFlag)
				{
					// Runs with a null hyperlink when the count is zero, so LinkKind comes from
					// null and the text fields stay null.
					store = 縦.鯾(hyperlink);
					if (hyperlink != null)
					{
						text = UiUtility.EmptyToNull(hyperlink.Address, true);
						text2 = UiUtility.EmptyToNull(hyperlink.EmailSubject, true);
						text3 = UiUtility.EmptyToNull(hyperlink.SubAddress, true);
						text4 = UiUtility.EmptyToNull(hyperlink.ScreenTip, true);
						text5 = UiUtility.EmptyToNull(hyperlink.TextToDisplay, true);
					}
				}
			}
			if (!this.captured || storeFlag != this.CanEdit || store != this.LinkKind || !string.Equals(text, this.Address) || !string.Equals(text2, this.EmailSubject) || !string.Equals(text3, this.SubAddress) || !string.Equals(text4, this.ScreenTip) || !string.Equals(text5, this.TextToDisplay))
			{
				this.CanEdit = storeFlag;
				this.LinkKind = store;
				this.Address = text;
				this.EmailSubject = text2;
				this.SubAddress = text3;
				this.ScreenTip = text4;
				this.TextToDisplay = text5;
				this.captured = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Deletes every hyperlink overlapping the target, then adds one for the whole range;
		/// overlapping links are walked from the end so deleting does not shift unvisited indexes.
		/// </summary>
		internal void ApplyTo(IRange A_0)
		{
			IHyperlinks hyperlinks = A_0.Hyperlinks;
			倭 other = NameValidator.GetCellBlock(A_0);
			IRange range = null;
			int num = hyperlinks.Count;
			while (num-- > 0)
			{
				IHyperlink hyperlink = hyperlinks[num];
				倭 other2 = NameValidator.GetCellBlock(hyperlink.Range);
				if (other.Intersects(other2))
				{
					if (range == null)
					{
						// Before the first delete, the range's formats are copied to a scratch
						// workbook, since removing a hyperlink can change cell formatting; they
						// are copied back once all deletes are done.
						range = NameValidator.RangeFor(Factory.GetWorkbook(A_0.WorkbookSet.Culture).Worksheets[0], other);
						A_0.Copy(range, PasteType.Formats, PasteOperation.None, false, false);
					}
					hyperlink.Delete();
				}
			}
			if (range != null)
			{
				range.Copy(A_0, PasteType.Formats, PasteOperation.None, false, false);
			}
			// EmailSubject and LinkKind are not passed here, so only the address, sub-address,
			// screen tip and display text reach the new hyperlink.
			A_0.Hyperlinks.Add(A_0, this.Address, this.SubAddress, this.ScreenTip, this.TextToDisplay);
		}
	}
}
