using System.Threading.Tasks;
using SpreadsheetGear;

/// <summary>
/// Saves one workbook to its FullName when it has changes. The operation is its own save source:
/// the workbook is taken once as the document to write.
/// </summary>
internal partial class SaveOperation : ISaveSource
{
    private readonly IWorkbook workbook;
    private readonly bool hasChanges;
    private bool taken;
    private bool written;

    internal SaveOperation(IWorkbook workbook)
    {
        this.workbook = workbook;
        hasChanges = workbook.IsModified;
    }

    private ISaveSource GetTarget() { return this; }

    SaveOperation ISaveSource.TakeDocument()
    {
        if (taken)
            return null;
        taken = true;
        return this;
    }

    internal Task WriteAsync(UiJob job)
    {
        workbook.Save();
        return Task.CompletedTask;
    }

    private void Complete(SaveOperation document)
    {
        written = document != null;
    }

    /// <summary>
    /// True when there was nothing to save or the workbook was written.
    /// </summary>
    internal bool Succeeded() { return !hasChanges || written; }
}

/// <summary>
/// Gives the document that a save writes, once.
/// </summary>
internal interface ISaveSource
{
    SaveOperation TakeDocument();
}
