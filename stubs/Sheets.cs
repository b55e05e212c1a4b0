// Stand-in for the workbook engine, which can't be had: a worksheet's tab colour, and deleting, copying and moving worksheets (ClosedXML's sheet positions).
using ClosedXML.Excel;
using SpreadsheetGear;

namespace SpreadsheetGear
{
    // A sheet's tab; its colour is an ARGB value, 0 when it has none.
    public interface ITab
    {
        int Color { get; }
    }
}

// The worksheet is also its tab (TabImpl).
public partial class RangeAdapter : ITab
{
    public ITab Tab => this;

    int ITab.Color => Xl.TabColor.HasValue ? Argb(Xl.TabColor) : 0;

    public override void SetColor(ColorValue color)
    {
        Xl.TabColor = XLColor.FromArgb(color.ToArgb());
        book.IsModified = true;
    }

    public void Delete()
    {
        foreach (PlainSheet sheet in book.PlainSheets) if (sheet.Slot >= Xl.Position) sheet.Slot--;
        Xl.Delete();
        book.IsModified = true;
    }

    public ISheet CopyBefore(ISheet sheet) => CopyTo(sheet, false);
    public ISheet CopyAfter(ISheet sheet) => CopyTo(sheet, true);
    public ISheet MoveBefore(ISheet sheet) => MoveTo(sheet, false);
    public ISheet MoveAfter(ISheet sheet) => MoveTo(sheet, true);

    // The copy keeps this sheet's name where the workbook has no sheet of that name, else it takes the first free "Name (n)".
    RangeAdapter CopyTo(ISheet sheet, bool after)
    {
        var target = (StreamingWorkbook)sheet.Workbook;
        RangeAdapter copy = target.Adapter(Xl.CopyTo(target.Xl, target.FreeName(Name)));
        target.Place(copy, sheet, after);
        return copy;
    }

    // A sheet moved to another workbook is copied there and deleted here.
    ISheet MoveTo(ISheet sheet, bool after)
    {
        if (sheet.Workbook == book)
        {
            book.Place(this, sheet, after);
            return this;
        }
        RangeAdapter moved = CopyTo(sheet, after);
        Delete();
        return moved;
    }
}
