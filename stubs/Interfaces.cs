// Stand-in for the workbook engine, which can't be had: the public interfaces of the engine's object model.
using System;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using SpreadsheetGear.Printing;

namespace SpreadsheetGear
{
    // A set of workbooks sharing one culture and one lock.
    public interface IWorkbookSet : IDisposable
    {
        IWorkbooks Workbooks { get; }
        CultureInfo Culture { get; }
        bool NeverRecalc { get; set; }
        Task RunAsync(object job, Action action);
        Task RunOrInvokeAsync(object job, Action action);
        // Sheet commands.
        Task InvokeAsync(object job, Action action);
        Task<T> InvokeAsync<T>(object job, Func<T> function);
    }

    public interface IWorkbooks
    {
        int Count { get; }
        IWorkbook this[int index] { get; }
        bool Contains(IWorkbook workbook);
        IWorkbook Add();
        IWorkbook Open(string path);
        IWorkbook Open(string path, string password);
        IWorkbook OpenFromStream(Stream stream);
        IWorkbook OpenFromMemory(byte[] data);
    }

    public partial interface IWorkbook
    {
        string FullName { get; set; }
        string Name { get; }
        IWorkbookSet WorkbookSet { get; }
        IWorksheets Worksheets { get; }
        ISheets Sheets { get; }
        ISheet ActiveSheet { get; }
        IWorksheet ActiveWorksheet { get; }
        bool IsModified { get; set; }
        void Save();
        void SaveAs(string path, FileFormat format);
        void SaveToStream(Stream stream, FileFormat format);
        void Close();
        INames Names { get; }
        bool ProtectStructure { get; }
        void Protect(string password);
        DisplayDrawingObjects DisplayDrawingObjects { get; set; }
        IColors Colors { get; }
    }

    public interface ISheet : IPrintable
    {
        string Name { get; set; }
        int Index { get; }
        IWorkbook Workbook { get; }
        SheetVisibility Visible { get; set; }
        void Select();
        // Sheet commands: each copy or move places the sheet next to the given one, in its workbook.
        void Delete();
        ISheet CopyBefore(ISheet sheet);
        ISheet CopyAfter(ISheet sheet);
        ISheet MoveBefore(ISheet sheet);
        ISheet MoveAfter(ISheet sheet);
        SheetType Type { get; }
        ITab Tab { get; }
    }

    public partial interface IWorksheet : ISheet
    {
        IRange Cells { get; }
        IWorksheetWindowInfo WindowInfo { get; }
        IRange EvaluateRange(string reference);
        bool ProtectContents { get; }
        bool ProtectDrawingObjects { get; }
        IProtection Protection { get; }
        EnableSelection EnableSelection { get; set; }
        IAutoFilter AutoFilter { get; }
        void Protect(string password);
        void Protect(string password, bool drawingObjects, bool contents, bool scenarios, bool userInterfaceOnly,
            bool allowFormattingCells, bool allowFormattingColumns, bool allowFormattingRows, bool allowInsertingColumns,
            bool allowInsertingRows, bool allowInsertingHyperlinks, bool allowDeletingColumns, bool allowDeletingRows,
            bool allowSorting, bool allowFiltering, bool allowUsingPivotTables);
        void Unprotect(string password);
        SpreadsheetGear.Shapes.IShapes Shapes { get; }
    }

    public interface IWorksheets
    {
        int Count { get; }
        IWorksheet this[int index] { get; }
        IWorksheet this[string name] { get; }
        IWorksheet Add();
    }

    public interface ISheets
    {
        int Count { get; }
        ISheet this[int index] { get; }
        ISheet this[string name] { get; }
    }

    public interface INames
    {
        int Count { get; }
        IName this[int index] { get; }
        IName Add(string name, string refersTo);
    }

    public interface IName
    {
        string Name { get; }
        IRange RefersToRange { get; }
        bool Visible { get; }
    }

