/*
 * Computes, draws and hit-tests touch handles for a selection that has exactly one area. Draw
 * first calls UpdateHandles, which clears the four handle rectangles and refills them from the
 * host's interaction mode, document selection, region layout, border style and device metrics.
 * HitTest and its helpers read whatever rectangles the last UpdateHandles left behind. An empty
 * rectangle means its slot is absent, so drawing and hit testing both skip it. The swapped and
 * mirrored flags, set from outside, replace the corner coordinates used for the handles with
 * viewport-derived ones and are required before a bar is computed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CellRegion = CellRange;
using DrawingPen = CanvasPen;
using PixelScaler = DeviceScale;
using RenderContext = Canvas;
using SelectionHost = SelectionRenderer;
using TextMetrics = DeviceScale;

internal partial class ResultLoader
{
    private SelectionHost host;
    private bool isSwapped;
    private bool isMirrored;
    /// <summary>
    /// Holds the single selection area chosen by UpdateHandles, unless a caller replaces it through
    /// SetRegion.
    /// </summary>
    private CellRegion region;
    /// <summary>
    /// Pixel rectangle of the selected range, fetched from the host; the handles and bars are
    /// placed from its edges.
    /// </summary>
    private PixelRect cornerRect;
    private PixelRect leftRect;
    private PixelRect topRect;
    private PixelRect rightRect;
    private PixelRect bottomRect;

    internal ResultLoader(SelectionHost host) => this.host = host;

    internal bool IsSwapped() => this.isSwapped;

    internal void SetIsSwapped(bool value) => this.isSwapped = value;

    internal bool IsMirrored() => this.isMirrored;

    internal void SetIsMirrored(bool value) => this.isMirrored = value;

    internal CellRegion Region() => this.region;

    internal void SetRegion(CellRegion value) => this.region = value;

    /// <summary>
    /// True if the point falls on a round handle or on either bar slot, using the rectangles from
    /// the most recent Draw.
    /// </summary>
    internal bool HitTest(int x, int y, PixelScaler scaler)
    {
        return this.HitTestHandles(x, y) != TouchHandle.None
            || this.HitTestBar(x, y, false, scaler)
            || this.HitTestBar(x, y, true, scaler);
    }

    /// <summary>
    /// The left slot is tested before the top slot, so where their grown areas overlap the left
    /// handle wins.
    /// </summary>
    internal TouchHandle HitTestHandles(int x, int y)
    {
        if (this.HasLeftSlot())
        {
            PixelRect leftHandleRect = this.LeftRect();
            // Each handle's hit area grows by 75% of its width to make it easier to touch; for a
            // 14-pixel handle that adds 10 (14 * 75 / 100, truncated).
            int inflate = leftHandleRect.Width() * 75 / 100;
            leftHandleRect.Inflate(inflate, inflate);
            if (leftHandleRect.Contains(x, y))
                return TouchHandle.Left;
        }
        if (this.HasTopSlot())
        {
            PixelRect topHandleRect = this.TopRect();
            int inflate = topHandleRect.Width() * 75 / 100;
            topHandleRect.Inflate(inflate, inflate);
            if (topHandleRect.Contains(x, y))
                return TouchHandle.Top;
        }
        return TouchHandle.None;
    }

    /// <summary>
    /// The false case tests the bottom slot and the true case the right slot.
    /// </summary>
    internal bool HitTestBar(int x, int y, bool useRight, PixelScaler scaler)
    {
        PixelRect rect = useRight ? this.RightRect() : this.BottomRect();
        if (rect.IsEmpty())
            return false;
        int width = scaler.ScaleX(150);
        int height = scaler.ScaleY(75);
        // The right slot swaps the margins, so it gets the scaled 75 horizontally and the scaled
        // 150 vertically.
        if (useRight)
        {
            int num = width;
            width = height;
            height = num;
        }
        rect.Inflate(width, height);
        return rect.Contains(x, y);
    }

    internal void Draw(RenderContext context)
    {
        // Handles are recomputed on every draw, so hit tests match what was last painted.
        this.UpdateHandles(context);
        if (this.HasLeftSlot())
        {
            DrawingImage leftImage = context.GetImage(ImageKind.TouchHandle);
            DrawingPen leftPen = context.GetPen(PenKind.TouchHandle);
            context.DrawImage(leftImage, leftPen, this.LeftRect());
        }
        if (this.HasTopSlot())
        {
            DrawingImage topImage = context.GetImage(ImageKind.TouchHandle);
            DrawingPen topPen = context.GetPen(PenKind.TouchHandle);
            context.DrawImage(topImage, topPen, this.TopRect());
        }
        if (this.HasBottomSlot())
        {
            DrawingPen pen = context.GetPen(PenKind.TouchHandleBorder);
            PixelRect rect = this.BottomRect();
            // The bottom slot is shifted up by one border height, and only its left and right
            // edges are drawn.
            rect.Offset(0, -this.GetBorderHeight());
            int left = rect.Left();
            int right = rect.Right();
            int top = rect.Top();
            int bottom = rect.Bottom();
            context.DrawLine(pen, left, top, left, bottom);
            context.DrawLine(pen, right, top, right, bottom);
        }
        if (this.HasRightSlot())
        {
            DrawingPen pen = context.GetPen(PenKind.TouchHandleBorder);
            PixelRect rect = this.RightRect();
            // The right slot is shifted left by one border width, and only its top and bottom
            // edges are drawn.
            rect.Offset(-this.GetBorderWidth(), 0);
            int left = rect.Left();
            int right = rect.Right();
            int top = rect.Top();
            int bottom = rect.Bottom();
            context.DrawLine(pen, left, top, right, top);
            context.DrawLine(pen, left, bottom, right, bottom);
        }
    }

    /// <summary>
    /// Emptying all four slots first means any early return in UpdateHandles leaves nothing to draw
    /// or hit-test.
    /// </summary>
    private void ResetScratch()
    {
        PixelRect empty = PixelRect.Empty;
        this.SetBottomRect(empty);
        this.SetRightRect(empty);
        this.SetTopRect(empty);
        this.SetLeftRect(empty);
    }

    private bool HasRightSlot() => !this.RightRect().IsEmpty();

    private bool HasBottomSlot() => !this.BottomRect().IsEmpty();

    private bool HasLeftSlot() => !this.LeftRect().IsEmpty();

    private bool HasTopSlot() => !this.TopRect().IsEmpty();

    private CellRangeInfo GetLayoutInfo() => this.GetHost().GetRangeInfo();

    private int GetBorderWidth() => this.GetDevice().BorderWidth();

    private int GetBorderHeight() => this.GetDevice().BorderHeight();

    private RenderDevice GetDevice() => this.GetHost().GetDevice();

    private PixelRect CornerRect() => this.cornerRect;

    private void SetCornerRect(PixelRect value) => this.cornerRect = value;

    private PixelRect LeftRect() => this.leftRect;

    private void SetLeftRect(PixelRect value) => this.leftRect = value;

    private PixelRect TopRect() => this.topRect;

    private void SetTopRect(PixelRect value) => this.topRect = value;

    private PixelRect RightRect() => this.rightRect;

    private void SetRightRect(PixelRect value) => this.rightRect = value;

    private PixelRect BottomRect() => this.bottomRect;

    private void SetBottomRect(PixelRect value) => this.bottomRect = value;

    private BorderStyle GetBorderStyle() => this.GetHost().GetBorderStyle();

    private TextMetrics GetTextMetrics() => this.GetDevice().GetTextMetrics();

    private SelectionHost GetHost() => this.host;

    private GridInteraction GetInteractionState() => this.GetHost().GetInteractionState();

    private RegionLayout GetRegionLayout() => this.GetDocument().GetRegionLayout();

    private Document GetDocument() => this.GetHost().GetDocument();

    private void UpdateHandles(RenderContext context)
    {
        // Handles are built only in touch mode, with a single selection area that is not hidden
        // and has a non-empty corner rectangle.
        this.ResetScratch();
        if (this.GetInteractionState().Mode() != InteractionMode.Touch)
            return;
        Document document = this.GetDocument();
        List<CellRange> areas = document.GetSelection().Areas();
        if (areas.Count() != 1)
            return;
        this.SetRegion(areas.First());
        if (this.GetRegionLayout().IsHidden(this.Region()))
            return;
        this.SetCornerRect(this.GetHost().GetCellRect(this.Region(), true));
        if (this.CornerRect().IsEmpty())
            return;
        DeviceContext metrics = context.GetDeviceContext();
        BorderStyle borderStyle = this.GetBorderStyle();
        CellRangeInfo layoutInfo = this.GetLayoutInfo();
        int borderWidth = this.GetBorderWidth();
        int borderHeight = this.GetBorderHeight();
        int cornerRight = this.CornerRect().Right();
        int cornerBottom = this.CornerRect().Bottom();
        // Half of 210 twips in pixels; if that converts to 14 pixels, the radius is 7 and each
        // handle is a 14 by 14 square.
        int radius = metrics.TwipsToPixelsX(210) / 2;
        // The region layout supplies the default bar slots; these remain unless a bar below
        // replaces them.
        this.SetRightRect(this.GetRegionLayout().GetRightRect(this.Region()));
        this.SetBottomRect(this.GetRegionLayout().GetBottomRect(this.Region()));
        // Used in place of the corner's X when swapped; the viewport width is halved before the
        // pixel conversion, so this is not the plain viewport edge.
        int swappedX = this.GetTextMetrics().ScaleX(document.ViewportLeft() + document.ViewportWidth() / 2);
        // Likewise for the vertical axis: half the viewport height is added to its top before
        // scaling.
        int mirroredY = this.GetTextMetrics().ScaleY(document.ViewportTop() + document.ViewportHeight() / 2);
        int x = this.IsSwapped() ? swappedX : cornerRight;
        int y = this.IsMirrored() ? mirroredY : cornerBottom;
        // The bottom-right handle is placed only if the border style contains the point offset by
        // one border width and height.
        if (borderStyle.Contains(x + borderWidth, y + borderHeight))
        {
            int left = x - radius;
            int top = y - radius;
            int right = x + radius;
            int bottom = y + radius;
            this.SetLeftRect(PixelRect.FromLTRB(left, top, right, bottom));
        }
        // The second handle is anchored at the corner's top-left, with the same viewport
        // substitutions.
        x = this.IsSwapped() ? swappedX : this.CornerRect().Left();
        y = this.IsMirrored() ? mirroredY : this.CornerRect().Top();
        if (borderStyle.Contains(x + borderWidth, y + borderHeight))
        {
            // Without swap or mirror, an anchored range that starts inside the frozen rows and
            // columns gets no top-left handle.
            bool insideFrozenArea = !this.IsSwapped() && !this.IsMirrored() && layoutInfo.IsAnchored()
                && this.Region().GetRow1() <= borderStyle.FrozenRows()
                && this.Region().GetColumn1() <= borderStyle.FrozenColumns();
            if (!insideFrozenArea)
            {
                int left = x - radius;
                int top = y - radius;
                int right = x + radius;
                int bottom = y + radius;
                this.SetTopRect(PixelRect.FromLTRB(left, top, right, bottom));
            }
        }
        // A vertical bar needs mirroring, a vertical block, and a corner no further right than the
        // client area; the horizontal bar mirrors this with swapping and the bottom edge.
        bool showVerticalBar = this.IsMirrored() && layoutInfo.HasVerticalBlock() && cornerRight <= borderStyle.ClientRight();
        bool showHorizontalBar = this.IsSwapped() && layoutInfo.HasHorizontalBlock() && cornerBottom <= borderStyle.ClientBottom();
        // If neither bar applies, the slots from the region layout are kept as they are.
        if (!(showVerticalBar | showHorizontalBar))
            return;
        int thickness = metrics.TwipsToPixelsX(45);
        int length = metrics.TwipsToPixelsX(270);
        int margin = metrics.TwipsToPixelsX(30);
        if (showVerticalBar)
        {
            int rangeTop = layoutInfo.Top();
            int rangeBottom = layoutInfo.Bottom();
            // The bar is centred along the range and at least one margin from each end. With
            // height 100, length 18 and margin 2, the inset is 41 and the bar is 18 long; with
            // height 10, (10 - 18) / 2 is -4, so the margin 2 is used and the bar is 6 long.
            int inset = Math.Max((layoutInfo.Height() - length) / 2, margin);
            int left = cornerRight + margin;
            int top = rangeTop + inset;
            int right = left + thickness;
            int bottom = rangeBottom - inset;
            // The vertical bar sits one margin to the right of the corner and is stored in the
            // bottom slot.
            this.SetBottomRect(PixelRect.FromLTRB(left, top, right, bottom));
        }
        if (showHorizontalBar)
        {
            int rangeLeft = layoutInfo.Left();
            int rangeRight = layoutInfo.Right();
            int inset = Math.Max((layoutInfo.Width() - length) / 2, margin);
            int left = rangeLeft + inset;
            int top = cornerBottom + margin;
            int right = rangeRight - inset;
            int bottom = top + thickness;
            // The horizontal bar sits one margin below the corner and is stored in the right slot.
            this.SetRightRect(PixelRect.FromLTRB(left, top, right, bottom));
        }
    }
}
