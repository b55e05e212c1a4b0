// Stand-in for the workbook engine, which can't be had: a saved copy of parts of a range, put back on undo.
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;
using SpreadsheetGear;

public partial class RangeAdapter
{
    public sealed partial class AreaCursor
    {
        public sealed partial class RangeState : IDisposable
        {
            [Flags]
            public enum RangeStateFlags : int
            {
                None = 0,
                Formats = 0x01,
                Values = 0x02,
                Hyperlinks = 0x04,
                MergeState = 0x08,
                RowInfo = 0x10,
                ColumnInfo = 0x20,
                FormatBorders = 0x40,
                FormulaFixups = 0x80,
                Validation = 0x100,
                Comments = 0x200,
                FormatConditions = 0x400,
                AutoFilters = 0x800
            }

            readonly RangeAdapter sheet;
            readonly CellRange area;
            readonly RangeStateFlags flags;
            readonly List<AreaSnapshot> snapshots = new List<AreaSnapshot>();
            XLWorkbook scratch = new XLWorkbook();
            Dictionary<RangeAdapter, List<(int Row, int Column, string Formula)>> fixups;
            bool autoFilterOn;
            CellRange autoFilterArea;
            Dictionary<int, AutoFilterNode.FilterImpl> autoFilterColumns;

            public RangeState(IRange range, RangeStateFlags flags)
            {
                var cursor = (AreaCursor)range;
                sheet = cursor.sheet;
                area = cursor.First;
                this.flags = flags;
                // A borders change also clears the facing edges of the cells around each area, so those are saved too.
                foreach (CellRange a in cursor.Areas)
                    AddArea(sheet, !Has(RangeStateFlags.FormatBorders) ? a
                        : new CellRange(Math.Max(0, a.GetRow1() - 1), Math.Max(0, a.GetColumn1() - 1), Math.Min(CellRange.MaxRow, a.GetRow2() + 1), Math.Min(CellRange.MaxColumn, a.GetColumn2() + 1)));
                if (Has(RangeStateFlags.FormulaFixups)) RecordFormulaFixups(sheet.Book);
                SaveConditions(sheet);
                if (Has(RangeStateFlags.AutoFilters))
                {
                    autoFilterOn = sheet.Xl.AutoFilter.IsEnabled;
                    autoFilterArea = autoFilterOn ? ToArea(sheet.Xl.AutoFilter.Range) : null;
                    autoFilterColumns = autoFilterOn ? ((AutoFilterNode)sheet.AutoFilter).SaveColumns() : null;
                }
            }

            bool Has(RangeStateFlags flag) => (flags & flag) != 0;

            // Adds another area (a cut source moved by a paste) whose flagged parts Undo also puts back.
            internal void AddArea(RangeAdapter owner, CellRange a)
            {
                if (scratch == null || snapshots.Any(s => s.Sheet == owner && s.Area.Equals(a))) return;
                snapshots.Add(new AreaSnapshot(this, owner, a, scratch.AddWorksheet("S" + (snapshots.Count + 1))));
            }

            // Keeps every formula of the workbook once, before cells move, so Undo can put the references back.
            internal void RecordFormulaFixups(StreamingWorkbook book)
            {
                if (fixups != null) return;
                fixups = new Dictionary<RangeAdapter, List<(int, int, string)>>();
                foreach (RangeAdapter s in book.SheetList())
                    fixups[s] = s.Xl.CellsUsed(XLCellsUsedOptions.Contents).Where(c => c.HasFormula)
                        .Select(c => (c.Address.RowNumber, c.Address.ColumnNumber, c.FormulaA1)).ToList();
            }

            public bool IsValid() => scratch != null && sheet.IsAlive && snapshots.All(s => s.Sheet.IsAlive);

            // Puts back the cells a Delete removed, shifting the same way the Delete did, so Undo writes into them.
            public void RestoreDeletedCells(bool useShift, DeleteShiftDirection direction)
            {
                bool vertical = useShift ? direction == DeleteShiftDirection.Up : ShiftsVertically(area);
                sheet.InsertCells(area, vertical);
                sheet.Cursor(area).Touch();
            }

