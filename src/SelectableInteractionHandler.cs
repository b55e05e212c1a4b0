/*
 * Resolves pointer elements by resolving them on the model's sheet and selecting them in the
 * model, and always reports that it can handle an element. ResolveElement tries the sheet first,
 * asks the controller to confirm, and then resolves and selects through the model before it
 * retries the sheet. ResolveFallback and NotifyChanged keep the model's selection in line with
 * unhandled input.
 */
using System.Threading.Tasks;
using System;
using InteractionHandler = ShapeTarget;

internal abstract class SelectableInteractionHandler : ModelInteractionHandler
{
	internal SelectableInteractionHandler(ViewHost view, DocumentModel model)
		: base(view, model)
	{
	}

	internal override bool CanResolve
	{
		get
		{
			return true;
		}
	}

	internal override HitBehavior GetHitBehavior(PointerInput element)
	{
		return HitBehavior.Default;
	}

	internal override Task<bool> CanHandleAsync(UiJob job, PointerInput element)
	{
		return AsyncBridge.FromResult(true);
	}

	internal override async Task<InteractionHandler> ResolveElement(UiJob job, PointerInput element)
	{
		InteractionHandler result = await AsyncBridge.WrapResult(job, base.ResolveElement(job, element));
		ElementInfo info = this.GetElementInfo(job);
		// Without element info, or when neither opening the explorer nor selecting is enabled, the
		// base result is returned unchanged.
		if (info is null || !this.OpensExplorer() && !this.SelectsElement())
		{
			return result;
		}
		Tuple<bool, InteractionHandler> outcome = await AsyncBridge.WrapResult(job, this.Sheet.TryResolveAsync(job, info, element, null, false));
		result = outcome.Item2;
		if (outcome.Item1)
		{
			// A successful first attempt, with no handler and a false flag, ends resolution early.
			return result;
		}
		if (!await AsyncBridge.WrapResult(job, this.GetController().ConfirmAsync(job, default)))
		{
			// If the controller declines, the result of the failed first attempt is returned.
			return result;
		}
		// Elements with ClickCount 2 are never resolved or selected. They can only open the chart explorer,
		// and only when the options also allow it.
		if (element.ClickCount == 2)
		{
			if (this.OpensExplorer() && this.GetOptions().AllowChartExplorer)
			{
				this.OpenPanel(UiUtility.ChartExplorerName);
			}
			return result;
		}
		ResolveScope scope = ResolveScope.Local;
		ResolveMode mode = ResolveMode.Update;
		ResolveOptions options = ResolveOptions.All;
		// The element is resolved locally at its pixel position, in update mode with all options,
		// and the sheet attempt is then repeated with this handler and a true flag.
		await AsyncBridge.WrapResult(job, this.Model.ResolveAsync(job, info, element.PixelX, element.PixelY, scope, mode, options));
		if (this.SelectsElement())
		{
			await AsyncBridge.WrapResult(job, this.Model.SelectAsync(job, info));
		}
		outcome = await AsyncBridge.WrapResult(job, this.Sheet.TryResolveAsync(job, info, element, this, true));
		result = outcome.Item2;
		return result;
	}

	internal override async Task<InteractionHandler> ResolveFallback(UiJob job, PointerInput element)
	{
		InteractionHandler result = await AsyncBridge.WrapResult(job, base.ResolveFallback(job, element));
		ElementInfo info = this.GetElementInfo(job);
		if (info is null)
		{
			// When there is no info, the null info is passed on as the selection.
			await AsyncBridge.Wrap(job, this.Model.SetSelectionAsync(job, info));
		}
		else if (await AsyncBridge.WrapResult(job, this.Model.SelectAsync(job, info)))
		{
			element.Handled = true;
		}
		return result;
	}

	internal override async Task NotifyChanged(UiJob job, bool handled)
	{
		if (!handled)
		{
			// Input that was not handled sets the model's selection to null.
			await AsyncBridge.Wrap(job, this.Model.SetSelectionAsync(job, null));
		}
	}
}
