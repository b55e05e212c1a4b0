/// <summary>
/// The pixels of each row or column of a span, as a measure found them.
/// </summary>
internal sealed class RenderResult
{
    private CellSpan span;
    private int[] sizes = new int[0];

    /// <summary>
    /// Starts the result over a span with every size the same.
    /// </summary>
    internal void Initialize(CellSpan span, int size)
    {
        this.span = span;
        sizes = new int[span.Count()];
        System.Array.Fill(sizes, size);
    }

    internal int[] Sizes() { return sizes; }

    internal void Set(int index, int size) { sizes[index - span.First()] = size; }
}

/// <summary>
/// A span of rows or columns, first and last included.
/// </summary>
internal struct CellSpan
{
    private readonly int first;
    private readonly int last;

    internal CellSpan(int first, int last)
    {
        this.first = first;
        this.last = last;
    }

    internal int First() { return first; }

    internal int Last() { return last; }

    internal int Count() { return last - first + 1; }
}
