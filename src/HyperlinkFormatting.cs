/*
 * Captures the hyperlink on the current cell selection into plain fields for editing, and writes
 * such a state back onto a range. Capture reads through the active validator and reports whether
 * anything differs from the values held before. ApplyTo removes each hyperlink touching the target
 * and adds one built from the fields.
 */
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

		internal HyperlinkKind LinkKind;

		internal bool CanEdit;

		private bool captured;

		/// <summary>
		/// Compares every public field but not the captured flag; other must not be null.
		/// </summary>
		internal bool SameAs(HyperlinkFormatting.HyperlinkState other)
		{
			return this.LinkKind == other.LinkKind && this.CanEdit == other.CanEdit && string.Equals(this.Address, other.Address) && string.Equals(this.EmailSubject, other.EmailSubject) && string.Equals(this.SubAddress, other.SubAddress) && string.Equals(this.ScreenTip, other.ScreenTip) && string.Equals(this.TextToDisplay, other.TextToDisplay);
		}

		/// <summary>
		/// Returns true on the first call and afterwards only when some captured value differs, so
		/// callers can refresh only on change.
		/// </summary>
		internal bool Capture(WorkbookCloser controller)
		{
			bool canEdit = false;
			HyperlinkKind linkKind = HyperlinkKind.FileOrWebPage;
			string address = null;
			string emailSubject = null;
			string subAddress = null;
			string screenTip = null;
			string textToDisplay = null;
			CommandState activeValidator = controller.GetCommandManager().ActiveValidator;
			if (activeValidator.HasSelection())
			{
				IRange range = activeValidator.Selection();
				IHyperlinks hyperlinks = range.Hyperlinks;
				int count = hyperlinks.Count;
				IHyperlink hyperlink = (count > 0) ? hyperlinks[0] : null;
				// With no hyperlink the selection is editable as a new link. With exactly one, it
				// is editable only if the link's range covers the same cell block as the
				// selection. With two or more, canEdit stays false and every field keeps its
				// default.
				if (count == 0)
				{
					canEdit = true;
				}
				else if (count == 1)
				{
					CellRange selectionBlock = NameValidator.GetCellBlock(range);
					canEdit = NameValidator.GetCellBlock(hyperlink.Range).Equals(selectionBlock);
				}
				if (canEdit)
				{
					linkKind = HyperlinkKinds.GetKind(hyperlink);
					if (hyperlink != null)
					{
						address = UiUtility.EmptyToNull(hyperlink.Address, true);
						emailSubject = UiUtility.EmptyToNull(hyperlink.EmailSubject, true);
						subAddress = UiUtility.EmptyToNull(hyperlink.SubAddress, true);
						screenTip = UiUtility.EmptyToNull(hyperlink.ScreenTip, true);
						textToDisplay = UiUtility.EmptyToNull(hyperlink.TextToDisplay, true);
					}
				}
			}
			if (!this.captured || canEdit != this.CanEdit || linkKind != this.LinkKind || !string.Equals(address, this.Address) || !string.Equals(emailSubject, this.EmailSubject) || !string.Equals(subAddress, this.SubAddress) || !string.Equals(screenTip, this.ScreenTip) || !string.Equals(textToDisplay, this.TextToDisplay))
			{
				this.CanEdit = canEdit;
				this.LinkKind = linkKind;
				this.Address = address;
				this.EmailSubject = emailSubject;
				this.SubAddress = subAddress;
				this.ScreenTip = screenTip;
				this.TextToDisplay = textToDisplay;
				this.captured = true;
				return true;
			}
			return false;
		}

		internal void ApplyTo(IRange target)
		{
			IHyperlinks hyperlinks = target.Hyperlinks;
			CellRange targetBlock = NameValidator.GetCellBlock(target);
			IRange scratch = null;
			int index = hyperlinks.Count;
			// Walks from the last index down, so deleting a hyperlink only shifts entries already
			// visited.
			while (index-- > 0)
			{
				IHyperlink hyperlink = hyperlinks[index];
				CellRange linkBlock = NameValidator.GetCellBlock(hyperlink.Range);
				if (targetBlock.Intersects(linkBlock))
				{
					// On the first intersecting link, the target's formats are copied into the
					// same block of a new workbook's first sheet; after the deletions they are
					// copied back, restoring the formats the target had before.
					if (scratch == null)
					{
						scratch = NameValidator.RangeFor(Factory.GetWorkbook(target.WorkbookSet.Culture).Worksheets[0], targetBlock);
						target.Copy(scratch, PasteType.Formats, PasteOperation.None, false, false);
					}
					hyperlink.Delete();
				}
			}
			if (scratch != null)
			{
				scratch.Copy(target, PasteType.Formats, PasteOperation.None, false, false);
			}
			// One new hyperlink is then added over the whole target from the stored fields.
			target.Hyperlinks.Add(target, this.Address, this.SubAddress, this.ScreenTip, this.TextToDisplay);
		}
	}
}
