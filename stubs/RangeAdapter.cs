// Stand-in for the workbook engine, which can't be had: the worksheet, over a ClosedXML sheet.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ClosedXML.Excel;
using SpreadsheetGear;
using SpreadsheetGear.Advanced.Cells;
using CellValueKind = SpreadsheetGear.Advanced.Cells.ValueType;

public partial class RangeAdapter : IWorksheet
{
    readonly StreamingWorkbook book;
    readonly WindowInfoImpl windowInfo;
    CellRange usedRange;
    internal object CutState;
    ShapesImpl shapes;

    internal RangeAdapter(StreamingWorkbook book, IXLWorksheet ws)
    {
        this.book = book;
        Xl = ws;
        windowInfo = new WindowInfoImpl(this);
    }

    internal IXLWorksheet Xl { get; }
    internal StreamingWorkbook Book => book;
    internal WorkbookSetImpl Set => book.Set;
    internal bool IsAlive => book.IsOpen && book.Xl.Worksheets.Any(w => w == Xl);
    internal CultureInfo Culture => book.Set.Culture;

    public string Name { get => Xl.Name; set { Xl.Name = value; book.IsModified = true; } }
    public int Index => book.Tabs().IndexOf(this);
    public IWorkbook Workbook => book;

    public SheetVisibility Visible
    {
        get => Xl.Visibility == XLWorksheetVisibility.Visible ? SheetVisibility.Visible : Xl.Visibility == XLWorksheetVisibility.Hidden ? SheetVisibility.Hidden : SheetVisibility.VeryHidden;
        set { Xl.Visibility = value == SheetVisibility.Visible ? XLWorksheetVisibility.Visible : value == SheetVisibility.Hidden ? XLWorksheetVisibility.Hidden : XLWorksheetVisibility.VeryHidden; book.IsModified = true; }
    }

    public void Select() => book.Activate(this);

    public IRange Cells => Cursor(new CellRange(0, 0, CellRange.MaxRow, CellRange.MaxColumn));
    IWorksheetWindowInfo IWorksheet.WindowInfo => windowInfo;
    public IWorksheetWindowInfo GetWindowInfo() => windowInfo;

    internal AreaCursor Cursor(CellRange area) => new AreaCursor(this, new List<CellRange> { area });
    internal IXLRange XlRange(CellRange a) => Xl.Range(a.GetRow1() + 1, a.GetColumn1() + 1, a.GetRow2() + 1, a.GetColumn2() + 1);
    internal IXLCell XlCell(int row, int col) => Xl.Cell(row + 1, col + 1);
    internal static CellRange ToArea(IXLRangeBase r) =>
        new CellRange(r.RangeAddress.FirstAddress.RowNumber - 1, r.RangeAddress.FirstAddress.ColumnNumber - 1, r.RangeAddress.LastAddress.RowNumber - 1, r.RangeAddress.LastAddress.ColumnNumber - 1);
    // A ClosedXML colour as ARGB; a theme colour is looked up in the workbook's theme.
    internal int Argb(XLColor color) => (color.ColorType == XLColorType.Theme ? book.Xl.Theme.ResolveThemeColor(color.ThemeColor) : color).Color.ToArgb();

    // An A1 reference (areas, optionally with this sheet's name) or a defined name; null if neither.
    public IRange EvaluateRange(string reference)
    {
        if (string.IsNullOrWhiteSpace(reference)) return null;
        string text = reference.Trim().TrimStart('=');
        var areas = new List<CellRange>();
        RangeAdapter target = null;
        foreach (string part in text.Split(',', Set.GetCulture().GetListSeparator()))
        {
            string sheetName = References.SplitSheet(part.Trim(), out string address);
            RangeAdapter sheet = sheetName == null ? this : (RangeAdapter)book.Worksheets[sheetName];
            CellRange area = References.ParseArea(address);
            if (sheet == null || area == null || (target != null && target != sheet)) { areas = null; break; }
            target = sheet;
            areas.Add(area);
        }
        if (areas != null) return new AreaCursor(target, areas);
        IXLDefinedName name = null;
        if (Xl.DefinedNames.TryGetValue(text, out name) || book.Xl.DefinedNames.TryGetValue(text, out name))
            return new NameImpl(book, name).RefersToRange;
        return null;
    }

    public bool ProtectContents => Xl.Protection.IsProtected;
    public bool ProtectDrawingObjects => Xl.Protection.IsProtected && !Xl.Protection.AllowedElements.HasFlag(XLSheetProtectionElements.EditObjects);
    public IProtection Protection => new ProtectionImpl(this, Xl.Protection.AllowedElements);

