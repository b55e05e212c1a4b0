using System.Threading.Tasks;

// The steps of the keys while shapes are selected that begin and end the editing of a shape's text.
// They call the text editor of the in-cell editing (EditController with its shape text session) and
// stay out of the build until it comes in.
internal abstract partial class 譴
{
	/// <summary>
	/// Runs the first step and, when the first item allows it, the second step.
	/// </summary>
	internal async Task ConditionalRunAsync(AsyncContext context)
	{
		// The first step is awaited before the condition is read, so the check sees the state
		// after that step has run.
		await AsyncBridge.鲁<bool>(context, 鼐().鴄(context));
		if (腍.ꀖ(鯾()[0]))
		{
			await AsyncBridge.鴄(context, 鲁(context));
		}
	}

	/// <summary>
	/// Runs one of two navigation steps, depending on the current state.
	/// </summary>
	internal async Task<bool> NavigateAsync(AsyncContext context)
	{
		if (鼐().侕())
		{
			await AsyncBridge.鴄(context, 鯾(context));
		}
		else
		{
			await AsyncBridge.鴄(context, 鲁(context));
		}
		return true;
	}
}
