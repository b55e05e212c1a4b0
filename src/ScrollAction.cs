/// <summary>
/// What a scroll bar reports: a step or a page either way, the thumb dragged or dropped, the end of
/// the scroll.
/// </summary>
internal enum ScrollAction
{
    SmallDecrement, SmallIncrement, LargeDecrement, LargeIncrement, ThumbPosition, ThumbTrack, EndScroll
}
