using System.Collections.Generic;
using System.Threading.Tasks;
using SpreadsheetGear;

/// <summary>
/// A view of a workbook that holds ranges to select from.
/// </summary>
internal abstract class Document : SheetView
{
    protected Document(SheetCommandBase host) : base(host)
    {
    }

    internal abstract bool HasRanges();

    internal abstract IList<IRange> Ranges();

    internal abstract Task SelectAsync(UiJob job, IRange range, SelectionChange change);

    internal abstract Task ClearAsync(UiJob job, SelectionChange change);
}

/// <summary>
/// How much of the selection a change raises as changed.
/// </summary>
internal enum SelectionChange { None, Full }
