/// <summary>
/// A pointer state that measures the rows or columns a touch resizes: where the measured region
/// starts in pixels, how many rows or columns it runs past the touched one, and whether the measure
/// came out complete. Until a measure it stands at -1, incomplete.
/// </summary>
internal class LoadState : PointerState
{
    private int index = -1;
    private bool complete;

    internal LoadState(GridInteraction host) : base(host)
    {
    }

    internal int RowOffset { get; set; }

    internal int ColumnOffset { get; set; }

    internal int Index() { return index; }

    internal void SetIndex(int value) { index = value; }

    internal bool IsComplete() { return complete; }

    internal void SetComplete(bool value) { complete = value; }
}
