// Stand-in for the workbook engine, which can't be had: the range (one or more areas of one sheet), over ClosedXML ranges.
using System;
using System.Collections.Generic;
using System.Linq;
using ClosedXML.Excel;
using SpreadsheetGear;

public partial class RangeAdapter
{
    public sealed partial class AreaCursor : IRange
    {
        readonly RangeAdapter sheet;
        internal readonly List<CellRange> Areas;

        internal AreaCursor(RangeAdapter sheet, List<CellRange> areas)
        {
            this.sheet = sheet;
            Areas = areas;
        }

        CellRange First => Areas[0];
        IXLCell TopLeft => sheet.XlCell(First.GetRow1(), First.GetColumn1());
        IEnumerable<IXLRange> XlAreas => Areas.Select(sheet.XlRange);

        public RangeAdapter GetAdapter() => sheet;
        public WorkbookSetImpl GetWorkbookSet() => sheet.Set;
        public IWorksheet Worksheet => sheet;
        public IWorkbookSet WorkbookSet => sheet.Set;
        public int Row => First.GetRow1();
        public int Column => First.GetColumn1();
        public int RowCount => First.RowCount;
        public int ColumnCount => First.ColumnCount;
        public int AreaCount => Areas.Count;
        public IRange GetArea(int index) => sheet.Cursor(Areas[index]);
        public bool IsEntireRows => Areas.All(a => a.IsEntireRows);
        public bool IsEntireColumns => Areas.All(a => a.IsEntireColumns);
        public string Address => GetAddress(true, true, ReferenceStyle.A1, false, null);

        public string GetAddress(bool rowAbsolute, bool columnAbsolute, ReferenceStyle referenceStyle, bool external, IRange relativeTo)
        {
            CellRange origin = (relativeTo as AreaCursor)?.First;
            string prefix = external ? References.QuoteSheet(sheet.Name) + "!" : "";
            return string.Join(",", Areas.Select(a => prefix + References.Format(a, rowAbsolute, columnAbsolute, referenceStyle, origin)));
        }

        public IRange this[int row, int column] => this[row, column, row, column];

        public IRange this[int row1, int column1, int row2, int column2]
        {
            get
            {
                var area = new CellRange(Row + row1, Column + column1, Row + row2, Column + column2);
                if (area.GetRow1() < 0 || area.GetColumn1() < 0 || area.GetRow2() > CellRange.MaxRow || area.GetColumn2() > CellRange.MaxColumn)
                    throw new ArgumentOutOfRangeException(nameof(row1), "The cells are outside the worksheet.");
                return sheet.Cursor(area);
            }
        }

        // An A1 address relative to this range's top-left cell (on Cells: the sheet's own address).
        public IRange this[string address]
        {
            get
            {
                List<CellRange> areas = References.ParseAreas(address, sheet.Set.GetCulture().GetListSeparator());
                if (areas == null) throw new ArgumentException("Invalid address: " + address, nameof(address));
                return new AreaCursor(sheet, areas.Select(a => a.Offset(Row, Column)).ToList());
            }
        }

        internal void Touch(RangeChangeKind kind = RangeChangeKind.All)
        {
            sheet.Book.IsModified = true;
            sheet.InvalidateUsedRange();
            sheet.Raise(ChangeEventArgs.ForRange(kind, this));
        }

        public object Value
        {
            // In this stub the getter reads only the top-left cell of the first area, so a range
            // of several cells gives one value, unlike SpreadsheetGear, which gives a
            // two-dimensional array of all the cells' values.
            get => CellValues.ToObject(CellValues.Read(TopLeft, sheet.Set.NeverRecalc));
            set { CheckEditing(); foreach (IXLRange r in XlAreas) r.Value = CellValues.FromObject(value); Touch(RangeChangeKind.Values); }
        }

