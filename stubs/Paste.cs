// Stand-in for the workbook engine, which can't be had: copying cells between ranges (paste special, transpose, move).
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;
using SpreadsheetGear;

public partial class RangeAdapter
{
    public sealed partial class AreaCursor
    {
        // Copies this range's first area to the destination; a destination that is a whole multiple of the source repeats it.
        // With a cut source the copy is a move: the formulas that point at the cut cells follow them, the moved formulas
        // keep what they point at, and the cut cells outside the destination are cleared afterwards.
        public void PasteSpecial(IRange destination, PasteType pasteType, PasteOperation pasteOperation, bool skipBlanks, bool transpose, AreaCursor cutSource)
        {
            CheckEditing();
            var dst = (AreaCursor)destination;
            CellRange src = First;
            int rows = transpose ? src.ColumnCount : src.RowCount, cols = transpose ? src.RowCount : src.ColumnCount;
            var targets = new List<CellRange>();
            foreach (CellRange d in dst.Areas)
            {
                int tilesDown = d.RowCount > rows && d.RowCount % rows == 0 ? d.RowCount / rows : 1;
                int tilesAcross = d.ColumnCount > cols && d.ColumnCount % cols == 0 ? d.ColumnCount / cols : 1;
                var target = new CellRange(d.GetRow1(), d.GetColumn1(), d.GetRow1() + rows * tilesDown - 1, d.GetColumn1() + cols * tilesAcross - 1);
                if (target.GetRow2() > CellRange.MaxRow || target.GetColumn2() > CellRange.MaxColumn)
                    throw new InvalidOperationException("The paste area extends beyond the worksheet.");
                targets.Add(target);
            }
            RangeState running = dst.sheet.Set.CurrentRangeState;
            if (cutSource != null && running != null)
                foreach (CellRange a in cutSource.Areas) running.AddArea(cutSource.sheet, a);
            MovedReferences moved = null;
            if (cutSource != null && cutSource.sheet.Book == dst.sheet.Book)
            {
                running?.RecordFormulaFixups(cutSource.sheet.Book);
                moved = MovedReferences.Mend(cutSource.sheet.Xl, cutSource.First, dst.sheet.Xl, targets[0].GetRow1() - cutSource.First.GetRow1(), targets[0].GetColumn1() - cutSource.First.GetColumn1());
            }

            XLWorkbook stage = null;
            IXLWorksheet from = sheet.Xl;
            if (dst.sheet == sheet && targets.Any(t => t.Intersects(src)))
            {
                stage = new XLWorkbook();
                from = stage.AddWorksheet("Stage");
                foreach (IXLCell cell in sheet.XlRange(src).CellsUsed(XLCellsUsedOptions.All))
                    from.Cell(cell.Address.RowNumber, cell.Address.ColumnNumber).CopyFrom(cell);
            }
            try
            {
                bool neverRecalc = sheet.Set.NeverRecalc;
                List<IXLCell> cells = from.Range(src.GetRow1() + 1, src.GetColumn1() + 1, src.GetRow2() + 1, src.GetColumn2() + 1).CellsUsed(XLCellsUsedOptions.All).ToList();
                List<CellRange> merges = sheet.Xl.MergedRanges.Select(ToArea).Where(m => m.Intersects(src)).ToList();
                foreach (CellRange target in targets)
                {
                    if (!skipBlanks && pasteOperation == PasteOperation.None) ClearFor(dst.sheet.XlRange(target), pasteType);
                    for (int top = target.GetRow1(); top <= target.GetRow2(); top += rows)
                        for (int left = target.GetColumn1(); left <= target.GetColumn2(); left += cols)
                        {
                            foreach (IXLCell s in cells)
                            {
                                int r = s.Address.RowNumber - 1 - src.GetRow1(), c = s.Address.ColumnNumber - 1 - src.GetColumn1();
                                IXLCell d = transpose ? dst.sheet.XlCell(top + c, left + r) : dst.sheet.XlCell(top + r, left + c);
                                PasteCell(s, d, pasteType, pasteOperation, skipBlanks, neverRecalc);
                                if (moved != null && s.HasFormula && d.HasFormula) d.FormulaA1 = moved.Follow(s);
                            }
                            if (pasteType == PasteType.All || pasteType == PasteType.Formats)
                                foreach (CellRange m in merges)
                                {
                                    int r1 = m.GetRow1() - src.GetRow1(), c1 = m.GetColumn1() - src.GetColumn1(), r2 = m.GetRow2() - src.GetRow1(), c2 = m.GetColumn2() - src.GetColumn1();
                                    CellRange placed = transpose ? new CellRange(top + c1, left + r1, top + c2, left + r2) : new CellRange(top + r1, left + c1, top + r2, left + c2);
                                    dst.sheet.XlRange(placed).Merge();
                                }
                            if (pasteType == PasteType.ColumnWidths || (pasteType == PasteType.All && src.IsEntireColumns && !transpose))
                                for (int j = 0; j < cols && !transpose; j++)
                                    dst.sheet.Xl.Column(left + j + 1).Width = sheet.Xl.Column(src.GetColumn1() + j + 1).Width;
                        }
                }
            }
            finally { stage?.Dispose(); }
            dst.Touch();

            if (cutSource != null)
            {
                foreach (CellRange a in cutSource.Areas)
                {
                    bool Kept(int row, int col) => cutSource.sheet == dst.sheet && targets.Any(t => t.Contains(row, col));
                    foreach (IXLRange m in cutSource.sheet.Xl.MergedRanges.Where(m => ToArea(m).Intersects(a)).ToList())
                        if (!targets.Any(t => cutSource.sheet == dst.sheet && t.Intersects(ToArea(m)))) m.Unmerge();
                    foreach (IXLCell cell in cutSource.sheet.XlRange(a).CellsUsed(XLCellsUsedOptions.All).ToList())
                        if (!Kept(cell.Address.RowNumber - 1, cell.Address.ColumnNumber - 1)) cell.Clear(XLClearOptions.All);
                }
                cutSource.sheet.CutState = null;
                cutSource.Touch();
            }
        }

