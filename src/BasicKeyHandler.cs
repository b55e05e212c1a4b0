/*
 * Decides on key-down whether a key is claimed. Function and page keys take the answer of the
 * inherited handlers, Tab and Enter are always claimed, and all other keys are released.
 */
using System.Threading.Tasks;
using KeyHandler = Client;
using KeyHandlerHost = CellFormat;

abstract class BasicKeyHandler : KeyHandler
{
  internal BasicKeyHandler(KeyHandlerHost host) : base(host)
  {
  }

  internal override async Task OnKeyDownAsync(UiJob job, KeyInput args)
  {
    // This is set first so that the Tab and Enter cases, which change nothing, leave the key
    // claimed.
    args.SetHandled(true);
    switch (args.Key())
    {
      case KeyCode.F2:
      case KeyCode.F3:
      case KeyCode.F6:
      case KeyCode.F9:
      case KeyCode.F12:
        args.SetHandled(await AsyncBridge.Await(job, HandleFunctionKeyAsync(job, args)));
        break;
      case KeyCode.PageUp:
      case KeyCode.PageDown:
        args.SetHandled(await AsyncBridge.Await(job, HandlePageKeyAsync(job, args)));
        break;
      case KeyCode.Tab:
      case KeyCode.Enter:
        break;
      default:
        args.SetHandled(false);
        break;
    }
  }
}
