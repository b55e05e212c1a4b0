using System.Collections.Generic;
using System.Threading.Tasks;
using 浘 = DeviceContext;
using 眑 = PixelRect;
using 鱗 = ScrollBarManager;
using 鿬 = SheetView;

internal abstract partial class SheetScrollLayout : 鱗 {
    /// <summary>
    /// Refresh reuses this one list; the pane set fills it before each refresh pass.
    /// </summary>
    private readonly List<魑> cells;

    internal SheetScrollLayout(ScrollLayoutHost A_0) : base(A_0) {
        cells = new List<魑>(1);
    }

    internal 魑.jy GetPanes() {
        return GetDocument().ꌨ();
    }

    internal Document GetDocument() {
        return (Document)(object)ActiveSheet();
    }

    /// <summary>
    /// If A_3 fails the check for its direction, it is replaced by a neighbouring index from the
    /// document, the call chosen by A_1 and A_2; a valid index comes back unchanged.
    /// </summary>
    internal override int AdjustScrollValue(
        bool A_0, bool A_1, bool A_2, int A_3) {
        Document obj = GetDocument();
        RangeAdapter x = obj.ꖷ();
        if ((!A_1) ? (!x.鼐(A_3)) : (!x.鸊(A_3))) {
            A_3 = ((A_1) ? (A_2 ? obj.ꂙ(A_3): obj.龓(A_3)) : 
                    (A_2? obj.ꄜ(A_3): obj.ꀖ(A_3)));
        }
        return A_3;
    }

    internal override void LayoutScrollBars(double A_0, int A_1, int A_2, bool A_3,
        bool A_4, bool A_5) {
        魑.jy jy = GetPanes();
        bool  Shared  = GetDocument().뚚();
        bool  AddBtn  = A_4 && GetDocument().Ꝁ();
        bool  RemBtn  = A_5 && GetDocument().ꚽ();
        // In shared mode only one of drop bar and button bar shows per direction; without it both
        // may show.
        bool  AddDrop = A_4 && (    !AddBtn || !Shared); 
        bool  RemDrop = A_5 && (!RemBtn || !Shared); 
        // Marks that both bars of a direction are shown together and must divide the space.
        bool  NumDrop = AddDrop && AddBtn;
        bool  ListDrop= RemDrop && RemBtn;

        int TW = Command().GetFirstRow();
        int H  = Command().GetFirstColumn();
        int BL = Command().GetColumnCount();
        int BR = Command().GetLastColumn();

        if (RemDrop)
        {
            魑 BI = jy.鯾(true, true);
            int L  = BL;
            int T  = L;
            int WB = BI.리();
            int BW = BI.axk().Right();
            int BW2= A_1;
            int RW = BI.뢦();
            UpdateBar(
                true, true, true,
                ListDrop,
                L,  T,
                WB, BW, BW2, RW);
        }
        else
        {
            UpdateBar(
                true, true, false,
                ListDrop,
                0,  0,
                0,  0, 0, 0);
        }
        if (RemBtn)
        {
            魑 RI2 = jy.鯾(false, true);
            int L  = BL;
            int T  = L;
            // Next to a drop bar the button bar starts one past its end; alone it starts at the
            // document position.
            int WB = RemDrop ? RI2.리() + 1 : GetDocument().tj();
            int BW = RI2.axk().Right();
            int BW2= A_1;
            // Length is the pane end minus the start; UpdateBar clamps a negative result to zero.
            int RW = RI2.렣() - WB;
            UpdateBar(
                false, true, true,
                ListDrop,
                L,  T,
                WB, BW, BW2, RW);
        }
        else
        {
            UpdateBar(
                false, true, false,
                ListDrop,
                0,  0,
                0,  0, 0, 0);
        }

        int R = BL;
        if (A_5)
        {
            R += A_1;
        }
        if (AddDrop)
        {
            魑 J = jy.鯾(true, false);
            int L;
            if (A_3)
            {
                // With a split box the bar begins at the scaled pane width, and the box ends at
                // that point.
                L = (int)(A_0 * J.뤩());
                R = L;
            }
            else
            {
                L = J.먯();
            }
            int T  = J.axk().Height();
            int RB = BR;
            int WB = J.뤩();
            int BW = J.랠() - L;
            int BW2= A_2;
            UpdateBar(
                true, false, true,
                NumDrop,
                L,  T,
                RB, WB, BW, BW2);
        }
        else
        {
            UpdateBar(
                true, false, false,
                NumDrop,
                0,  0,
                0,  0, 0, 0);
        }
        if (AddBtn)
        {
            魑 AI = jy.鯾(false, false);
            int L;
            if (AddDrop) {
                // Follows right after the drop bar, so the two never overlap.
                L = (AI.먯()) + 1;
            } else if (A_3) {
                L = (int)(A_0 * GetDocument().tk());
                R = L;
            } else {
                L = ((鿬)GetDocument()).ViewportOriginX();
            }
            int T  = AI.axk().Height();
            int RB = BR;
            int WB = GetDocument().tk();
            int BW = AI.랠() - L;
            int BW2= A_2;
            UpdateBar(
                false, false, true,
                NumDrop,
                L,  T,
                RB, WB, BW, BW2);
        }
        else
        {
            UpdateBar(
                false, false, false,
                NumDrop,
                0, 0,
                0, 0, 0, 0);
        }
        if (A_3)
        {
            int ML = TW;
            int RW = BR;
            // Split box width runs from TW to R, where R is the last bar edge set above.
            int WB = R-ML;
            int BW2= A_2;
            UpdateBox(
                true, ML,
                RW, WB, BW2);
        }
        else
        {
            UpdateBox(
                false,
                0, 0, 0, 0);
        }
    }