    // A set of cells on one worksheet: one or more rectangular areas, 0-based.
    public partial interface IRange : IPrintable
    {
        IWorksheet Worksheet { get; }
        IWorkbookSet WorkbookSet { get; }
        int Row { get; }
        int Column { get; }
        int RowCount { get; }
        int ColumnCount { get; }
        int AreaCount { get; }
        IRange GetArea(int index);
        bool IsEntireRows { get; }
        bool IsEntireColumns { get; }
        string Address { get; }
        string GetAddress(bool rowAbsolute, bool columnAbsolute, ReferenceStyle referenceStyle, bool external, IRange relativeTo);
        IRange this[int row, int column] { get; }
        IRange this[int row1, int column1, int row2, int column2] { get; }
        IRange this[string address] { get; }
        object Value { get; set; }
        string Formula { get; set; }
        string Text { get; }
        string NumberFormat { get; set; }
        IFont Font { get; }
        IInterior Interior { get; }
        bool Locked { get; set; }
        bool LockedDefined { get; }
        bool MergeCells { get; set; }
        IComment Comment { get; }
        IHyperlinks Hyperlinks { get; }
        IComment AddComment(string text);
        IValidation Validation { get; }
        void Clear();
        void ClearContents();
        void ClearFormats();
        void Copy(IRange destination);
        void Copy(IRange destination, PasteType pasteType, PasteOperation pasteOperation, bool skipBlanks, bool transpose);
        void Delete();
        void Delete(DeleteShiftDirection shiftDirection);
        void Insert();
        void Insert(InsertShiftDirection shiftDirection);
        void Select();
        void AutoFilter();
        void AutoFilter(int field, object criteria1, AutoFilterOperator filterOperator, object criteria2, bool visibleDropDown);
    }

    public partial interface IFont
    {
        bool Bold { get; set; }
        bool Italic { get; set; }
        double Size { get; set; }
        string Name { get; set; }
    }

    public partial interface IInterior
    {
        /// <summary>
        /// In this stub an interior colour is an ARGB int. The engine's interior colour is a colour
        /// structure, not an int.
        /// </summary>
        int Color { get; set; }
    }

    // The hyperlinks of a range's cells.
    public partial interface IHyperlinks
    {
        int Count { get; }
        IHyperlink this[int index] { get; }
        void Delete();
    }

    public partial interface IHyperlink
    {
        string Address { get; }
        IRange Range { get; }
    }

    public partial interface IComment
    {
        string Text { get; }
    }

    public interface IWorksheetWindowInfo
    {
        bool DisplayFormulas { get; set; }
        IRange RangeSelection { get; }
        IRange ActiveCell { get; }
        void SetSelection(IRange range, IRange activeCell, int activeCellIndex);
        bool FreezePanes { get; set; }
        int SplitRows { get; set; }
        int SplitColumns { get; set; }
        int ScrollRow { get; set; }
        int ScrollColumn { get; set; }
        // The first row and column that the second pane of a split or freeze shows; -1 without one.
        int SecondScrollRow { get; set; }
        int SecondScrollColumn { get; set; }
        int ActiveCellAreaIndex { get; }
    }

    public interface IProtection
    {
        bool AllowDeletingColumns { get; }
        bool AllowDeletingRows { get; }
        bool AllowFiltering { get; }
        bool AllowFormattingCells { get; }
        bool AllowFormattingColumns { get; }
        bool AllowFormattingRows { get; }
        bool AllowInsertingColumns { get; }
        bool AllowInsertingHyperlinks { get; }
        bool AllowInsertingRows { get; }
        bool AllowSorting { get; }
    }

    public partial interface IAutoFilter
    {
        IFilters Filters { get; }
    }

    public interface IFilters
    {
        int Count { get; }
        IFilter this[int index] { get; }
    }

    public partial interface IFilter
    {
        bool On { get; }
    }
}
