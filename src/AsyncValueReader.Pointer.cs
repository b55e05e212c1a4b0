/*
 * Answers a pointer hit test with its default state when that state accepts the point, and with
 * null otherwise.
 */
using ViewComponent = SheetView;

internal abstract partial class AsyncValueReader : ViewComponent
{
  internal override async System.Threading.Tasks.Task<PointerState> GetHandlerAsync(
    UiJob job,
    PointerInput point)
  {
    if (await AsyncBridge.Wrap<bool>(job, this.defaultState.AcceptsAsync(job, point)))
      return this.defaultState;
    return null;
  }
}
