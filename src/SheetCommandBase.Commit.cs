internal abstract partial class SheetCommandBase
{
  protected virtual async System.Threading.Tasks.Task ApplyEditAsync(UiJob job)
  {
    // Returns without touching the workbook when no edit is pending, and the Applied state is
    // cleared only after the workbook has finished applying.
    if (!this.GetOptions().HasPendingEdit())
      return;
    await AsyncBridge.Wrap(job, this.GetWorkbook().ApplyPendingAsync(job));
    this.GetOptions().Clear(InvalidationState.EditState.Applied);
  }

  private async System.Threading.Tasks.Task RunEditSequenceAsync(UiJob job)
  {
    // Only in selection-only mode: the workbook target, if there is one, selects its first range
    // or clears, and the mode is then cleared even when there is no target.
    if (!this.IsSelectionOnly())
      return;
    if (this.GetWorkbookTarget() != null)
    {
      if (this.GetWorkbookTarget().HasRanges())
        await AsyncBridge.Wrap(job, this.GetWorkbookTarget().SelectAsync(job, this.GetWorkbookTarget().Ranges()[0], SelectionChange.None));
      else
        await AsyncBridge.Wrap(job, this.GetWorkbookTarget().ClearAsync(job, SelectionChange.None));
    }
    this.ClearSelectionOnly();
  }

  internal async System.Threading.Tasks.Task<bool> CheckFlagAsync(
    UiJob job,
    System.Threading.CancellationToken cancellationToken,
    bool raiseChanged)
  {
    bool result = await AsyncBridge.Wrap<bool>(job, this.GetContext().ConfirmAsync(job, cancellationToken));
    // The Full change is raised only when confirmation succeeded and the caller asked for it.
    if (result && raiseChanged)
      this.RaiseChanged(SelectionChange.Full);
    return result;
  }

  internal async System.Threading.Tasks.Task CommitChangesAsync(
    UiJob job,
    SheetChange change,
    ChangeSet.Entry entry,
    bool relayout)
  {
    // Begin and End bracket the whole commit. A throw from ApplyAsync still runs the index map
    // clear, AfterCommit and End.
    job.Batch().Begin();
    this.BeforeCommit(change);
    try
    {
      // The index map is built from the change and the entry and attached to the active target
      // before ApplyAsync uses it.
      this.indexMap.Build(change, entry);
      this.GetActiveTarget().Attach(this.indexMap);
      await AsyncBridge.Wrap(job, this.GetActiveTarget().ApplyAsync(job, this.indexMap, relayout));
    }
    finally
    {
      this.indexMap.Clear();
      this.AfterCommit(change);
      job.Batch().End();
    }
  }
}
