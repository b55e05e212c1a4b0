using EditState = InvalidationState.EditState;

internal abstract partial class SheetCommandBase
{
  /// <summary>
  /// Does nothing unless an edit is pending; the pending flag is cleared only after the workbook
  /// has applied it, so a failed apply leaves it set.
  /// </summary>
  protected virtual async System.Threading.Tasks.Task ApplyEditAsync(UiJob A_0)
  {
    if (!this.GetOptions().HasPendingEdit())
      return;
    await AsyncBridge.Wrap(A_0, this.GetWorkbook().ApplyPendingAsync(A_0));
    this.GetOptions().Clear(EditState.Applied);
  }

  private async System.Threading.Tasks.Task RunEditSequenceAsync(UiJob A_0)
  {
    // Runs only in selection-only mode, and always leaves that mode afterwards.
    if (!this.IsSelectionOnly())
      return;
    if (this.GetWorkbookTarget() != null)
    {
      // With ranges present, the first range becomes the selection; with none, the selection is
      // cleared. Both pass SelectionChange.None so no change event is raised here.
      if (this.GetWorkbookTarget().HasRanges())
        await AsyncBridge.Wrap(A_0, this.GetWorkbookTarget().SelectAsync(A_0, this.GetWorkbookTarget().Ranges()[0], SelectionChange.None));
      else
        await AsyncBridge.Wrap(A_0, this.GetWorkbookTarget().ClearAsync(A_0, SelectionChange.None));
    }
    this.ClearSelectionOnly();
  }

  internal async System.Threading.Tasks.Task<bool> CheckFlagAsync(
    UiJob A_0,
    System.Threading.CancellationToken A_1,
    bool A_2)
  {
    bool result = await AsyncBridge.Wrap<bool>(A_0, this.GetContext().ConfirmAsync(A_0, A_1));
    // The full-change event is raised only when confirmation succeeded and the caller asked for
    // it.
    if (result && A_2)
      this.RaiseChanged(SelectionChange.Full);
    return result;
  }

  internal async System.Threading.Tasks.Task CommitChangesAsync(
    UiJob A_0,
    SheetChange A_1,
    ChangeSet.Entry A_2,
    bool A_3)
  {
    // Begin and End bracket the whole commit. A throw from ApplyAsync still runs the index map
    // clear, AfterCommit and End.
    A_0.Batch().Begin();
    this.BeforeCommit(A_1);
    try
    {
      // The index map is built from the change and entry, handed to the target, then cleared
      // once the apply has finished, so it holds data only during one commit.
      this.indexMap.Build(A_1, A_2);
      this.GetActiveTarget().Attach(this.indexMap);
      await AsyncBridge.Wrap(A_0, this.GetActiveTarget().ApplyAsync(A_0, this.indexMap, A_3));
    }
    finally
    {
      this.indexMap.Clear();
      this.AfterCommit(A_1);
      A_0.Batch().End();
    }
  }
}
