using GridHandler = 醘;
using ViewComponent = SheetView;

internal abstract partial class AsyncValueReader : ViewComponent
{
  /// <summary>
  /// Returns the handler only when it agrees it can run in this context; otherwise null, so callers
  /// must treat null as "command not available".
  /// </summary>
  internal override async System.Threading.Tasks.Task<GridHandler> GetHandlerAsync(
    UiJob A_0,
    唶 A_1)
  {
    if (await AsyncBridge.Wrap<bool>(A_0, this.defaultState.瑭(A_0, A_1)))
      return this.defaultState;
    return (GridHandler) null;
  }
}
