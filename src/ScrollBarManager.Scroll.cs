/*
 * Turns a scroll-bar event into pane scrolling and commits the scroll when it is finished. A thumb
 * drag scrolls without committing and sets the isDisposed flag. EndScroll commits only when that
 * flag is set, and it clears the flag. ThumbPosition always scrolls, then commits.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ScrollEventData = ScrollRequest;
using ScrollEventKind = ScrollAction;

internal abstract partial class ScrollBarManager
{
  private async Task OnScrollAsync(bool isAsync, Pane.PaneList host, IList<Pane> layouts, ScrollEventData scroll)
  {
    // Math.Round uses banker's rounding by default, so an amount of 12.5 becomes 12 and 13.5
    // becomes 14.
    int position = (int) Math.Round(scroll.Amount());
    switch (scroll.Action())
    {
      case ScrollEventKind.EndScroll:
        // Only a drag that set the flag in ThumbTrack is committed here, so the scroll is
        // committed once.
        if (!this.isDisposed)
          break;
        this.isDisposed = false;
        this.CommitScroll(host, layouts);
        break;
      case ScrollEventKind.ThumbPosition:
        await AsyncBridge.RunAsync<bool>(isAsync, this.ScrollToAsync(isAsync, host, layouts, RefreshMode.Absolute, false, position, true, true));
        this.isDisposed = false;
        this.CommitScroll(host, layouts);
        break;
      case ScrollEventKind.ThumbTrack:
        // The position is compared with the bar's Maximum before clamping, so ClampScrollPosition
        // knows whether the thumb went past the end.
        bool pastEnd = position > this.ScrollBars().GetBar(scrollPrimary, scrollVertical).Maximum();
        position = this.ClampScrollPosition(host, layouts, pastEnd, position);
        await AsyncBridge.RunAsync<bool>(isAsync, this.ScrollToAsync(isAsync, host, layouts, RefreshMode.Absolute, false, position, true, true));
        this.isDisposed = true;
        break;
      case ScrollEventKind.LargeDecrement:
      case ScrollEventKind.LargeIncrement:
      case ScrollEventKind.SmallDecrement:
      case ScrollEventKind.SmallIncrement:
        ScrollEventKind kind = scroll.Action();
        bool forward = kind == ScrollEventKind.SmallIncrement || kind == ScrollEventKind.LargeIncrement;
        bool byPage = kind == ScrollEventKind.LargeIncrement || kind == ScrollEventKind.LargeDecrement;
        // Arrow and page steps pass a count of 1 with a direction mode, and byPage chooses whether
        // that step is a page or a line.
        await AsyncBridge.RunAsync<bool>(isAsync, this.ScrollToAsync(isAsync, host, layouts, forward ? RefreshMode.Forward : RefreshMode.Backward, byPage, 1, true, true));
        break;
    }
  }
}