    internal override void UpdateScrollBar(bool A_0, bool A_1)
    {
        if (ScrollBars().Configure(A_0, A_1))
        {
            魑 Pane = GetPanes().鯾(A_0, A_1);
            BorderStyle Style = Pane.GetLayout();
            // A pane with no visible rows or columns keeps its old range.
            int Visible = A_1 ? Style.ꯛ().ꀖ() : Style.걞().ꀖ();
            if (Visible > 0)
            {
                SpreadsheetGear.IRange Used = GetDocument().ꖷ().UsedRange;
                int First, Current, Minimum, Limit, UsedLast, MinimumLast;
                if (A_1)
                {
                    First = Style.ꧏ();
                    Current = Style.ꌨ();
                    Minimum = Pane.굤();
                    Limit = Pane.꽰();
                    // Last used row or column, 0-based: used area starting at 5 with 10 rows gives
                    // 14.
                    UsedLast = Used.Row + Used.RowCount - 1;
                    // The range always reaches at least row 20 or column 8, so a small sheet can
                    // still scroll a little; it never goes past the pane limit.
                    MinimumLast = 20;
                }
                else
                {
                    First = Style.Ꝁ();
                    Current = Style.ꀖ();
                    Minimum = Pane.깪();
                    Limit = Pane.끶();
                    UsedLast = Used.Column + Used.ColumnCount - 1;
                    MinimumLast = 8;
                }
                int Min = Minimum;
                int Max = Current;
                Max = System.Math.Max(Max, UsedLast);
                Max = System.Math.Max(Max, MinimumLast);
                Max = System.Math.Min(Max, Limit);
                int Small = 1;
                int Large = Max - Min - 1;
                int Value;
                if (Current < Max)
                {
                    浘 Measure = ((鿬)GetDocument()).AcquireDeviceContext();
                    try
                    {
                        // When the position is below the end, the large step becomes what fits on
                        // screen, measured back from Max; the measure context is released even if
                        // measuring throws.
                        int Last = Max;
                        int Fit = (A_1 ? Style.鯾(Measure, Last) : Style.鲁(Measure, Last)) - First;
                        if (Fit > 0)
                        {
                            Large = Max - Fit - First + 1;
                        }
                    }
                    finally
                    {
                        ((鿬)GetDocument()).ReleaseDeviceContext();
                    }
                }
                else
                {
                    // At or past the end, the page is capped at the visible count.
                    Large = System.Math.Min(Large, Visible);
                }
                Large = System.Math.Max(Large, 1);
                Value = UiUtility.Clamp(Min, First, Max);
                // An empty or reversed range falls back to 1 for every value so the bar gets a
                // valid state.
                if (Max <= Min)
                {
                    Large = 1;
                    Small = 1;
                    Value = 1;
                    Max = 1;
                    Min = 1;
                }
                ScrollBars().Configure(A_0, A_1, Min, Max, Small, Large, Value);
            }
        }
    }

