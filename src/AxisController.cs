/*
 * Handles completed interaction requests for an axis view, and only while that view is focused.
 * RefreshAxes puts the controller in the Pending state and scrolls the primary item. ApplyItems
 * then acts only on that Pending state: it applies a matching layout item, or it resets to
 * Applied. Reset clears the controller to the Reset state. All three handlers share the state plus
 * the IsBusy and IsClosed flags, and all three refresh through the server.
 */
using System.Threading.Tasks;
using System;
using AxisState = HandlerState;
using ItemsRequest = ItemsArgs;
using ResetRequest = ResetArgs;

internal abstract partial class AxisController
{
	internal async Task ApplyItems(ItemsRequest request, UiJob job, object context)
	{
		if (request.GetStage() != RequestStage.Completed || !this.get_View().IsFocused())
		{
			return;
		}
		bool pending = true;
		if (this.get_State() == AxisState.Pending)
		{
			await AsyncBridge.Wrap(job, this.server.RefreshAsync(job));
			bool strict = true;
			// The first pass accepts only an item that is both visible and enabled. If none
			// matches, the second pass accepts an item that is either one, and then the loop
			// stops.
			while (true)
			{
				for (int i = 0; i < this.GetLayout().GetItems().Count; i++)
				{
					AxisItem item = this.GetLayout().GetItems()[i];
					bool visible = item.IsVisible();
					bool enabled = item.IsEnabled();
					if (strict ? visible & enabled : visible | enabled)
					{
						await AsyncBridge.Wrap(job, item.ApplyAsync(job, this));
						// The first match is applied and clears pending. This skips the reset
						// below.
						pending = false;
						break;
					}
				}
				if (!pending || !strict)
				{
					break;
				}
				strict = false;
			}
			request.set_Handled(true);
		}
		// This branch also runs when the state was not Pending, and such requests are not marked
		// handled.
		if (pending)
		{
			this.OnReset();
			this.GetPrimaryItem().Reset();
			this.set_IsBusy(false); this.set_IsClosed(false);
			this.set_State(AxisState.Applied);
		}
		else
		{
			this.OnApplyItems(context, request);
		}
	}

	internal async Task RefreshAxes(AxesArgs request, UiJob job)
	{
		if (request.GetStage() != RequestStage.Completed || !this.get_View().IsFocused())
		{
			return;
		}
		this.set_State(AxisState.Pending);
		var delta = request.GetDelta();
		await AsyncBridge.Wrap(job, this.server.RefreshAsync(job));
		AxisItem item = this.GetPrimaryItem();
		float dx = item.HasHorizontal() ? delta.Offset.GetX() : 0f;
		float dy = item.HasVertical() ? delta.Offset.GetY() : 0f;
		float zoom = delta.Zoom;
		bool changed = false;
		// Each flag latches: it is set only while it is false, so changed is true only when a flag
		// newly turns on. For example, dx=3 sets IsBusy and changed, but a later dx=0 leaves
		// IsBusy set and changed false.
		if (!this.get_IsBusy())
		{
			this.set_IsBusy(dx != 0f);
			changed |= this.get_IsBusy();
		}
		if (!this.get_IsClosed())
		{
			this.set_IsClosed(dy != 0f);
			changed |= this.get_IsClosed();
		}
		if (await item.ScrollAsync(job, dx, dy, zoom, this) && request.IsRepeatable())
		{
			request.Repeat();
		}
		this.server.Invalidate(changed);
		request.set_Handled(true);
	}

	internal async Task Reset(ResetRequest request, UiJob job)
	{
		if (request.GetStage() != RequestStage.Completed || !this.get_View().IsFocused())
		{
			return;
		}
		// The request is marked handled before the refresh is awaited.
		this.OnReset();
		this.set_State(AxisState.Reset);
		request.set_Handled(true);
		await AsyncBridge.Wrap(job, this.server.RefreshAsync(job));
	}
}