            public void Undo()
            {
                if (!IsValid()) throw new InvalidOperationException("The saved state no longer matches the workbook.");
                foreach (AreaSnapshot s in snapshots) s.Restore();
                RestoreConditions(sheet);
                if (Has(RangeStateFlags.AutoFilters))
                {
                    if (sheet.Xl.AutoFilter.IsEnabled) sheet.Xl.AutoFilter.Range.SetAutoFilter(false);
                    if (autoFilterOn) sheet.XlRange(autoFilterArea).SetAutoFilter();
                    if (autoFilterOn) ((AutoFilterNode)sheet.AutoFilter).RestoreColumns(autoFilterColumns);
                    sheet.PlaceFilterButtons();
                }
                if (fixups != null)
                    foreach (var pair in fixups)
                        foreach (var f in pair.Value) pair.Key.Xl.Cell(f.Row, f.Column).FormulaA1 = f.Formula;
                sheet.Cursor(area).Touch();
            }

            public void Dispose()
            {
                scratch?.Dispose();
                scratch = null;
                snapshots.Clear();
                fixups = null;
            }

            // The saved parts of one area: cell records, with styles kept on a scratch sheet at the same address.
            sealed class AreaSnapshot
            {
                sealed class Cell
                {
                    public int Row, Column;
                    public XLCellValue Value;
                    public string Formula, CommentText, CommentAuthor;
                    public XLHyperlink Link;
                }

                readonly RangeState owner;
                internal readonly RangeAdapter Sheet;
                internal readonly CellRange Area;
                readonly IXLWorksheet copy;
                readonly List<Cell> cells = new List<Cell>();
                readonly List<CellRange> merges;
                readonly List<(int Index, double Size, bool Hidden, int Level)> rows = new List<(int, double, bool, int)>(), columns = new List<(int, double, bool, int)>();
                readonly List<IXLDataValidation> validations = new List<IXLDataValidation>();
                readonly List<IXLConditionalFormat> conditions = new List<IXLConditionalFormat>();

                internal AreaSnapshot(RangeState owner, RangeAdapter sheet, CellRange area, IXLWorksheet copy)
                {
                    this.owner = owner;
                    Sheet = sheet;
                    Area = area;
                    this.copy = copy;
                    foreach (IXLCell c in sheet.XlRange(area).CellsUsed(XLCellsUsedOptions.All))
                    {
                        var cell = new Cell { Row = c.Address.RowNumber, Column = c.Address.ColumnNumber };
                        if (c.HasFormula) cell.Formula = c.FormulaA1; else cell.Value = c.Value;
                        if (c.HasComment) { cell.CommentText = c.GetComment().Text; cell.CommentAuthor = c.GetComment().Author; }
                        if (c.HasHyperlink) cell.Link = CopyHyperlink(c.GetHyperlink());
                        copy.Cell(cell.Row, cell.Column).Style = c.Style;
                        cells.Add(cell);
                    }
                    merges = sheet.Xl.MergedRanges.Select(ToArea).Where(m => m.Intersects(area)).ToList();
                    if (owner.Has(RangeStateFlags.RowInfo))
                    {
                        int last = Math.Min(area.GetRow2(), Math.Max(sheet.Xl.LastRowUsed(XLCellsUsedOptions.All)?.RowNumber() - 1 ?? 0, area.GetRow1() + 256));
                        // Every row up to the used range plus 256, and past it each row that holds settings (so for columns).
                        foreach (int r in Enumerable.Range(area.GetRow1() + 1, last - area.GetRow1() + 1).Union(sheet.Xl.Rows().Select(x => x.RowNumber()).Where(n => n > area.GetRow1() && n <= area.GetRow2() + 1)))
                            rows.Add((r, sheet.Xl.Row(r).Height, sheet.Xl.Row(r).IsHidden, sheet.Xl.Row(r).OutlineLevel));
                    }
                    if (owner.Has(RangeStateFlags.ColumnInfo))
                    {
                        int last = Math.Min(area.GetColumn2(), Math.Max(sheet.Xl.LastColumnUsed(XLCellsUsedOptions.All)?.ColumnNumber() - 1 ?? 0, area.GetColumn1() + 256));
                        foreach (int c in Enumerable.Range(area.GetColumn1() + 1, last - area.GetColumn1() + 1).Union(sheet.Xl.Columns().Select(x => x.ColumnNumber()).Where(n => n > area.GetColumn1() && n <= area.GetColumn2() + 1)))
                            columns.Add((c, sheet.Xl.Column(c).Width, sheet.Xl.Column(c).IsHidden, sheet.Xl.Column(c).OutlineLevel));
                    }
                    if (owner.Has(RangeStateFlags.Validation))
                        foreach (IXLDataValidation dv in sheet.Xl.DataValidations.Where(v => v.Ranges.Any(r => ToArea(r).Intersects(area))).ToList())
                            validations.Add(CopyValidationTo(dv, copy));
                    if (owner.Has(RangeStateFlags.FormatConditions))
                        foreach (IXLConditionalFormat cf in sheet.Xl.ConditionalFormats.Where(f => Touches(f)).ToList())
                            conditions.Add(cf.CopyTo(copy));
                }

