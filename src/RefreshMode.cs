/// <summary>
/// How a scroll amount is meant: a position to go to, or a step forward or backward.
/// </summary>
internal enum RefreshMode { Absolute, Forward, Backward, Next = Forward, Previous = Backward }
