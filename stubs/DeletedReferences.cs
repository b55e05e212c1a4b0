// Stand-in for the workbook engine, which can't be had: the references a delete with shift cuts into.
using System;
using System.Linq;
using ClosedXML.Excel;
using ClosedXML.Parser;

// ClosedXML moves every end of a reference at or past the deleted cells by their count, so before it shifts, an end
// inside them is put where that move leaves it right: a first end just past them, a last end just before them.
// A reference wholly inside them becomes #REF!. References that only partly cross the shifted cells stay.
internal sealed class DeletedReferences : CopyVisitor
{
    readonly string sheet;
    readonly CellRange area;
    readonly bool vertical;

    internal DeletedReferences(string sheet, CellRange area, bool vertical)
    {
        this.sheet = sheet;
        this.area = area;
        this.vertical = vertical;
    }

    // Mends every formula of the workbook just before ClosedXML deletes the area of the sheet.
    internal static void Mend(IXLWorksheet worksheet, CellRange area, bool vertical) =>
        Rewrite(worksheet.Workbook, new DeletedReferences(worksheet.Name, area, vertical), cell => true);

    // Passes every formula of the workbook in the cells kept through the references' visitor.
    internal static void Rewrite(IXLWorkbook book, CopyVisitor references, Func<IXLCell, bool> kept)
    {
        foreach (IXLCell cell in book.Worksheets.SelectMany(w => w.CellsUsed(XLCellsUsedOptions.Contents)).Where(c => c.HasFormula && kept(c)).ToList())
        {
            string formula = FormulaConverter.ModifyA1(cell.FormulaA1, cell.Worksheet.Name, cell.Address.RowNumber, cell.Address.ColumnNumber, references);
            if (formula != cell.FormulaA1) cell.FormulaA1 = formula;
        }
    }

    public override TransformedSymbol Reference(ModContext ctx, SymbolRange range, ReferenceArea reference) =>
        Shrink(ctx.Sheet, reference, out ReferenceArea kept) ? base.Reference(ctx, range, kept) : TransformedSymbol.ToText(ctx.Formula, range, "#REF!");

    public override TransformedSymbol SheetReference(ModContext ctx, SymbolRange range, string sheetName, ReferenceArea reference) =>
        Shrink(sheetName, reference, out ReferenceArea kept) ? base.SheetReference(ctx, range, sheetName, kept) : TransformedSymbol.ToText(ctx.Formula, range, "#REF!");

    // False when the reference lies wholly inside the deleted cells.
    bool Shrink(string sheetName, ReferenceArea reference, out ReferenceArea kept)
    {
        kept = reference;
        ClosedXML.Parser.RowCol first = reference.First, last = reference.Second;
        ReferenceAxisType along = vertical ? first.RowType : first.ColumnType, across = vertical ? first.ColumnType : first.RowType;
        int from = (vertical ? area.GetRow1() : area.GetColumn1()) + 1, to = (vertical ? area.GetRow2() : area.GetColumn2()) + 1;
        int acrossFrom = (vertical ? area.GetColumn1() : area.GetRow1()) + 1, acrossTo = (vertical ? area.GetColumn2() : area.GetRow2()) + 1;
        bool within = across == ReferenceAxisType.None
            ? (vertical ? area.IsEntireRows : area.IsEntireColumns)
            : Across(first) >= acrossFrom && Across(last) <= acrossTo;
        if (!string.Equals(sheetName, sheet, StringComparison.OrdinalIgnoreCase) || along == ReferenceAxisType.None || !within) return true;
        bool firstIn = Along(first) >= from && Along(first) <= to, lastIn = Along(last) >= from && Along(last) <= to;
        if (firstIn && lastIn) return false;
        kept = new ReferenceArea(firstIn ? Move(first, to + 1) : first, lastIn ? Move(last, from - 1) : last);
        return true;
    }

    int Along(ClosedXML.Parser.RowCol end) => vertical ? end.RowValue : end.ColumnValue;
    int Across(ClosedXML.Parser.RowCol end) => vertical ? end.ColumnValue : end.RowValue;
    ClosedXML.Parser.RowCol Move(ClosedXML.Parser.RowCol end, int to) => vertical
        ? new ClosedXML.Parser.RowCol(end.RowType, to, end.ColumnType, end.ColumnValue, end.Style)
        : new ClosedXML.Parser.RowCol(end.RowType, end.RowValue, end.ColumnType, to, end.Style);
}
