using GridHandler = 醘;

internal partial class ResultLoader
{
  internal async System.Threading.Tasks.Task<RenderResult> LoadAsync(
    UiJob A_0,
    int A_1,
    int A_2,
    bool A_3,
    LoadState A_4)
  {
    // Index -1 and incomplete are the reported state whenever loading is refused (null result).
    A_4.SetIndex(-1);
    A_4.SetComplete(false);
    RenderResult result = (RenderResult) null;
    if (!this.CanLoad(A_1, A_2, A_3, (GridHandler) A_4))
      return result;
    int count;
    CellSpan span;
    // A_3 true measures columns: the offset runs from A_2 to the last column; false measures rows
    // from A_1 to the last row.
    if (A_3)
    {
      span = new CellSpan(this.Region().GetColumn1(), this.Region().GetColumn2());
      count = this.CornerRect().Width();
      A_4.SetIndex(this.CornerRect().Left());
      A_4.RowOffset = 0;
      A_4.ColumnOffset = this.Region().GetColumn2() - A_2;
    }
    else
    {
      span = new CellSpan(this.Region().GetRow1(), this.Region().GetRow2());
      count = this.CornerRect().Height();
      A_4.SetIndex(this.CornerRect().Top());
      A_4.RowOffset = this.Region().GetRow2() - A_1;
      A_4.ColumnOffset = 0;
    }
    // An empty corner rectangle yields an empty, complete result without entering a job or
    // suspending the device.
    if (count <= 0)
    {
      result = new RenderResult();
      result.Initialize(span, 0);
      A_4.SetComplete(true);
      return result;
    }
    // The device is suspended only inside the outermost job scope; Resume and EndAsync run in
    // finally so a measuring failure still restores both.
    await AsyncBridge.Wrap(A_0, A_0.BeginAsync(UiJob.EnterMode.Outermost));
    this.GetDevice().Suspend();
    try
    {
      if (!A_3)
        result = this.GetBorderStyle().RowBand().Measure(span);
      else
        result = this.GetBorderStyle().ColumnBand().Measure(span);
    }
    finally
    {
      this.GetDevice().Resume();
      await AsyncBridge.Wrap(A_0, A_0.EndAsync());
    }
    A_4.SetComplete(true);
    return result;
  }
}