        public string Formula
        {
            get => CellValues.FormulaText(TopLeft, sheet.Culture);
            set
            {
                CheckEditing();
                foreach (CellRange a in Areas)
                {
                    IXLCell first = sheet.XlCell(a.GetRow1(), a.GetColumn1());
                    CellValues.Enter(first, value, ReferenceStyle.A1, false, sheet.Culture);
                    if (a.RowCount == 1 && a.ColumnCount == 1) continue;
                    IXLRange range = sheet.XlRange(a);
                    if (first.HasFormula) range.FormulaR1C1 = first.FormulaR1C1;
                    else { range.Value = first.Value; range.Style.NumberFormat.Format = first.Style.NumberFormat.Format; }
                }
                Touch(RangeChangeKind.Values);
            }
        }

        public string Text => TopLeft.GetFormattedString(sheet.Culture);

        // The codes of the built-in formats a cell may hold by number alone (dates take one when they are entered).
        static readonly Dictionary<int, string> BuiltInFormats = new Dictionary<int, string>
        {
            [1] = "0", [2] = "0.00", [3] = "#,##0", [4] = "#,##0.00", [9] = "0%", [10] = "0.00%", [11] = "0.00E+00", [12] = "# ?/?", [13] = "# ??/??",
            [14] = "m/d/yyyy", [15] = "d-mmm-yy", [16] = "d-mmm", [17] = "mmm-yy", [18] = "h:mm AM/PM", [19] = "h:mm:ss AM/PM", [20] = "h:mm", [21] = "h:mm:ss",
            [22] = "m/d/yyyy h:mm", [37] = "#,##0 ;(#,##0)", [38] = "#,##0 ;[Red](#,##0)", [39] = "#,##0.00;(#,##0.00)", [40] = "#,##0.00;[Red](#,##0.00)",
            [45] = "mm:ss", [46] = "[h]:mm:ss", [47] = "mmss.0", [48] = "##0.0E+0", [49] = "@",
        };

        public string NumberFormat
        {
            get { IXLNumberFormat f = TopLeft.Style.NumberFormat; return !string.IsNullOrEmpty(f.Format) ? f.Format : BuiltInFormats.TryGetValue(f.NumberFormatId, out string code) ? code : "General"; }
            set { foreach (IXLRange r in XlAreas) r.Style.NumberFormat.Format = value; Touch(); }
        }

        public IFont Font => new XlFont(() => XlAreas.Select(r => (IXLFontBase)r.Style.Font).Prepend(TopLeft.Style.Font), this);
        public IInterior Interior => new InteriorImpl(this);

        public bool Locked
        {
            get => TopLeft.Style.Protection.Locked;
            set { foreach (IXLRange r in XlAreas) r.Style.Protection.Locked = value; Touch(); }
        }

        public bool LockedDefined => Uniform(s => s.Protection.Locked);

        public bool MergeCells
        {
            get => TopLeft.IsMerged();
            set { if (value) Merge(); else UnMerge(); }
        }

        public void Merge() { foreach (IXLRange r in XlAreas) r.Merge(); Touch(); }

        public void UnMerge()
        {
            foreach (CellRange a in Areas)
                foreach (IXLRange m in sheet.Xl.MergedRanges.Where(m => ToArea(m).Intersects(a)).ToList()) m.Unmerge();
            Touch();
        }

        public IHyperlinks Hyperlinks => new HyperlinksImpl(this);

        // Turns the sheet's AutoFilter on over this range, or off when it is on.
        public void AutoFilter()
        {
            if (sheet.Xl.AutoFilter.IsEnabled) sheet.Xl.AutoFilter.Clear();
            else sheet.XlRange(First).SetAutoFilter();
            sheet.filterNode = null;
            sheet.PlaceFilterButtons();
            sheet.Book.IsModified = true;
        }

        // Filters one field (0-based) of the AutoFilter over this range (turning the AutoFilter on over it when it is
        // off); no criteria shows the field whole.
        public void AutoFilter(int field, object criteria1, AutoFilterOperator filterOperator, object criteria2, bool visibleDropDown)
        {
            if (!sheet.Xl.AutoFilter.IsEnabled) sheet.XlRange(First).SetAutoFilter();
            sheet.PlaceFilterButtons();
            ((AutoFilterNode)sheet.AutoFilter).SetFilter(field, criteria1, filterOperator, criteria2);
        }

