internal partial class ResultLoader
{
  internal async System.Threading.Tasks.Task<RenderResult> LoadAsync(
    UiJob job,
    int row,
    int column,
    bool columns,
    LoadState state)
  {
    // Index -1 and incomplete are set first, so a caller sees these values whenever CanLoad
    // rejects the request.
    state.SetIndex(-1);
    state.SetComplete(false);
    if (!this.CanLoad(row, column, columns, state))
      return null;
    int count;
    CellSpan span;
    RenderResult result;
    // columns true measures columns: the offset runs from column to the last column; false measures
    // rows from row to the last row.
    if (columns)
    {
      span = new CellSpan(this.Region().GetColumn1(), this.Region().GetColumn2());
      count = this.CornerRect().Width();
      state.SetIndex(this.CornerRect().Left());
      state.RowOffset = 0;
      state.ColumnOffset = this.Region().GetColumn2() - column;
    }
    else
    {
      span = new CellSpan(this.Region().GetRow1(), this.Region().GetRow2());
      count = this.CornerRect().Height();
      state.SetIndex(this.CornerRect().Top());
      state.RowOffset = this.Region().GetRow2() - row;
      state.ColumnOffset = 0;
    }
    // An empty corner extent yields an empty result over the span and counts as complete, without
    // entering the job or touching the device.
    if (count <= 0)
    {
      result = new RenderResult();
      result.Initialize(span, 0);
      state.SetComplete(true);
      return result;
    }
    // The device is suspended only inside the job's begin and end bracket; the finally resumes it
    // and ends the job even if Measure throws, and state is marked complete only on success.
    await AsyncBridge.Wrap(job, job.BeginAsync(UiJob.EnterMode.Outermost));
    this.GetDevice().Suspend();
    try
    {
      if (!columns)
        result = this.GetBorderStyle().RowBand().Measure(span);
      else
        result = this.GetBorderStyle().ColumnBand().Measure(span);
    }
    finally
    {
      this.GetDevice().Resume();
      await AsyncBridge.Wrap(job, job.EndAsync());
    }
    state.SetComplete(true);
    return result;
  }
}
