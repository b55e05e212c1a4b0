// Stand-in for the workbook engine, which can't be had: the outline (grouped rows and columns, their detail
// shown or hidden), over ClosedXML's outline levels.
using System.Linq;
using ClosedXML.Excel;
using SpreadsheetGear;

namespace SpreadsheetGear
{
    public partial interface IRange
    {
        void Group();
        void Ungroup();
        bool ShowDetail { get; set; }
        void ClearOutline();
    }
}

public partial class RangeAdapter
{
    public sealed partial class AreaCursor
    {
        // Entire columns group columns; anything else groups its rows.
        public void Group() => Outline(rows => rows.Group(), columns => columns.Group());
        public void Ungroup() => Outline(rows => rows.Ungroup(), columns => columns.Ungroup());

        // Whether the grouped rows (or columns) are shown.
        public bool ShowDetail
        {
            get => ByColumns ? !sheet.Xl.Column(Column + 1).IsHidden : !sheet.Xl.Row(Row + 1).IsHidden;
            set
            {
                if (value) Outline(rows => rows.Expand(), columns => columns.Expand());
                else Outline(rows => rows.Collapse(), columns => columns.Collapse());
            }
        }

        // Takes every row and column of the range (within what the sheet uses) out of its groups.
        public void ClearOutline()
        {
            foreach (CellRange a in Areas)
            {
                foreach (IXLRow row in sheet.Xl.Rows().Where(r => r.RowNumber() > a.GetRow1() && r.RowNumber() <= a.GetRow2() + 1 && r.OutlineLevel > 0).ToList())
                    row.Ungroup(true);
                foreach (IXLColumn column in sheet.Xl.Columns().Where(c => c.ColumnNumber() > a.GetColumn1() && c.ColumnNumber() <= a.GetColumn2() + 1 && c.OutlineLevel > 0).ToList())
                    column.Ungroup(true);
            }
            Touch();
        }

        void Outline(System.Action<IXLRows> rows, System.Action<IXLColumns> columns)
        {
            CheckEditing();
            foreach (CellRange a in Areas)
                if (ByColumns) columns(sheet.Xl.Columns(a.GetColumn1() + 1, a.GetColumn2() + 1));
                else rows(sheet.Xl.Rows(a.GetRow1() + 1, a.GetRow2() + 1));
            Touch();
        }
    }
}