    public EnableSelection EnableSelection
    {
        get
        {
            XLSheetProtectionElements allowed = Xl.Protection.AllowedElements;
            if (allowed.HasFlag(XLSheetProtectionElements.SelectLockedCells)) return EnableSelection.NoRestrictions;
            return allowed.HasFlag(XLSheetProtectionElements.SelectUnlockedCells) ? EnableSelection.UnlockedCells : EnableSelection.NoSelection;
        }
        set
        {
            var select = value == EnableSelection.NoRestrictions ? XLSheetProtectionElements.SelectEverything : value == EnableSelection.UnlockedCells ? XLSheetProtectionElements.SelectUnlockedCells : XLSheetProtectionElements.None;
            Xl.Protection.AllowedElements = Xl.Protection.AllowedElements & ~XLSheetProtectionElements.SelectEverything | select;
            book.IsModified = true;
        }
    }

    public void Protect(string password) => Protect(password, XLSheetProtectionElements.SelectEverything);

    // Protects with the allow options of the Protect Sheet dialog; scenarios and user-interface-only
    // protection are not kept by the stand-in.
    public void Protect(string password, bool drawingObjects, bool contents, bool scenarios, bool userInterfaceOnly,
        bool allowFormattingCells, bool allowFormattingColumns, bool allowFormattingRows, bool allowInsertingColumns,
        bool allowInsertingRows, bool allowInsertingHyperlinks, bool allowDeletingColumns, bool allowDeletingRows,
        bool allowSorting, bool allowFiltering, bool allowUsingPivotTables)
    {
        var allowed = Xl.Protection.AllowedElements & XLSheetProtectionElements.SelectEverything;
        void Allow(bool on, XLSheetProtectionElements element) { if (on) allowed |= element; }
        Allow(!drawingObjects, XLSheetProtectionElements.EditObjects);
        Allow(allowFormattingCells, XLSheetProtectionElements.FormatCells);
        Allow(allowFormattingColumns, XLSheetProtectionElements.FormatColumns);
        Allow(allowFormattingRows, XLSheetProtectionElements.FormatRows);
        Allow(allowInsertingColumns, XLSheetProtectionElements.InsertColumns);
        Allow(allowInsertingRows, XLSheetProtectionElements.InsertRows);
        Allow(allowInsertingHyperlinks, XLSheetProtectionElements.InsertHyperlinks);
        Allow(allowDeletingColumns, XLSheetProtectionElements.DeleteColumns);
        Allow(allowDeletingRows, XLSheetProtectionElements.DeleteRows);
        Allow(allowSorting, XLSheetProtectionElements.Sort);
        Allow(allowFiltering, XLSheetProtectionElements.AutoFilter);
        Allow(allowUsingPivotTables, XLSheetProtectionElements.PivotTables);
        // Nothing is protected when contents is false, so drawingObjects on its own has no effect
        // in this stub. Excel keeps drawing-object protection separate from contents protection.
        if (contents) Protect(password, allowed);
    }

    void Protect(string password, XLSheetProtectionElements allowed)
    {
        if (string.IsNullOrEmpty(password)) Xl.Protect(XLProtectionAlgorithm.Algorithm.SHA512, allowed);
        else Xl.Protect(password, XLProtectionAlgorithm.Algorithm.SHA512, allowed);
        book.IsModified = true;
    }

    public void Unprotect(string password)
    {
        if (string.IsNullOrEmpty(password)) Xl.Unprotect(); else Xl.Unprotect(password);
        book.IsModified = true;
    }

    public SpreadsheetGear.Shapes.IShapes Shapes => shapes ??= new ShapesImpl(this);

    public IAutoFilter AutoFilter => Xl.AutoFilter.IsEnabled ? filterNode ??= new AutoFilterNode(this) : filterNode = null;

    public void InvalidateUsedRange() => usedRange = null;

    public CellRange GetUsedCellRange()
    {
        if (usedRange == null)
        {
            IXLRange used = Xl.RangeUsed(XLCellsUsedOptions.All);
            usedRange = used == null ? new CellRange(0, 0, 0, 0) : ToArea(used);
        }
        return usedRange;
    }

    // Enters text as typed into a cell: formula, number, logical, date or else text.
    public void ParseText(int row, int col, string text, ReferenceStyle referenceStyle, out bool parsed, bool arrayFormula)
    {
        parsed = CellValues.Enter(XlCell(row, col), text, referenceStyle, arrayFormula, Culture) != CellValueKind.Text;
        usedRange = null;
        book.IsModified = true;
    }

    // The stand-in does not adjust copies for merged blocks.
    public bool HasMergedCellAdjustment() => false;

    // The height of the first merged block that starts above row1 and reaches into row1..row2; 0 if none.
    public int GetFirstMergedCellBlockAbove(int row1, int row2)
    {
        foreach (CellRange m in Xl.MergedRanges.Select(ToArea).OrderBy(m => m.GetRow1()))
            if (m.GetRow1() < row1 && m.GetRow2() >= row1 && m.GetRow2() <= row2) return m.RowCount;
        return 0;
    }

