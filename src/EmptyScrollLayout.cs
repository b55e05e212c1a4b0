using System.Threading.Tasks;

/// <summary>
/// Layout used when the view has no sheet: every bar gets fixed geometry from the host metrics, and
/// no pane data is read.
/// </summary>
internal abstract class EmptyScrollLayout : 鱗 {
    internal EmptyScrollLayout(ScrollLayoutHost A_0) : base(A_0) {
    }
    internal override void 䋊(double A_0, int A_1, int A_2, bool A_3,
        bool A_4, bool A_5) {
        int TW = 鼐().bbn();
        int H  = 鼐().bbo();
        int BL = 鼐().ꚽ();
        int BR = 鼐().Ꝁ();
        int TL = 鼐().ꡆ();

        int W = 鼐().ꟃ();

        // Both bars of the second pane are first hidden with zeroed geometry, so nothing from an
        // earlier layout is left showing there.
        鴄().딑(
            false, true,
            false, false,
            0,0,0,0,
            0,0);
        鴄().딑(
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
            鴄().딑(
                true, true,
                true, false,
                L,    L,
                T,    T,
                WB,   BW);
        }
        else
        {
            鴄().딑(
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

            鴄().딑(
                true, false,
                true, false,
                T, T,
                L, L,
                WB, BW2);
        }
        else
        {
            鴄().딑(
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
            鴄().딑(
                true,
                L,
                RB,
                WB, BW2);
        }
        else
        {
            鴄().딑(
                false,
                0,
                0,
                0,
                0);
        }
    }

    internal override void 䍍(bool A_0, bool A_1)
    {
        // Range is set only when the bar reports true for this pane and direction; a blank view
        // always gets range 0..9, small step 1, large step 10, value 0.
        if (鴄().딑(A_0, A_1))
        {
            鴄().딑(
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
    internal override Task<bool> 䏐(
        UiJob A_0, bool A_1, RefreshMode A_2,
        bool A_3, int A_4, bool A_5)
    {
        return AsyncBridge.鯾(false);
    }

    internal override Task<bool> 䑓(
        UiJob A_0, bool A_1, bool A_2,
        RefreshMode A_3, bool A_4, int A_5, bool A_6, bool A_7)
    {
        return AsyncBridge.鯾(false);
    }
}