        // Whether the range holds merged cells, and whether it holds formulas.
        public void GetFlags(out bool hasMergedCells, out bool hasFormulas)
        {
            hasMergedCells = XlAreas.Any(a => sheet.Xl.MergedRanges.Any(m => m.Intersects(a)));
            hasFormulas = XlAreas.Any(a => a.CellsUsed(c => c.HasFormula).Any());
        }

        sealed partial class HyperlinksImpl : IHyperlinks
        {
            readonly AreaCursor range;
            internal HyperlinksImpl(AreaCursor range) { this.range = range; }
            // The links whose cells meet the range's, each once.
            List<IXLCell> Linked => range.sheet.Xl.CellsUsed(c => c.HasHyperlink).Where(c => range.Areas.Any(LinkSpans.Area(c).Intersects)).ToList();
            public int Count => Linked.Count;
            public IHyperlink this[int index] => new HyperlinkImpl(range.sheet, Linked[index]);

            public void Delete()
            {
                foreach (IXLCell cell in Linked) cell.GetHyperlink().Delete();
                range.sheet.Book.IsModified = true;
            }
        }

        sealed partial class HyperlinkImpl : IHyperlink
        {
            readonly RangeAdapter sheet;
            readonly IXLCell cell;
            internal HyperlinkImpl(RangeAdapter sheet, IXLCell cell) { this.sheet = sheet; this.cell = cell; }
            public string Address => cell.GetHyperlink().IsExternal ? cell.GetHyperlink().ExternalAddress.ToString() : cell.GetHyperlink().InternalAddress;
            public IRange Range => sheet.Cursor(LinkSpans.Area(cell));
        }

        public IComment Comment => TopLeft.HasComment ? new CommentImpl(sheet, TopLeft.GetComment()) : null;

        public IComment AddComment(string text)
        {
            IXLComment comment = TopLeft.HasComment ? TopLeft.GetComment() : TopLeft.CreateComment();
            comment.AddText(text);
            Touch();
            return new CommentImpl(sheet, comment);
        }

        public IValidation Validation => new ValidationImpl(this);

        public void Clear() => ClearWith(XLClearOptions.All);
        public void ClearContents() => ClearWith(XLClearOptions.Contents);
        public void ClearFormats() => ClearWith(XLClearOptions.AllFormats | XLClearOptions.MergedRanges);

        void ClearWith(XLClearOptions options)
        {
            CheckEditing();
            foreach (IXLRange r in XlAreas) r.Clear(options);
            Touch();
        }

        public void Copy(IRange destination) => PasteSpecial(destination, PasteType.All, PasteOperation.None, false, false, null);

        public void Copy(IRange destination, PasteType pasteType, PasteOperation pasteOperation, bool skipBlanks, bool transpose) =>
            PasteSpecial(destination, pasteType, pasteOperation, skipBlanks, transpose, null);

        public void Delete() => Delete(ShiftsVertically(First) ? DeleteShiftDirection.Up : DeleteShiftDirection.Left);

        public void Delete(DeleteShiftDirection shiftDirection)
        {
            CheckEditing();
            sheet.Set.CurrentRangeState?.RecordFormulaFixups(sheet.Book);
            foreach (CellRange a in Areas.OrderByDescending(a => a.GetRow1()).ThenByDescending(a => a.GetColumn1()))
                sheet.RemoveCells(a, shiftDirection == DeleteShiftDirection.Up);
            Touch();
        }

        public void Insert() => Insert(ShiftsVertically(First) ? InsertShiftDirection.Down : InsertShiftDirection.Right);

        public void Insert(InsertShiftDirection shiftDirection)
        {
            CheckEditing();
            sheet.Set.CurrentRangeState?.RecordFormulaFixups(sheet.Book);
            foreach (CellRange a in Areas.OrderByDescending(a => a.GetRow1()).ThenByDescending(a => a.GetColumn1()))
                sheet.InsertCells(a, shiftDirection == InsertShiftDirection.Down);
            Touch();
        }