    // The first row of the last merged block that starts in row1..row2 and reaches below row2; row2 + 1 if none.
    public int GetLastMergedCellBlockBelow(int row1, int row2)
    {
        int result = row2 + 1;
        foreach (CellRange m in Xl.MergedRanges.Select(ToArea))
            if (m.GetRow1() >= row1 && m.GetRow1() <= row2 && m.GetRow2() > row2) result = Math.Min(result, m.GetRow1());
        return result;
    }

    // The sheet's AutoFilter.
    public sealed partial class AutoFilterNode : IAutoFilter, IFilters
    {
        readonly RangeAdapter sheet;
        internal AutoFilterNode(RangeAdapter sheet) { this.sheet = sheet; }
        public IRange GetRange() => sheet.Cursor(ToArea(sheet.Xl.AutoFilter.Range));
        public IFilters Filters => this;
        int IFilters.Count => sheet.Xl.AutoFilter.Range.ColumnCount();
    }

    public sealed partial class ProtectionImpl : IProtection
    {
        readonly RangeAdapter sheet;
        readonly XLSheetProtectionElements allowed;
        internal ProtectionImpl(RangeAdapter sheet, XLSheetProtectionElements allowed) { this.sheet = sheet; this.allowed = allowed; }
        public bool AllowDeletingColumns => allowed.HasFlag(XLSheetProtectionElements.DeleteColumns);
        public bool AllowDeletingRows => allowed.HasFlag(XLSheetProtectionElements.DeleteRows);
        public bool AllowFiltering => allowed.HasFlag(XLSheetProtectionElements.AutoFilter);
        public bool AllowFormattingCells => allowed.HasFlag(XLSheetProtectionElements.FormatCells);
        public bool AllowFormattingColumns => allowed.HasFlag(XLSheetProtectionElements.FormatColumns);
        public bool AllowFormattingRows => allowed.HasFlag(XLSheetProtectionElements.FormatRows);
        public bool AllowInsertingColumns => allowed.HasFlag(XLSheetProtectionElements.InsertColumns);
        public bool AllowInsertingHyperlinks => allowed.HasFlag(XLSheetProtectionElements.InsertHyperlinks);
        public bool AllowInsertingRows => allowed.HasFlag(XLSheetProtectionElements.InsertRows);
        public bool AllowSorting => allowed.HasFlag(XLSheetProtectionElements.Sort);
    }

    // Selection and active cell are kept on the ClosedXML sheet (so they travel in the file); panes and scrolling in memory.
    // Selecting cells ends the shape selection.
    sealed class WindowInfoImpl : WorksheetWindowInfo, IWorksheetWindowInfo
    {
        readonly RangeAdapter sheet;
        internal WindowInfoImpl(RangeAdapter sheet) : base(sheet) { this.sheet = sheet; }

        public IRange RangeSelection
        {
            get
            {
                List<CellRange> areas = sheet.Xl.SelectedRanges.Select(ToArea).ToList();
                // A loaded file lists the active cell as an area of its own; it belongs to the area that holds it.
                areas.RemoveAll(a => a.RowCount == 1 && a.ColumnCount == 1 && areas.Any(b => !ReferenceEquals(a, b) && (b.RowCount > 1 || b.ColumnCount > 1) && b.Contains(a.GetRow1(), a.GetColumn1())));
                return areas.Count > 0 ? new AreaCursor(sheet, areas) : ActiveCell;
            }
        }

        public IRange ActiveCell
        {
            get
            {
                IXLCell cell = sheet.Xl.ActiveCell;
                if (cell != null) return sheet.Cursor(ToArea(cell.AsRange()));
                IXLRange first = sheet.Xl.SelectedRanges.FirstOrDefault();
                CellRange a = first == null ? new CellRange(0, 0, 0, 0) : ToArea(first);
                return sheet.Cursor(new CellRange(a.GetRow1(), a.GetColumn1(), a.GetRow1(), a.GetColumn1()));
            }
        }

        // The area of the selection that holds the active cell.
        public int ActiveCellAreaIndex
        {
            get
            {
                IRange selection = RangeSelection, active = ActiveCell;
                for (int i = 0; i < selection.AreaCount; i++)
                {
                    IRange area = selection.GetArea(i);
                    if (active.Row >= area.Row && active.Row < area.Row + area.RowCount && active.Column >= area.Column && active.Column < area.Column + area.ColumnCount) return i;
                }
                return 0;
            }
        }

        public void SetSelection(IRange range, IRange activeCell, int activeCellIndex)
        {
            var cursor = (AreaCursor)range;
            sheet.Xl.SelectedRanges.RemoveAll();
            foreach (CellRange area in cursor.Areas) sheet.Xl.SelectedRanges.Add(sheet.XlRange(area));
            sheet.Xl.ActiveCell = sheet.XlCell(activeCell.Row, activeCell.Column);
            if (ShapeSelection != null) SetShapeSelection(null);
        }
    }
}