        static void ClearFor(IXLRange target, PasteType pasteType)
        {
            switch (pasteType)
            {
                case PasteType.All: target.Clear(XLClearOptions.All); break;
                case PasteType.Formats: target.Clear(XLClearOptions.AllFormats | XLClearOptions.MergedRanges); break;
                case PasteType.Comments: target.Clear(XLClearOptions.Comments); break;
                case PasteType.Validation: target.Clear(XLClearOptions.DataValidation); break;
                case PasteType.ColumnWidths: break;
                default: target.Clear(XLClearOptions.Contents); break;
            }
        }

        static void PasteCell(IXLCell s, IXLCell d, PasteType pasteType, PasteOperation operation, bool skipBlanks, bool neverRecalc)
        {
            XLCellValue value = CellValues.Read(s, neverRecalc);
            if (skipBlanks && value.IsBlank && !s.HasFormula) return;
            switch (pasteType)
            {
                case PasteType.All:
                    if (operation == PasteOperation.None && !neverRecalc) { d.CopyFrom(s); break; }
                    d.Style = s.Style;
                    PasteValue(s, d, value, operation, true);
                    if (s.HasComment) CopyComment(s, d);
                    if (s.HasHyperlink) d.SetHyperlink(CopyHyperlink(s.GetHyperlink()));
                    if (s.HasDataValidation) CopyValidation(s.GetDataValidation(), d.CreateDataValidation());
                    break;
                case PasteType.Formulas: PasteValue(s, d, value, operation, true); break;
                case PasteType.Values: PasteValue(s, d, value, operation, false); break;
                case PasteType.Formats: d.Style = s.Style; break;
                case PasteType.FormulasAndNumberFormats: PasteValue(s, d, value, operation, true); CopyNumberFormat(s, d); break;
                case PasteType.ValuesAndNumberFormats: PasteValue(s, d, value, operation, false); CopyNumberFormat(s, d); break;
                case PasteType.Comments: if (s.HasComment) CopyComment(s, d); break;
                case PasteType.Validation: if (s.HasDataValidation) CopyValidation(s.GetDataValidation(), d.CreateDataValidation()); break;
            }
        }

        // A formula is copied with its relative references moved; an operation combines numbers with what the destination holds.
        static void PasteValue(IXLCell s, IXLCell d, XLCellValue value, PasteOperation operation, bool formulas)
        {
            if (formulas && s.HasFormula && operation == PasteOperation.None) { d.FormulaR1C1 = s.FormulaR1C1; return; }
            XLCellValue old = d.Value;
            if (operation != PasteOperation.None && (value.IsBlank || value.IsUnifiedNumber) && (old.IsBlank || old.IsUnifiedNumber))
            {
                double a = old.IsBlank ? 0 : old.GetUnifiedNumber(), b = value.IsBlank ? 0 : value.GetUnifiedNumber();
                switch (operation)
                {
                    case PasteOperation.Add: d.Value = a + b; break;
                    case PasteOperation.Subtract: d.Value = a - b; break;
                    case PasteOperation.Multiply: d.Value = a * b; break;
                    default: d.Value = b == 0 ? (XLCellValue)XLError.DivisionByZero : a / b; break;
                }
                return;
            }
            d.Value = value;
        }

        static void CopyNumberFormat(IXLCell s, IXLCell d)
        {
            if (string.IsNullOrEmpty(s.Style.NumberFormat.Format)) d.Style.NumberFormat.NumberFormatId = s.Style.NumberFormat.NumberFormatId;
            else d.Style.NumberFormat.Format = s.Style.NumberFormat.Format;
        }
    }

    internal static void CopyComment(IXLCell s, IXLCell d)
    {
        d.Clear(XLClearOptions.Comments);
        IXLComment from = s.GetComment();
        // Only the author and the plain text reach the copy, so the note's rich-text runs, size
        // and formatting are lost, whereas copying a cell in Excel carries its note over whole.
        d.CreateComment().SetAuthor(from.Author).AddText(from.Text);
    }

    internal static XLHyperlink CopyHyperlink(XLHyperlink h) =>
        LinkSpans.Copy(h, h.IsExternal ? new XLHyperlink(h.ExternalAddress, h.Tooltip) : new XLHyperlink(h.InternalAddress, h.Tooltip));

    internal static void CopyValidation(IXLDataValidation from, IXLDataValidation to)
    {
        to.AllowedValues = from.AllowedValues;
        to.Operator = from.Operator;
        to.Value = from.Value;
        to.MinValue = from.MinValue;
        to.MaxValue = from.MaxValue;
        to.IgnoreBlanks = from.IgnoreBlanks;
        to.InCellDropdown = from.InCellDropdown;
        to.ShowInputMessage = from.ShowInputMessage;
        to.InputTitle = from.InputTitle;
        to.InputMessage = from.InputMessage;
        to.ShowErrorMessage = from.ShowErrorMessage;
        to.ErrorStyle = from.ErrorStyle;
        to.ErrorTitle = from.ErrorTitle;
        to.ErrorMessage = from.ErrorMessage;
    }
}