                bool Touches(IXLConditionalFormat cf) => cf.Ranges.Any(r => ToArea(r).Intersects(Area));

                static IXLDataValidation CopyValidationTo(IXLDataValidation dv, IXLWorksheet target)
                {
                    List<IXLRange> ranges = dv.Ranges.ToList();
                    IXLDataValidation made = target.Range(ranges[0].RangeAddress.ToString()).CreateDataValidation();
                    foreach (IXLRange r in ranges.Skip(1)) made.AddRange(target.Range(r.RangeAddress.ToString()));
                    CopyValidation(dv, made);
                    return made;
                }

                internal void Restore()
                {
                    IXLWorksheet ws = Sheet.Xl;
                    IXLRange range = Sheet.XlRange(Area);
                    if (owner.Has(RangeStateFlags.MergeState))
                    {
                        foreach (IXLRange m in ws.MergedRanges.Where(m => ToArea(m).Intersects(Area)).ToList()) m.Unmerge();
                        foreach (CellRange m in merges) Sheet.XlRange(m).Merge();
                    }
                    if (owner.Has(RangeStateFlags.Values))
                    {
                        range.Clear(XLClearOptions.Contents);
                        foreach (Cell c in cells)
                        {
                            IXLCell target = ws.Cell(c.Row, c.Column);
                            if (c.Formula != null) target.FormulaA1 = c.Formula; else target.Value = c.Value;
                            if (!owner.Has(RangeStateFlags.Formats)) target.Style.NumberFormat = copy.Cell(c.Row, c.Column).Style.NumberFormat;
                        }
                    }
                    if (owner.Has(RangeStateFlags.Formats))
                    {
                        range.Clear(XLClearOptions.NormalFormats);
                        foreach (Cell c in cells) ws.Cell(c.Row, c.Column).Style = copy.Cell(c.Row, c.Column).Style;
                    }
                    else if (owner.Has(RangeStateFlags.FormatBorders))
                    {
                        foreach (IXLCell c in range.CellsUsed(XLCellsUsedOptions.NormalFormats)) c.Style.Border = copy.Cell(c.Address.RowNumber, c.Address.ColumnNumber).Style.Border;
                        foreach (Cell c in cells) ws.Cell(c.Row, c.Column).Style.Border = copy.Cell(c.Row, c.Column).Style.Border;
                    }
                    if (owner.Has(RangeStateFlags.Hyperlinks))
                    {
                        foreach (IXLCell c in range.CellsUsed(XLCellsUsedOptions.All).Where(c => c.HasHyperlink).ToList()) c.GetHyperlink().Delete();
                        foreach (Cell c in cells.Where(c => c.Link != null)) ws.Cell(c.Row, c.Column).SetHyperlink(CopyHyperlink(c.Link));
                    }
                    if (owner.Has(RangeStateFlags.Comments))
                    {
                        range.Clear(XLClearOptions.Comments);
                        foreach (Cell c in cells.Where(c => c.CommentText != null))
                            ws.Cell(c.Row, c.Column).CreateComment().SetAuthor(c.CommentAuthor ?? "").AddText(c.CommentText);
                    }
                    if (owner.Has(RangeStateFlags.Validation))
                    {
                        range.Clear(XLClearOptions.DataValidation);
                        foreach (IXLDataValidation dv in validations) CopyValidationTo(dv, ws);
                    }
                    if (owner.Has(RangeStateFlags.FormatConditions))
                    {
                        ws.ConditionalFormats.Remove(Touches);
                        foreach (IXLConditionalFormat cf in conditions) cf.CopyTo(ws);
                    }
                    foreach (var r in rows) { ws.Row(r.Index).Height = r.Size; ws.Row(r.Index).OutlineLevel = r.Level; if (r.Hidden) ws.Row(r.Index).Hide(); else ws.Row(r.Index).Unhide(); }
                    foreach (var c in columns) { ws.Column(c.Index).Width = c.Size; ws.Column(c.Index).OutlineLevel = c.Level; if (c.Hidden) ws.Column(c.Index).Hide(); else ws.Column(c.Index).Unhide(); }
                    Sheet.Cursor(Area).Touch();
                }
            }
        }
    }
}
