using System.Threading.Tasks;
using SpreadsheetGear;

abstract partial class RangeCommand
{
	internal partial class CellEntryCommand
	{
		/// <summary>
		/// The cells as they were before the entry, kept until the entry is found valid.
		/// </summary>
		private RangeAdapter.AreaCursor.RangeState rangeState;

		/// <summary>
		/// The entry is written once the cells it replaces are saved (for undo, or here when undo
		/// keeps nothing), so DoWorkAsync can check it and roll it back.
		/// </summary>
		internal override async Task BeforeExecuteAsync(UiJob uiJob, bool redo)
		{
			await AsyncBridge.AwaitJob(uiJob, base.BeforeExecuteAsync(uiJob, redo));
			await AsyncBridge.AwaitJob(uiJob, WorkbookSet.RunOrInvokeAsync(uiJob, () =>
			{
				CaptureRangeState(Range);
				if (entryMode == EntryType.Normal)
					Worksheet.ParseText(targetRange.Row, targetRange.Column, entryText, ReferenceStyle.A1, out bool parsed, false);
				else
					Range.Formula = entryText;
				ApplyRichText();
			}));
		}
	}

	internal partial class DataBarColorCommand
	{
		private ColorValue color;
	}

	internal partial class ColorScaleCriterionCommand
	{
		private ColorValue formatColor;
	}
}

/// <summary>
/// How a typed entry is entered: in the active cell, or in every cell of the selection.
/// </summary>
internal enum EntryType
{
	Normal,
	Fill,
}
