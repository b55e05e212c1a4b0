// Stand-in for the workbook engine, which can't be had: the references that a move of cells (cut and paste) takes along.
using System;
using ClosedXML.Excel;
using ClosedXML.Parser;

// A reference that lies wholly inside the moved cells points where they went, on the sheet they went to; any other
// reference stays. The moved cells' own formulas keep pointing at what they pointed at, from the target sheet.
internal sealed class MovedReferences : CopyVisitor
{
    readonly string sheet, target;
    readonly CellRange area;
    readonly int rows, columns;
    readonly bool own;

    MovedReferences(string sheet, CellRange area, string target, int rows, int columns, bool own)
    {
        this.sheet = sheet;
        this.area = area;
        this.target = target;
        this.rows = rows;
        this.columns = columns;
        this.own = own;
    }

    // Mends every formula of the workbook outside the area just before its cells move to the target sheet, rows and columns on.
    internal static MovedReferences Mend(IXLWorksheet worksheet, CellRange area, IXLWorksheet target, int rows, int columns)
    {
        var moved = new MovedReferences(worksheet.Name, area, target.Name, rows, columns, true);
        DeletedReferences.Rewrite(worksheet.Workbook, new MovedReferences(worksheet.Name, area, target.Name, rows, columns, false),
            cell => cell.Worksheet != worksheet || !area.Contains(cell.Address.RowNumber - 1, cell.Address.ColumnNumber - 1));
        return moved;
    }

    // The formula of a moved cell (at its place before the move) as it reads where the cell went.
    internal string Follow(IXLCell cell) => FormulaConverter.ModifyA1(cell.FormulaA1, sheet, cell.Address.RowNumber, cell.Address.ColumnNumber, this);

    public override TransformedSymbol Reference(ModContext ctx, SymbolRange range, ReferenceArea reference) =>
        !Inside(ctx.Sheet, reference) ? (own && !Same(ctx.Sheet, target) ? base.SheetReference(ctx, range, ctx.Sheet, reference) : base.Reference(ctx, range, reference))
        : own || Same(ctx.Sheet, target) ? base.Reference(ctx, range, Moved(reference)) : base.SheetReference(ctx, range, target, Moved(reference));

    public override TransformedSymbol SheetReference(ModContext ctx, SymbolRange range, string sheetName, ReferenceArea reference) =>
        Inside(sheetName, reference) ? base.SheetReference(ctx, range, target, Moved(reference)) : base.SheetReference(ctx, range, sheetName, reference);

    // Whole rows and columns do not move with a block of cells.
    bool Inside(string sheetName, ReferenceArea reference) =>
        Same(sheetName, sheet) && reference.First.RowType != ReferenceAxisType.None && reference.First.ColumnType != ReferenceAxisType.None
        && area.Contains(reference.First.RowValue - 1, reference.First.ColumnValue - 1) && area.Contains(reference.Second.RowValue - 1, reference.Second.ColumnValue - 1);

    static bool Same(string one, string other) => string.Equals(one, other, StringComparison.OrdinalIgnoreCase);

    ReferenceArea Moved(ReferenceArea reference) => new ReferenceArea(Move(reference.First), Move(reference.Second));

    ClosedXML.Parser.RowCol Move(ClosedXML.Parser.RowCol end) =>
        new ClosedXML.Parser.RowCol(end.RowType, end.RowValue + rows, end.ColumnType, end.ColumnValue + columns, end.Style);
}
