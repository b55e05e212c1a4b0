using System.Threading.Tasks;
using System;

internal abstract partial class AxisController
{
	internal async Task ApplyItems(ItemsRequest request, UiJob job, ItemsContext context)
	{
		// Only completed requests on a focused view are processed; anything else returns without
		// marking the request handled.
		if (request.GetStage() != RequestStage.Completed || !this.GetView().IsFocused())
		{
			return;
		}
		bool pending = true;
		// Items are tried only while Pending; otherwise pending stays true and the axis is reset
		// below.
		if (this.GetState() == AxisState.Pending)
		{
			await AsyncBridge.Wrap(job, ((CellFormat)this.format).RefreshAsync(job));
			bool strict = true;
			// Up to two passes. The first needs an item both visible and enabled, the second
			// accepts either one. The first match is applied and the search stops.
			while (true)
			{
				for (int i = 0; i < ((UiCollections.UIList<AxisItem>)this.GetLayout().GetItems()).Count; i++)
				{
					AxisItem item = ((UiCollections.UIList<AxisItem>)this.GetLayout().GetItems())[i];
					bool visible = item.IsVisible();
					bool enabled = item.IsEnabled();
					if (strict ? visible & enabled : visible | enabled)
					{
						await AsyncBridge.Wrap(job, item.ApplyAsync(job, this));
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
			request.SetHandled(true);
		}
		// No item was applied, so the axis and primary item are reset, both flags cleared, and the
		// state marked Applied.
		if (pending)
		{
			this.OnReset();
			this.GetPrimaryItem().Reset();
			this.IsBusy = this.IsClosed = false;
			this.SetState(AxisState.Applied);
		}
		else
		{
			this.HandleDefault(context, request);
		}
	}

	internal async Task RefreshAxes(ScrollRequest request, UiJob job)
	{
		if (request.GetStage() != RequestStage.Completed || !this.GetView().IsFocused())
		{
			return;
		}
		// Sets Pending so that the next ApplyItems tries the items.
		this.SetState(AxisState.Pending);
		var delta = request.GetDelta();
		await AsyncBridge.Wrap(job, ((CellFormat)this.format).RefreshAsync(job));
		AxisItem item = this.GetPrimaryItem();
		// Offsets along an axis the primary item lacks are zeroed.
		float dx = item.HasHorizontal() ? delta.Offset.GetX() : 0f;
		float dy = item.HasVertical() ? delta.Offset.GetY() : 0f;
		float zoom = delta.Zoom;
		bool changed = false;
		// The flags latch: once true they stay set until ApplyItems clears them, and changed is
		// true only when one turns on here.
		if (!this.IsBusy)
		{
			this.IsBusy = dx != 0f;
			changed |= this.IsBusy;
		}
		if (!this.IsClosed)
		{
			this.IsClosed = dy != 0f;
			changed |= this.IsClosed;
		}
		if (await item.ScrollAsync(job, dx, dy, zoom, this) && request.IsRepeatable())
		{
			request.Repeat();
		}
		this.format.Invalidate(changed);
		request.SetHandled(true);
	}

	internal async Task Reset(ResetRequest request, UiJob job)
	{
		if (request.GetStage() != RequestStage.Completed || !this.GetView().IsFocused())
		{
			return;
		}
		this.OnReset();
		this.SetState(AxisState.Reset);
		request.SetHandled(true);
		await AsyncBridge.Wrap(job, ((CellFormat)this.format).RefreshAsync(job));
	}
}
