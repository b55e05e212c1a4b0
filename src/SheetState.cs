using System.Threading.Tasks;
using SpreadsheetGear;
using EditTarget = 唶;

/// <summary>
/// The state of the shapes and selection of a sheet's view: whether its shapes are cached, whether
/// an edit holds them, what is selected, and the values and providers under a position.
/// ShapeEditorBase (not yet in the build) is its body; HasShapeCache and HasStateChange are there.
/// </summary>
internal abstract class SheetState
{
    internal abstract bool HasStateChange();

    internal abstract bool HasShapeCache();

    internal abstract bool IsChartSelected();

    internal abstract SelectionInfo GetSelectionInfo();

    internal abstract void Update();

    internal abstract Task<ResolvedValue> ResolveAsync(UiJob job, int position, IWorkbook workbook);

    internal abstract Task<ResolvedValue> ResolveAsync(IWorkbook workbook);

    internal abstract Task<ShapeTarget> FindProviderAsync(UiJob job, int position, IWorkbook workbook, EditTarget state, int offsetX, int offsetY);
}