        public void Select() => sheet.GetWindowInfo().SetSelection(this, this[0, 0], 0);

        public void CheckEditing()
        {
            if (sheet.Set.Editing) throw new InvalidOperationException("The operation cannot be performed while a cell is being edited.");
        }

        // A batch of cell changes: the first level keeps the cells as they were, so Discard can put them back.
        public void IncrementBatch()
        {
            WorkbookSetImpl set = sheet.Set;
            if (set.BatchDepth++ == 0)
                set.BatchState = new RangeState(this, RangeState.RangeStateFlags.Values | RangeState.RangeStateFlags.Formats | RangeState.RangeStateFlags.Hyperlinks | RangeState.RangeStateFlags.Comments);
        }

        public void BatchDecrement(BatchOperation operation)
        {
            WorkbookSetImpl set = sheet.Set;
            if (set.BatchDepth == 0) throw new InvalidOperationException("No batch is open.");
            if (--set.BatchDepth > 0) return;
            RangeState state = set.BatchState;
            set.BatchState = null;
            if (operation == BatchOperation.Discard) state.Undo();
            else Touch();
            state.Dispose();
        }

        public void SetCutState(object state) => sheet.CutState = state;

        public CutState GetState() => new CutState(sheet, Areas);

        public string GetUniqueId() => Guid.NewGuid().ToString("N") + "!" + References.QuoteSheet(sheet.Name) + "!" + Address;

        // Which cells a range marks as cut.
        public sealed class CutState
        {
            internal CutState(RangeAdapter sheet, IEnumerable<CellRange> areas) { Sheet = sheet; Areas = areas.ToList(); }
            internal RangeAdapter Sheet { get; }
            internal List<CellRange> Areas { get; }
            public CutState Snapshot() => new CutState(Sheet, Areas);
        }

        sealed partial class InteriorImpl : IInterior
        {
            readonly AreaCursor range;
            internal InteriorImpl(AreaCursor range) { this.range = range; }
            public int Color
            {
                get { IXLFill fill = range.TopLeft.Style.Fill; return fill.PatternType == XLFillPatternValues.None ? 0 : range.sheet.Argb(fill.BackgroundColor); }
                set { foreach (IXLRange r in range.XlAreas) r.Style.Fill.BackgroundColor = XLColor.FromArgb(value); range.Touch(); }
            }
        }

        sealed partial class CommentImpl : IComment
        {
            readonly IXLComment comment;
            internal CommentImpl(IXLComment comment) { this.comment = comment; }
            public string Text => comment.Text;
        }
    }

    // Delete and Insert without a direction: entire rows move rows, entire columns move columns, otherwise a wide block moves cells up or down.
    internal static bool ShiftsVertically(CellRange area) =>
        area.IsEntireRows || (!area.IsEntireColumns && area.ColumnCount > area.RowCount);

    internal void RemoveCells(CellRange a, bool vertical)
    {
        DeletedReferences.Mend(Xl, a, vertical);
        if (vertical && a.IsEntireRows) Xl.Rows(a.GetRow1() + 1, a.GetRow2() + 1).Delete();
        else if (!vertical && a.IsEntireColumns) Xl.Columns(a.GetColumn1() + 1, a.GetColumn2() + 1).Delete();
        else XlRange(a).Delete(vertical ? XLShiftDeletedCells.ShiftCellsUp : XLShiftDeletedCells.ShiftCellsLeft);
    }

    internal void InsertCells(CellRange a, bool vertical)
    {
        if (vertical && a.IsEntireRows) Xl.Row(a.GetRow1() + 1).InsertRowsAbove(a.RowCount);
        else if (!vertical && a.IsEntireColumns) Xl.Column(a.GetColumn1() + 1).InsertColumnsBefore(a.ColumnCount);
        else if (vertical) XlRange(a).InsertRowsAbove(a.RowCount);
        else XlRange(a).InsertColumnsBefore(a.ColumnCount);
    }
}
