// Stand-in for the workbook engine, which can't be had: the engine's public enums.
namespace SpreadsheetGear
{
    public enum PasteType { All, Formulas, Values, Formats, Comments, Validation, ColumnWidths, FormulasAndNumberFormats, ValuesAndNumberFormats }
    public enum PasteOperation { None, Add, Subtract, Multiply, Divide }
    public enum InsertShiftDirection { Down, Right }
    public enum DeleteShiftDirection { Left, Up }
    public enum ReferenceStyle { A1, R1C1 }
    public enum FileFormat
    {
        OpenXMLWorkbook, Excel8,
        // The save dialog's other choices (UiUtility's filter indexes).
        OpenXMLWorkbookMacroEnabled, UnicodeText, CSV
    }
    public enum SheetVisibility { Visible, Hidden, VeryHidden }
    public enum EnableSelection { NoRestrictions, UnlockedCells, NoSelection }
    public enum DisplayDrawingObjects { DisplayShapes, Placeholders, Hide }
    public enum AutoFilterOperator { None, And, Or, Values, Top10Items, Bottom10Items, Top10Percent, Bottom10Percent, CellColor, FontColor, NoFill, AutomaticFontColor, Icon, NoIcon, Dynamic }
}

namespace SpreadsheetGear.Advanced.Cells
{
    // The kind of a cell's value, as the engine reads and parses it.
    public enum ValueType { Empty, Number, Text, Logical, Error }
}

// How a batch of cell changes ends: kept or rolled back.
public enum BatchOperation { Save, Discard }
