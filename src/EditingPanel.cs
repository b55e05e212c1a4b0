/// <summary>
/// The editing panel of a window: a GridSelection whose layout area and panel a splitter divides.
/// The primary handle is the divider, which a drag moves; the secondary handle is the edge under
/// the panel's header. The pointer's handlers are the splitter's drag states: the active one, and
/// the guarded one that takes only confirming presses.
/// </summary>
internal sealed class EditingPanel : GridSelection
{
    private readonly PrimaryHandle primary;
    private readonly SecondaryHandle secondary;
    private readonly Zone zone;

    internal EditingPanel(CellFormat window) : base(window)
    {
        primary = new PrimaryHandle(this);
        secondary = new SecondaryHandle(this);
        zone = new Zone(this);
    }

    internal PrimaryHandle GetPrimaryHandle() { return primary; }

    internal SecondaryHandle GetSecondaryHandle() { return secondary; }

    internal override IHandle HandleZone() { return zone; }

    internal override PointerState CreateHandler(bool active)
    {
        GridInteraction host = Owner().GetInteraction();
        return active ? new DragState(host) : new GuardedState(host);
    }

    /// <summary>
    /// The divider is drawn over the panel while it is edited, in the accent colour while the
    /// pointer is over it.
    /// </summary>
    internal override void Paint(Canvas canvas)
    {
        base.Paint(canvas);
        if (IsEditing() && primary.IsHot())
            canvas.FillRectangle(primary.Bounds(), canvas.GetAccentBrush((AccentColor)5));
    }

    private int Divider() { return Layout().Bounds().Right(); }

    internal sealed class PrimaryHandle
    {
        private readonly EditingPanel owner;
        private bool hot;

        internal PrimaryHandle(EditingPanel owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// The divider and three pixels on each side of it, down the frame.
        /// </summary>
        internal PixelRect Bounds()
        {
            PixelRect frame = owner.GetSelectionRect();
            return new PixelRect(owner.Divider() - 3, frame.Top(), 7, frame.Height());
        }

        internal bool IsHot() { return hot; }

        internal bool Contains(int x, int y) { return Bounds().Contains(x, y); }

        /// <summary>
        /// Moves the divider to a point, within the frame.
        /// </summary>
        internal void MoveTo(int x, int y)
        {
            PixelRect frame = owner.GetSelectionRect();
            owner.Layout().SetWidth(System.Math.Clamp(x - frame.Left(), 0, frame.Width()));
            owner.ResetLayout();
            owner.Invalidate();
        }

        /// <summary>
        /// The handle is hot while the pointer is over it (UpdateHot at a point), and no longer after ClearHot().
        /// </summary>
        internal void UpdateHot(int x, int y) { SetHot(Contains(x, y)); }

        internal void ClearHot() { SetHot(false); }

        private void SetHot(bool value)
        {
            if (hot != value)
                owner.Invalidate();
            hot = value;
        }
    }

    internal sealed class SecondaryHandle
    {
        private readonly EditingPanel owner;

        internal SecondaryHandle(EditingPanel owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// The edge under the panel's header, two pixels on each side of it.
        /// </summary>
        internal bool Contains(int x, int y)
        {
            PixelRect header = owner.Panel().HeaderBounds();
            return new PixelRect(header.Left(), header.Bottom() - 2, header.Width(), 5).Contains(x, y);
        }
    }

    private sealed class Zone : IHandle
    {
        private readonly EditingPanel owner;

        internal Zone(EditingPanel owner)
        {
            this.owner = owner;
        }

        public bool Contains(int x, int y) { return owner.primary.Contains(x, y) || owner.secondary.Contains(x, y); }
    }

    private sealed class DragState : SplitterDragState
    {
        internal DragState(GridInteraction host) : base(host)
        {
        }
    }

    private sealed class GuardedState : SplitterDragState.GuardedTransitionState
    {
        internal GuardedState(GridInteraction host) : base(host)
        {
        }
    }
}
