using System.Threading.Tasks;
using UiCommandItem = DocumentCommandItem;

abstract class AsyncCommandItem : UiCommandItem
{
    internal AsyncCommandItem(GridInteraction host, Document document) : base(host, document)
    {
    }

    /// <summary>
    /// A press runs the click handler, and the ticks of the host's timer while it is held the toggle
    /// handler, with the pane under the pointer.
    /// </summary>
    internal override Task<PointerState> PressAsync(UiJob job, PointerInput state) => OnClickCommandAsync(job, state);

    internal override Task TickAsync(UiJob job, PointerInput state, int ticks) => OnToggleCommandAsync(ticks, state, Parent);

    async private Task<PointerState> OnClickCommandAsync(UiJob job, PointerInput state)
    {
        PointerState result = await AsyncBridge.RunAsync<PointerState>(job, base.PressAsync(job, state));
        // Refresh waits for the command to finish and runs only when the loader check returns
        // true.
        if (await AsyncBridge.RunAsync<bool>(job, Loader.CheckAsync(job)))
            this.Refresh();
        return result;
    }

    async private Task OnToggleCommandAsync(int level, PointerInput state, Pane node)
    {
        // Levels below 5 return without running anything or refreshing.
        if (level >= 5)
        {
            await this.GetRunner().RunAsync(state, node);
            Refresh();
        }
    }
}
