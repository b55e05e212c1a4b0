/*
 * Pastes into a destination range, trying a stored clipboardRange first, then data read as
 * BiffType, then plain text. The arguments are gathered in a PasteContext. The stream and text
 * contexts chain back to it through Parent, and each paste method runs inside the view's workbook
 * set. The clipboard delegate is reset before the attempt and flushed after it, even when the
 * attempt throws.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using SpreadsheetGear;
using WorkbookViewBase = CellFormat;

internal partial class CommandClipboard
{
    internal static async Task PasteAsync(UiJob job, object source, IRange destination, PasteType pasteType, PasteOperation operation, bool skipBlanks, bool transpose, WorkbookViewBase view)
    {
        PasteContext context = new PasteContext();
        context.Source = source;
        context.Destination = destination;
        context.PasteType = pasteType;
        context.Operation = operation;
        context.SkipBlanks = skipBlanks;
        context.Transpose = transpose;
        context.View = view;

        // With no delegate nothing is tried, so pasted stays false and the method throws below.
        var clipboard = context.View.CommandManagerDelegate;
        bool pasted = false;
        if (clipboard != null)
        {
            clipboard.Reset();
            try
            {
                // pasted records only whether CanPasteAsync allows the paste; the branches after
                // it never change it.
                pasted = await AsyncBridge.Await(job, CanPasteAsync(clipboard, context.Destination));
                if (pasted)
                {
                    // A stored clipboardRange takes precedence over reading any data from the
                    // clipboard.
                    if (clipboardRange is not null)
                    {
                        await AsyncBridge.Await(job, context.View.WorkbookSet.RunAsync(job, context.PasteRange));
                    }
                    else
                    {
                        PasteStreamContext streamContext = new PasteStreamContext();
                        streamContext.Parent = context;
                        object data = await AsyncBridge.Await(job, clipboard.ReadDataAsync(BiffType));
                        // Data that is not a Stream becomes null here and falls through to the
                        // text attempt.
                        streamContext.Stream = data as Stream;
                        if (streamContext.Stream != null)
                        {
                            await AsyncBridge.Await(job, streamContext.Parent.View.WorkbookSet.RunAsync(job, streamContext.PasteStream));
                        }
                        else
                        {
                            PasteTextContext textContext = new PasteTextContext();
                            textContext.Parent = streamContext;
                            textContext.Text = await AsyncBridge.Await(job, clipboard.ReadTextAsync());
                            if (textContext.Text != null)
                            {
                                await AsyncBridge.Await(job, textContext.Parent.Parent.View.WorkbookSet.RunAsync(job, textContext.PasteText));
                            }
                        }
                    }
                }
            }
            finally
            {
                // Flush runs whether the paste finished or threw, pairing with Reset above.
                clipboard.Flush();
            }
        }
        // This covers both a missing delegate and a paste that CanPasteAsync refused.
        if (!pasted)
        {
            throw new InvalidOperationException("Unable to paste.");
        }
    }
}