    private void UpdateBar(
        bool A_0, bool A_1,  bool A_2, bool A_3,  int A_4, int A_5,
        int A_6, int A_7, int A_8, int A_9) {
        // Negative lengths are clamped to zero, since width sums above can go below it.
        if (A_8 < 0)
            A_8 = 0;
        if (A_9 < 0)
            A_9 = 0;
        ScrollBars().Configure(A_0, A_1, A_2, A_3, A_4, A_5,
            A_6, A_7, A_8, A_9);
    }

    private void UpdateBox(
        bool A_0,  int A_1, int A_2,  int A_3, int A_4) {
        if (A_3 < 0)
            A_3 = 0;
        if (A_4 < 0)
            A_4 = 0;
        ScrollBars().Configure(A_0, A_1, A_2, A_3, A_4);
    }

    internal override Task<bool> ScrollAsync(
        UiJob A_0, bool A_1, RefreshMode A_2,
        bool A_3, int A_4, bool A_5)
    {
        魑.jy jy = GetPanes();
        // The pane set fills the reused list before the async refresh reads it.
        jy.鯾(cells, A_1);

        return AsyncBridge.Wrap(A_0, RefreshAsync(A_0, jy, cells, A_1, A_2, A_3, A_4, A_5, true));
    }

    internal override Task<bool> ScrollByAsync(
        UiJob A_0, bool A_1, bool A_2,
        RefreshMode A_3, bool A_4, int A_5, bool A_6, bool A_7)
    {
        魑.jy jy = GetPanes();
        jy.鯾(cells, A_1, A_2);

        return AsyncBridge.Wrap(A_0, RefreshAsync(A_0, jy, cells, A_2, A_3, A_4, A_5, A_6, A_7));
    }

    internal abstract partial class PaneLayoutBase : SheetScrollLayout {
        internal PaneLayoutBase(ScrollLayoutHost A_0) : base(A_0) {}

        /// <summary>
        /// Lays out one pane from its cell state, then trims both sizes by the larger overflow on
        /// each axis so that the sizes stay consistent.
        /// </summary>
        internal void LayoutPane(魑 A_0, 眑 A_1, 眑 A_2) {
            CellState bl = A_0.GetLayout().GetState();
            A_2.鯾(
                bl.鸊(),
                bl.鶇());
            int W  = A_0.鲁(false);
            int H  = A_0.鯾(false);
            A_1.鯾(W, H);

            int BL = A_0.GetLayout().렣() + bl.鴄() + 1;
            int BR = A_0.GetLayout().뒎() + 1;
            int WD = A_2.Right() - (bl.鸊() + BL);
            int WD2= A_1.Right() - (W + BR);
            // A positive value means one of the two sizes passes its border; both are shrunk by
            // that amount.
            int OverAmt = System.Math.Max(WD, WD2);
            if (OverAmt > 0)
            {
                A_2.鶇(A_2.Width()-OverAmt);
                A_1.鶇(A_1.Width()-OverAmt);
            }

            int BT = A_0.GetLayout().랠() + bl.鲁() + 1;
            int BB = A_0.GetLayout().딑() + 1;
            int HT = A_2.Bottom() - (bl.鶇() + BT);
            int HT2 = A_1.Bottom() - (H + BB);
            OverAmt = System.Math.Max(HT, HT2);
            if (OverAmt > 0)
            {
                A_2.鴄(A_2.Height()-OverAmt);
                A_1.鴄(A_1.Height()-OverAmt);
            }
            ApplyPaneSizes(A_1, A_2);
        }

        internal abstract void UpdatePanes(bool A_0);
        internal abstract void ApplyPaneSizes(眑 A_0, 眑 A_1);
    }
}
