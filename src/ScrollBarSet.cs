/// <summary>
/// The model of a window's scroll bars that the host's bar controls show: two horizontal and two
/// vertical bars (the first, primary one and the second one of a split), each with its place, whether
/// it shows and shares its side with the other, its range, steps and value; and the box beside the
/// horizontal bars.
/// </summary>
internal sealed class ScrollBarSet
{
    private readonly ScrollLayoutHost host;
    private readonly Bar[] bars = { new Bar(), new Bar(), new Bar(), new Bar() };
    private bool boxVisible;
    private PixelRect box;

    internal ScrollBarSet(ScrollLayoutHost host)
    {
        this.host = host;
    }

    internal WorkbookCloser GetCloser() { return host.Context().GetCloser(); }

    internal SheetCommandBase GetCommand() { return host.Command(); }

    internal Bar GetBar(bool primary, bool vertical) { return bars[(primary ? 0 : 2) + (vertical ? 1 : 0)]; }

    internal bool IsBoxVisible() { return boxVisible; }

    internal PixelRect GetBox() { return box; }

    /// <summary>
    /// Places a bar: whether it shows and shares its side, its left and top (with the pane edges the
    /// layouts line them up with), its width and height.
    /// </summary>
    internal void Configure(bool primary, bool vertical, bool visible, bool shared, int left, int alignLeft, int top, int alignTop, int width, int height)
    {
        GetBar(primary, vertical).Place(visible, shared, new PixelRect(left, top, width, height), alignLeft, alignTop);
    }

    /// <summary>
    /// Places the box beside the horizontal bars.
    /// </summary>
    internal void Configure(bool visible, int left, int top, int width, int height)
    {
        boxVisible = visible;
        box = new PixelRect(left, top, width, height);
    }

    /// <summary>
    /// Whether a bar shows, and so takes a range.
    /// </summary>
    internal bool Configure(bool primary, bool vertical)
    {
        return GetBar(primary, vertical).Visible();
    }

    internal void Configure(bool primary, bool vertical, int minimum, int maximum, int smallChange, int largeChange, int value)
    {
        GetBar(primary, vertical).SetRange(minimum, maximum, smallChange, largeChange, value);
    }

    internal sealed class Bar
    {
        private bool visible;
        private bool shared;
        private PixelRect bounds;
        private int alignLeft;
        private int alignTop;
        private int minimum;
        private int maximum;
        private int smallChange;
        private int largeChange;
        private int value;

        internal bool Visible() { return visible; }

        internal bool Shared() { return shared; }

        internal PixelRect Bounds() { return bounds; }

        internal int AlignLeft() { return alignLeft; }

        internal int AlignTop() { return alignTop; }

        internal int Minimum() { return minimum; }

        internal int Maximum() { return maximum; }

        internal int SmallChange() { return smallChange; }

        internal int LargeChange() { return largeChange; }

        internal int Value() { return value; }

        internal void Place(bool visible, bool shared, PixelRect bounds, int alignLeft, int alignTop)
        {
            this.visible = visible;
            this.shared = shared;
            this.bounds = bounds;
            this.alignLeft = alignLeft;
            this.alignTop = alignTop;
        }

        internal void SetRange(int minimum, int maximum, int smallChange, int largeChange, int value)
        {
            this.minimum = minimum;
            this.maximum = maximum;
            this.smallChange = smallChange;
            this.largeChange = largeChange;
            this.value = value;
        }
    }
}
