/*
 * Exposes a view's active workbook, sheet, worksheet and cell, its range and shape selections, its
 * text and editing state, and calls for activation and disposal.
 */
using SpreadsheetGear;
using SpreadsheetGear.Shapes;

internal interface IWorkbookViewContext
{
	IRange ActiveCell { get; }
	ISheet ActiveSheet { get; }
	IWorkbook ActiveWorkbook { get; }
	IWorksheet ActiveWorksheet { get; }
	IRange RangeSelection { get; }
	IShapeRange ShapeSelection { get; }
	string Text { get; set; }
	bool IsEditing { get; }

	void Activate();
	void Deactivate();
	void Dispose();
}
