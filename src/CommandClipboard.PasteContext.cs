using System.IO;
using SpreadsheetGear;
using SpreadsheetGear.Commands;
using WorkbookViewBase = CellFormat;

internal partial class CommandClipboard
{
    /// <summary>
    /// One paste: the command that pastes, the destination, the options and the view.
    /// </summary>
    private sealed class PasteContext
    {
        internal object Source;
        internal IRange Destination;
        internal PasteType PasteType;
        internal PasteOperation Operation;
        internal bool SkipBlanks;
        internal bool Transpose;
        internal WorkbookViewBase View;

        /// <summary>
        /// Pastes the range held on our clipboard.
        /// </summary>
        internal void PasteRange()
        {
            PasteBiffFormat(clipboardRange, Destination, PasteType, Operation, SkipBlanks, Transpose);
        }
    }

    /// <summary>
    /// A paste of a workbook stream read from the clipboard.
    /// </summary>
    private sealed class PasteStreamContext
    {
        internal PasteContext Parent;
        internal Stream Stream;

        internal void PasteStream()
        {
            PasteBiffFormat((Command)Parent.Source, Parent.Destination, Parent.PasteType, Parent.Operation, Parent.SkipBlanks, Parent.Transpose, Stream);
        }
    }

    /// <summary>
    /// A paste of tab and line separated text read from the clipboard.
    /// </summary>
    private sealed class PasteTextContext
    {
        internal PasteStreamContext Parent;
        internal string Text;

        internal void PasteText()
        {
            Paste(Parent.Parent.Destination, Text);
        }
    }
}
