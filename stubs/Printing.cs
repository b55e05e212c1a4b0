// Stand-in for the workbook engine, which can't be had: printing flags and the printable marker.
namespace SpreadsheetGear.Printing
{
    [System.Flags]
    public enum PrintWhat { Sheet = 1, Selection = 2, Workbook = 4 }

    // Something that can be printed: a sheet, a range or a chart.
    public interface IPrintable { }
}
