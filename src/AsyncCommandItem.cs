using System.Threading.Tasks;

abstract class AsyncCommandItem : UiCommandItem
{
    async private Task<UiItem> OnClickCommandAsync(UiJob job, CommandState state)
    {
        UiItem result = await AsyncBridge.RunAsync<UiItem>(job, base.ExecuteAsync(job, state));
        // Refresh waits for the command to finish and runs only when the loader check returns
        // true.
        if (await AsyncBridge.RunAsync<bool>(job, GetLoader().CheckAsync(job)))
            ((UiCommandItem)this).Refresh();
        return result;
    }

    async private Task OnToggleCommandAsync(int level, CommandState state, SheetNode node)
    {
        // Levels below 5 return without running anything or refreshing.
        if (level >= 5)
        {
            await ((UiCommandItem)this).GetRunner().RunAsync(state, node);
            Refresh();
        }
    }
}
