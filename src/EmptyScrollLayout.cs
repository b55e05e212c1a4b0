using System.Threading.Tasks;
using 鱗 = ScrollBarManager;

/// <summary>
/// Layout used when the view has no sheet: every bar gets fixed geometry from the host metrics, and
/// no pane data is read.
/// </summary>
internal class EmptyScrollLayout : 鱗 {
    internal EmptyScrollLayout(ScrollLayoutHost A_0) : base(A_0) {
    }
    internal override void LayoutScrollBars(double A_0, int A_1, int A_2, bool A_3,
        bool A_4, bool A_5) {
        int TW = Command().GetFirstRow();
        int H  = Command().GetFirstColumn();
        int BL = Command().GetColumnCount();
        int BR = Command().GetLastColumn();
        int TL = Command().GetLastRow();

        int W = Command().GetRowCount();

        // Both bars of the second pane are first hidden with zeroed geometry, so nothing from an
        // earlier layout is left showing there.
        ScrollBars().Configure(
            false, true,
            false, false,
            0,0,0,0,
            0,0);
        ScrollBars().Configure(
            false, false,
            false, false,
            0,0,0,0,
            0,0);

        int R;
        if (A_5)
        {
            int L = BL;
            int T = H;
            int WB = A_1;
            int BW = W;
            ScrollBars().Configure(
                true, true,
                true, false,
                L,    L,
                T,    T,
                WB,   BW);
        }
        else
        {
            ScrollBars().Configure(
                true, true,
                false, false,
                0,0,
                0,0,
                0,0);
        }

        // R ends as the right edge of the split box; it starts at BL, grows by A_1 when the
        // vertical bar is shown, and is replaced by the scaled width when the box is shown.
        R = BL;
        if (A_5)
        {
            R += A_1;
        }

        if (A_4)
        {
            int T;

            if (A_3)
            {
                // A_0 scales TL; with A_0 = 0.5 and TL = 400 the bar starts at 200, and the split
                // box ends there too.
                T = (int)(A_0 * TL);
                R = T;
            }
            else
            {
                T = TW;
            }
            int L = BR;
            // The width is BL minus the start, so it is negative whenever the start passes BL.
            int WB = BL - T;
            int BW2 = A_2;

            ScrollBars().Configure(
                true, false,
                true, false,
                T, T,
                L, L,
                WB, BW2);
        }
        else
        {
            ScrollBars().Configure(
                true, false,
                false, false,
                0,0,
                0,0,0,0);
        }

        if (A_3)
        {
            int L  = TW;
            int RB = BR;
            int WB = R - L;
            int BW2 = A_2;
            ScrollBars().Configure(
                true,
                L,
                RB,
                WB, BW2);
        }
        else
        {
            ScrollBars().Configure(
                false,
                0,
                0,
                0,
                0);
        }
    }

    internal override void UpdateScrollBar(bool A_0, bool A_1)
    {
        // Range is set only when the bar reports true for this pane and direction; a blank view
        // always gets range 0..9, small step 1, large step 10, value 0.
        if (ScrollBars().Configure(A_0, A_1))
        {
            ScrollBars().Configure(
                A_0, A_1,
                0,
                9,
                1,
                10,
                0);
        }
    }

    /// <summary>
    /// A blank view has nothing to refresh, so both refresh calls finish at once with false.
    /// </summary>
    internal override Task<bool> ScrollAsync(
        UiJob A_0, bool A_1, RefreshMode A_2,
        bool A_3, int A_4, bool A_5)
    {
        return AsyncBridge.FromResult(false);
    }

    internal override Task<bool> ScrollByAsync(
        UiJob A_0, bool A_1, bool A_2,
        RefreshMode A_3, bool A_4, int A_5, bool A_6, bool A_7)
    {
        return AsyncBridge.FromResult(false);
    }
}
