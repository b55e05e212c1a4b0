/*
 * Keeps one static clipboard copy of a worksheet range for the whole process. Copy and Cut copy
 * the source cells into a hidden workbook set that never recalculates, and serialize it as Excel8
 * when running as the app. They return an action that writes the data and an id to the platform
 * clipboard and records the copy. CanPasteAsync clears that copy once the clipboard no longer
 * holds this process's id or token. Text paste fills the worksheet's selection in two passes, and
 * PasteBiffFormat pastes a workbook read from a stream into each destination area.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Commands;
using static SpreadsheetGear.Commands.CommandRange;
using SpreadsheetGear.Shapes;
using CommandManagerDelegate = IPlatformServices;

internal partial class CommandClipboard
{
    /// <summary>
    /// The copied cells inside the hidden clipboard workbook; set only when the action from Copy
    /// runs, and its WorkbookSet is disposed by Clear.
    /// </summary>
    private static IRange clipboardRange;
    /// <summary>
    /// Source of a pending cut; cleared by Clear or after the first PasteSpecial.
    /// </summary>
    private static IRange cutRange;
    /// <summary>
    /// Set only outside the app; CanPasteAsync compares it with the clipboard text.
    /// </summary>
    private static string clipboardToken;
    private static string clipboardGuid;

    internal static IRange Range { get { return clipboardRange; } }
    internal static IRange CutRange { get { return cutRange; } set { cutRange = value; } }
    internal static string BiffType = "Biff8";
    internal static string SGIdType = "SpreadsheetGearClipboardID";

    /// <summary>
    /// The shape overloads always report false, so the shape Cut, Copy and Paste always throw.
    /// </summary>
    internal static bool CanCut(IShapeRange shapeRange) { return false; }
    internal static bool CanCopy(IShapeRange shapeRange) { return false; }
    internal static bool CanPaste(IShapeRange shapeRange) { return false; }

    internal static void Cut(IShapeRange shapeRange) { if (!CanCut(shapeRange)) throw new InvalidOperationException("Unable to cut."); }
    internal static void Copy(IShapeRange shapeRange) { if (!CanCopy(shapeRange)) throw new InvalidOperationException("Unable to copy."); }
    internal static void Paste(IShapeRange shapeRange) { if (!CanPaste(shapeRange)) throw new InvalidOperationException("Unable to paste."); }

    internal static bool CanCut(CommandManagerDelegate cmd, IRange range) { return cmd != null && range != null; }
    internal static bool CanCopy(CommandManagerDelegate cmd, IRange range) { return cmd != null && range != null; }

    internal static async Task<bool> CanPasteAsync(CommandManagerDelegate cmd, IRange range)
    {
      // If we're in the running application then we'll always paste the same worksheet in the clipboard,
      // even if the user did some other stuff on the clipboard (OLE drag-n-drop source, OneNote, etc etc).
      // However if we're not in the running application (e.g. a test host), we need to make sure that the
      // clipboard contents are still good since they may have closed the source workbook and opened another one.
      if (range != null)
      {
        // In the app, the id written under SGIdType must match this process's id; any other
        // clipboard writer replaces it, and the stale copy is then disposed.
        if (cmd.IsApp())
        {
          if (CommandClipboard.Range != null)
          {
            string id = cmd.ReadData(SGIdType) as string;
            if (id == null || id != ClipboardEscId)
              Clear();
          }
        }
        else
        {
          string clipboardEscId = await AsyncBridge.InvokeFuncAsync<string>(cmd.GetDispatcher(), cmd.ReadTextAsync());
          if (clipboardEscId == null || !string.Equals(CommandClipboard.clipboardToken, clipboardEscId))
            Clear();
        }
      }
      // With a null range no check runs; the result only says whether a copy is still held.
      return CommandClipboard.Range != null;
    }

    internal static Action Cut(Command command, IRange range)
    {
      if (!CommandClipboard.CanCut(command.CommandManagerDelegate, range))
        throw new InvalidOperationException("Unable to cut.");

      EscWorksheetEventsSuppress.Get(range).CheckEditing();
      // Cut is a copy that also records cutRange; the returned action must be invoked to publish
      // it.
      return Copy(command, range, true);
    }

    internal static Action Copy(Command command, IRange range)
    {
      if (!CommandClipboard.CanCopy(command.CommandManagerDelegate, range))
        throw new InvalidOperationException("Unable to copy.");

      EscWorksheetEventsSuppress.Get(range).CheckEditing();
      return Copy(command, range, false);
    }

    private static void Paste(IRange destinationRange, string clipboardText)
    {
        RangeAdapter.AreaCursor editingCell = EscWorksheetEventsSuppress.Get(destinationRange.Worksheet.WindowInfo.RangeSelection);
        editingCell.CheckEditing();
        RangeAdapter range = editingCell.GetAdapter();
        int row1 = editingCell.Row;
        int pasteToRow2 = row1;
        int col1 = editingCell.Column;
        int pasteToCol2 = col1;
        RangeAdapter.AreaCursor eventsSuppress = null;
        int row = row1;
        int column = col1;
        int textIndex1 = 0, textIndex2 = 0;
        while (true)
        {
            // Past the end ch is '\0', which ends the pass, so an embedded NUL also ends the
            // pasted text.
            char ch = textIndex2 < clipboardText.Length ? clipboardText[textIndex2] : char.MinValue;
            bool isSeparator = ch == '\0' || ch == '\t' || ch == '\n' || ch == '\r';
            // A field reaching short.MaxValue characters is split: it takes the branch at 131, so
            // a 40000-character field puts 32767 characters in one row and the rest in the next.
            if (!isSeparator && textIndex2 - textIndex1 != short.MaxValue)
            {
                ++textIndex2;
                continue;
            }
            // The first pass only measures the extent; ParseText runs only in the second pass,
            // once eventsSuppress is set.
            if (textIndex1 < textIndex2)
            {
                if (row > pasteToRow2)
                    pasteToRow2 = row;
                if (eventsSuppress != null)
                {
                    bool parsed;
                    range.ParseText(row, column, clipboardText.Substring(textIndex1, textIndex2 - textIndex1), ReferenceStyle.A1, out parsed, false);
                }
            }
            else if (ch != char.MinValue && row > pasteToRow2)
                pasteToRow2 = row;
            // Only tabs widen the area; pasteToCol2 grows to the furthest column reached in any
            // line.
            if (ch == '\t')
            {
                ++textIndex2;
                ++column;
                if (column > pasteToCol2)
                    pasteToCol2 = column;
            }
            else if (ch == '\r' || ch == '\n')
            {
                ++textIndex2;
                ++row;
                column = col1;
                // CRLF counts as one line break, not two.
                if (ch == '\r')
                {
                    if (textIndex2 < clipboardText.Length && clipboardText[textIndex2] == '\n')
                        ++textIndex2;
                }
            }
            else if (ch != char.MinValue)
            {
                ++row;
                column = col1;
            }
            else if (eventsSuppress == null)
            {
                // Bounds are checked before any cell is written, so an oversized paste throws with
                // the sheet unchanged. Example: "1\t2\r\n3" at row 5, column 2 measures rows 5 to
                // 6 and columns 2 to 3.
                if (!EscWorksheetEventsSuppress.CanEditRange(row1, col1, pasteToRow2, pasteToCol2))
                    throw new InvalidOperationException("Pasting would extend beyond worksheet bounds.");
                eventsSuppress = EscWorksheetEventsSuppress.Get(range.Cells[row1, col1, pasteToRow2, pasteToCol2]);
                PrepareParallelPasteSpecial(eventsSuppress);
                // Paired with BatchDecrement(Save) at the end of the second pass.
                eventsSuppress.IncrementBatch();
                eventsSuppress.Select();
                // Restart the scan from the first character for the writing pass.
                textIndex1 = textIndex2 = 0;
                row = row1;
                column = col1;
            }
            else
            {
                eventsSuppress.BatchDecrement(BatchOperation.Save);
                break;
            }
            // The next field starts after the separator just consumed.
            textIndex1 = textIndex2;
        }
    }

    private static void PasteBiffFormat(Command command,
        IRange destinationRange,
        PasteType pasteType,
        PasteOperation operation,
        bool skipBlanks,
        bool transpose,
        Stream stream)
    {
      // The data is opened in a separate workbook set that never recalculates; the using block
      // disposes it, also when the data fails to open.
      IWorkbookSet workbookSet = WorkbookSetImpl.GetFactory().Create(destinationRange.WorkbookSet.Culture);
      using (workbookSet)
      {
        workbookSet.NeverRecalc = true;
        var workbook = workbookSet.Workbooks.OpenFromStream(stream);
        workbook.FullName = "__biff8";
        var worksheet = (RangeAdapter)workbook.Worksheets[0];
        var selection = worksheet.GetWindowInfo().RangeSelection;
        worksheet.InvalidateUsedRange();
        var usedCellRange = worksheet.GetUsedCellRange();
        // The saved selection is used if it intersects the used range, otherwise the used range:
        // selection B2 with data in A1:C3 pastes B2, while selection E10 pastes A1:C3.
        var cellRange = new CellRange(selection.Row, selection.Column, selection.Row + selection.RowCount - 1, selection.Column + selection.ColumnCount - 1);
        var sourceRange = cellRange.Intersects(usedCellRange) ?
          selection :
          worksheet.Cells[usedCellRange.GetRow1(), usedCellRange.GetColumn1(), usedCellRange.GetRow2(), usedCellRange.GetColumn2()];
        PasteBiffFormat(sourceRange, destinationRange, pasteType, operation, skipBlanks, transpose);
      }
    }

    private static void PasteBiffFormat(IRange sourceRange,
      IRange destinationRange,
      PasteType pasteType,
      PasteOperation operation,
      bool skipBlanks,
      bool transpose)
    {
      string destinationAddress = null;
      for (int i = 0; i < destinationRange.AreaCount; ++i)
      {
        RangeAdapter.AreaCursor destinationArea = EscWorksheetEventsSuppress.Get(destinationRange.GetArea(i));
        // A destination dimension that is a larger multiple of the source tiles it: 2 source rows
        // into 6 rows gives 6, into 5 rows gives 2. Transpose swaps the source dimensions.
        int rowCount = transpose ? sourceRange.ColumnCount : sourceRange.RowCount;
        if (destinationArea.RowCount > rowCount && (destinationArea.RowCount % rowCount) == 0)
          rowCount = destinationArea.RowCount;
        int columnCount = transpose ? sourceRange.RowCount : sourceRange.ColumnCount;
        if (destinationArea.ColumnCount > columnCount && (destinationArea.ColumnCount % columnCount) == 0)
          columnCount = destinationArea.ColumnCount;
        // Each area is anchored at its top-left cell, so a single-cell destination grows to the
        // source size.
        destinationArea = EscWorksheetEventsSuppress.Get(destinationArea[0, 0, rowCount - 1, columnCount - 1]);
        CommandClipboard.PrepareParallelPasteSpecial(destinationArea);
        // Addresses are joined with the culture's list separator so all pasted areas can be
        // selected at the end.
        if (destinationAddress == null)
          destinationAddress = destinationArea.Address;
        else
          destinationAddress = destinationAddress + destinationArea.GetWorkbookSet().GetCulture().GetListSeparator().ToString() + destinationArea.Address;
        // Plain Copy is used only for All, None, no skip, no transpose and no pending cut;
        // cutRange is cleared after the first PasteSpecial, so later areas see no cut.
        if (pasteType != PasteType.All || operation != PasteOperation.None || (skipBlanks || transpose) || CommandClipboard.CutRange != null)
        {
          EscWorksheetEventsSuppress.Get(sourceRange).PasteSpecial(destinationArea, pasteType, operation, skipBlanks, transpose, EscWorksheetEventsSuppress.Get(CommandClipboard.CutRange));
          CommandClipboard.cutRange = null;
        }
        else
          sourceRange.Copy(destinationArea);
      }
      IRange range = destinationRange.Worksheet.Cells[destinationAddress];
      // The active cell becomes the first cell of the first pasted area.
      IRange activeCell = range[0, 0];
      destinationRange.Worksheet.WindowInfo.SetSelection(range, activeCell, 0);
    }

    private static void PrepareParallelPasteSpecial(RangeAdapter.AreaCursor eventsSuppress)
    {
      // Only a running PasteSpecial command gets the destination, clipboard and cut ranges saved.
      PasteSpecial executingCommand = WorkbookCloser.Get(eventsSuppress.GetWorkbookSet(), true).GetCommandManager().ExecutingCommand as PasteSpecial;
      if (executingCommand == null)
        return;
      executingCommand.SaveRangeStateForPaste(eventsSuppress, CommandClipboard.clipboardRange, CommandClipboard.cutRange);
    }

    private static Action Copy(Command command,
      IRange range,
      bool isCutCommand)
    {
      RangeAdapter.AreaCursor eventsSuppress1 = EscWorksheetEventsSuppress.Get(range);

      var hiddenForClipboard = (WorkbookSetImpl)WorkbookSetImpl.GetFactory().Create(range.WorkbookSet.Culture);
      hiddenForClipboard.NeverRecalc = true;
      hiddenForClipboard.CopySettingsFrom(eventsSuppress1.GetWorkbookSet());

      IWorkbook workbook = hiddenForClipboard.GetWorkbooks().AddBlank();
      workbook.FullName = "__clipboard";
      IWorksheet worksheet = workbook.Worksheets[0];

      int row = range.Row;
      int row2 = row + range.RowCount - 1;
      int column = range.Column;
      int column2 = column + range.ColumnCount - 1;
      // With merged-cell adjustment and a nonzero block above, the copied span is reset to
      // firstMergedCellBlockAbove rows, starting at the block-below row when that lies within
      // row2.
      if (eventsSuppress1.GetAdapter().HasMergedCellAdjustment())
      {
        int firstMergedCellBlockAbove = eventsSuppress1.GetAdapter().GetFirstMergedCellBlockAbove(row, row2);
        if (firstMergedCellBlockAbove != 0)
        {
          int lastMergedCellBlockBelow = eventsSuppress1.GetAdapter().GetLastMergedCellBlockBelow(row, row2);
          if (lastMergedCellBlockBelow <= row2)
            row = lastMergedCellBlockBelow;
          row2 = row + firstMergedCellBlockAbove - 1;
        }
      }
      // The hidden copy sits at the same address as the source.
      IRange copyRange = worksheet.Cells[row, column, row2, column2];
      CommandClipboard.CopyRange(range, copyRange);
      if (!range.IsEntireColumns)
        range.Copy(copyRange, PasteType.Formats, PasteOperation.None, false, false);
      // Selecting the copy stores it as the saved selection that PasteBiffFormat reads back from
      // the stream.
      copyRange.Select();

      // Serialize the copy for the OS clipboard.
      CommandManagerDelegate manager = command.CommandManagerDelegate;
      MemoryStream ms;
      bool isAppClipboard;
      // Only the app serializes; otherwise WriteData receives a null stream.
      if (isAppClipboard = manager.IsApp())
      {
        ms = new MemoryStream();
        var eswb = (StreamingWorkbook)workbook;
        // Reset in finally, so a failed save does not leave the flag set.
        eswb.DuplicatingForClipboard = true;
        try
        {
          workbook.SaveToStream(ms, FileFormat.Excel8);
        }
        finally
        {
          eswb.DuplicatingForClipboard = false;
        }
      }
      else
        ms = null;

      string token = EscWorksheetEventsSuppress.Get(range).GetUniqueId();

      // Clear nulls cutRange, so the cut source must be stored after Clear, never before.
      if (isCutCommand)
      {
        eventsSuppress1.SetCutState(eventsSuppress1.GetState().Snapshot());
        Clear();
        cutRange = range;
      }
      else
        Clear();

      // The previous copy is already disposed, but the clipboard and clipboardRange change only
      // when this action runs.
      return () =>
      {
        manager.WriteData(ms, BiffType, token);
        manager.WriteData(ClipboardEscId, SGIdType, token);
        clipboardRange = copyRange;
        if (!isAppClipboard)
          clipboardToken = token;
      };
    }

    /// <summary>
    /// With no copy held, nothing is reset, including a pending cutRange.
    /// </summary>
    private static void Clear()
    {
      if (clipboardRange != null)
      {
        clipboardRange.WorkbookSet.Dispose();
        CommandClipboard.cutRange = null;
        CommandClipboard.clipboardRange = null;
        CommandClipboard.clipboardToken = null;
      }
    }

    /// <summary>
    /// One id per process, created on first use and never changed.
    /// </summary>
    private static string ClipboardEscId
    {   
      get 
      {
        if (clipboardGuid == null)
          clipboardGuid = Guid.NewGuid().ToString();
        return clipboardGuid; 
      } 
    }

    private static void CopyRange(IRange range, IRange destinationRange)
    {
      range.Copy(destinationRange, PasteType.All, PasteOperation.None, false, false);
    }
}
