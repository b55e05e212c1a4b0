/// <summary>
/// The base of the views that show a worksheet's cells.
/// </summary>
internal abstract class WorksheetTarget : SheetView
{
    protected WorksheetTarget(SheetCommandBase host) : base(host)
    {
    }
}
