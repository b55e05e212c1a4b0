using System.Collections.Generic;
using System.Threading.Tasks;

/// <summary>
/// The parts of the editing panel: its frame (the model), the layout area at its
/// left, whose width the splitter sets, and the panel to its right, with a header above its body
/// and the input targets Tab moves between; the handlers it offers the pointer, and the area where
/// its splitter takes the pointer.
/// </summary>
internal abstract partial class GridSelection
{
    private readonly Frame frame = new Frame();
    private readonly LayoutArea layout = new LayoutArea();
    private readonly PanelArea panel = new PanelArea();
    private bool editing;
    private bool pendingChanges;
    private bool needsReset;
    private PointerState activeHandler;
    private PointerState inactiveHandler;

    internal abstract PointerState CreateHandler(bool active);

    /// <summary>
    /// The area where the splitter's handles take the pointer.
    /// </summary>
    internal abstract IHandle HandleZone();

    internal Frame Model() { return frame; }

    internal LayoutArea Layout() { return layout; }

    internal PanelArea Panel() { return panel; }

    /// <summary>
    /// The simple style draws no background, frame or divider lines.
    /// </summary>
    internal virtual bool IsSimpleStyle() { return false; }

    internal void DrawBackground(Canvas canvas)
    {
        canvas.FillRectangle(GetSelectionRect(), canvas.GetSystemBrush(SystemColor.Window));
    }

    internal void Prepare(Canvas canvas, RefreshKind kind)
    {
        canvas.Prepare();
    }

    /// <summary>
    /// Lays the layout area and the panel out again in the frame.
    /// </summary>
    internal void ResetLayout()
    {
        PixelRect bounds = GetSelectionRect();
        frame.SetBounds(PixelRect.Empty);
        SetSelectionRect(bounds);
    }

    internal enum RefreshKind { None }

    internal interface IHandle
    {
        bool Contains(int x, int y);
    }

    internal interface IBackgroundPainter
    {
        void FillBackground(Canvas canvas, CanvasBrush brush, CanvasPen pen);
    }

    /// <summary>
    /// The alert when Tab would move onto a target that is disabled.
    /// </summary>
    internal static class Dialogs
    {
        internal static void Alert()
        {
            System.Console.Beep();
        }
    }

    /// <summary>
    /// An input of the panel that Tab moves to.
    /// </summary>
    internal sealed class NavigationTarget
    {
        private readonly bool enabled;

        internal NavigationTarget(bool enabled)
        {
            this.enabled = enabled;
        }

        internal bool IsEnabled() { return enabled; }
    }

    /// <summary>
    /// The frame of the editing panel in the view's pixels.
    /// </summary>
    internal sealed class Frame : IBackgroundPainter
    {
        private PixelRect bounds;

        internal PixelRect Bounds() { return bounds; }

        internal void SetBounds(PixelRect value) { bounds = value; }

        internal int Left() { return bounds.Left(); }

        internal int Top() { return bounds.Top(); }

        internal int Width() { return bounds.Width(); }

        internal int Height() { return bounds.Height(); }

        internal int Right() { return bounds.Right(); }

        internal int Bottom() { return bounds.Bottom(); }

        public void FillBackground(Canvas canvas, CanvasBrush brush, CanvasPen pen)
        {
            canvas.FillRectangle(bounds, brush);
            if (pen != null)
                canvas.DrawRectangle(pen, bounds);
        }
    }

    /// <summary>
    /// The layout area at the left of the frame, as wide as the splitter sets it (closed until it
    /// is dragged open).
    /// </summary>
    internal sealed class LayoutArea
    {
        private PixelRect bounds;
        private int width;

        internal PixelRect Bounds() { return bounds; }

        internal void SetWidth(int value) { width = value; }

        /// <summary>
        /// Lays the area out from a left and top with a height, its inside a given height; returns
        /// its right, where the panel starts.
        /// </summary>
        internal int Arrange(int left, int top, int height, int innerHeight)
        {
            bounds = new PixelRect(left, top, width, System.Math.Min(height, innerHeight + 1));
            return bounds.Right();
        }

        internal void Paint(Canvas canvas)
        {
            canvas.FillRectangle(bounds, canvas.GetSystemBrush(SystemColor.Window));
        }

        internal void PaintInactive(Canvas canvas)
        {
            canvas.DrawRectangle(canvas.GetPen(PenKind.Grid), bounds);
        }
    }

    /// <summary>
    /// The panel at the right of the frame: a header one standard row high (20 pixels) above its
    /// body, and the targets Tab moves between.
    /// </summary>
    internal sealed class PanelArea
    {
        private readonly List<NavigationTarget> targets = new List<NavigationTarget>();
        private PixelRect bounds;
        private int current;

        internal void SetBounds(PixelRect value) { bounds = value; }

        internal PixelRect HeaderBounds()
        {
            return new PixelRect(bounds.Left(), bounds.Top(), bounds.Width(), System.Math.Min(20, bounds.Height()));
        }

        internal void PaintHeader(Canvas canvas)
        {
            canvas.FillRectangle(HeaderBounds(), canvas.GetSystemBrush(SystemColor.ButtonFace));
        }

        internal void PaintBody(Canvas canvas)
        {
            PixelRect body = PixelRect.FromLTRB(bounds.Left(), HeaderBounds().Bottom(), bounds.Right(), bounds.Bottom());
            canvas.FillRectangle(body, canvas.GetSystemBrush(SystemColor.Window));
        }

        internal void PaintInactive(Canvas canvas)
        {
            canvas.DrawRectangle(canvas.GetPen(PenKind.Grid), bounds);
        }

        internal NavigationTarget NextTarget() { return Target(current + 1); }

        internal NavigationTarget PreviousTarget() { return Target(current - 1); }

        private NavigationTarget Target(int index)
        {
            return targets.Count == 0 ? null : targets[(index % targets.Count + targets.Count) % targets.Count];
        }

        internal Task MoveNextAsync(UiJob job)
        {
            current++;
            return Task.CompletedTask;
        }

        internal Task MovePreviousAsync(UiJob job)
        {
            current--;
            return Task.CompletedTask;
        }
    }
}
