using System;
using System.Collections.Generic;
using SpreadsheetGear;

/// <summary>
/// One pane of a worksheet view: the cells where one band of rows meets one band of columns. A
/// window split or frozen across rows has two bands of rows, across columns two bands of columns.
/// Positions are the view's pixels.
/// </summary>
internal sealed class Pane
{
    private readonly PaneList list;
    private readonly int row;
    private readonly int column;
    private readonly BorderStyle layout;

    internal Pane(PaneList list, int row, int column)
    {
        this.list = list;
        this.row = row;
        this.column = column;
        layout = new BorderStyle(this);
    }

    internal PaneList GetList() { return list; }

    /// <summary>
    /// The band of rows (vertical) or of columns the pane lies in.
    /// </summary>
    internal Band GetBand(bool vertical) { return vertical ? list.Rows()[row] : list.Columns()[column]; }

    internal BorderStyle GetLayout() { return layout; }

    /// <summary>
    /// Top, height and bottom of the pane.
    /// </summary>
    internal int Top() { return GetBand(true).Start(); }

    internal int Height() { return GetBand(true).Size(); }

    internal int Bottom() { return Top() + Height(); }

    /// <summary>
    /// Left, width and right of the pane.
    /// </summary>
    internal int Left() { return GetBand(false).Start(); }

    internal int Width() { return GetBand(false).Size(); }

    internal int Right() { return Left() + Width(); }

    internal PixelRect Bounds() { return new PixelRect(Left(), Top(), Width(), Height()); }

    /// <summary>
    /// The first row and column the pane may scroll to, and the last of the sheet.
    /// </summary>
    internal int MinScrollRow() { return GetBand(true).Min(); }

    internal int MaxScrollRow() { return CellRange.MaxRow; }

    internal int MinScrollColumn() { return GetBand(false).Min(); }

    internal int MaxScrollColumn() { return CellRange.MaxColumn; }

    /// <summary>
    /// The width and the height of the pane, or with whole of all the panes together.
    /// </summary>
    internal int GetWidth(bool whole) { return whole ? list.Extent(false) : Width(); }

    internal int GetHeight(bool whole) { return whole ? list.Extent(true) : Height(); }

    /// <summary>
    /// The first area of the window's selection.
    /// </summary>
    internal CellRange GetSelection()
    {
        IRange selection = list.GetView().GetWorksheetWindowInfo().RangeSelection;
        return selection == null ? null : NameValidator.GetCellBlock(selection);
    }

    internal CellRangeInfo GetRangeInfo()
    {
        IWorksheetWindowInfo info = list.GetView().GetWorksheetWindowInfo();
        return new CellRangeInfo(this, GetBand(true).First(), GetBand(false).First(), info.SplitRows, info.SplitColumns, GetBand(true).WholeCount(), GetBand(false).WholeCount());
    }

    /// <summary>
    /// The offsets of the pane's cells: their rectangles are in the view's pixels, so the pane lies
    /// at minus these.
    /// </summary>
    internal int OffsetX() { return -Left(); }

    internal int OffsetY() { return -Top(); }

    /// <summary>
    /// Whether the pane shows the active cell, which its selection leaves clear.
    /// </summary>
    internal bool ShowsActiveCell()
    {
        IRange active = list.GetView().GetWorksheetWindowInfo().ActiveCell;
        return active != null && active.Row >= GetBand(true).First() && active.Row <= GetBand(true).Last()
            && active.Column >= GetBand(false).First() && active.Column <= GetBand(false).Last();
    }

    internal ChangeTracker GetChangeTracker() { return list.GetChangeTracker(); }

    /// <summary>
    /// The pane is drawn again, laid out again first when asked.
    /// </summary>
    internal void Invalidate(bool relayout)
    {
        list.GetView().Invalidate(relayout ? InvalidateFlags.Layout | InvalidateFlags.Cells : InvalidateFlags.Cells);
    }

    // ---- What the pointer's states ask of the pane: its fill handle, the selection's renderer
    // with its touch handles, and the scale of its device.

    private FillRangeTracker fillTracker;
    private SelectionRenderer content;

    internal FillRangeTracker FillTracker() { return fillTracker ??= new FillRangeTracker(this); }

    internal SelectionRenderer GetContent() { return content ??= new SelectionRenderer(this); }

    internal DeviceScale GetTextMetrics() { return GetContent().GetDevice().GetTextMetrics(); }

    /// <summary>
    /// The panes of a worksheet view, worked out from the view's rectangle and its window's scroll
    /// position, splits and freeze; the positions of both bands are the window's, so each sheet
    /// keeps its own.
    /// </summary>
    internal sealed class PaneList : List<Pane>
    {
        private readonly Document view;
        private readonly ChangeTracker tracker = new ChangeTracker();
        private Band[] rows = new Band[0];
        private Band[] columns = new Band[0];
        private bool frozen;
        private double zoom = 100;

        internal PaneList(Document view)
        {
            this.view = view;
        }

        internal Document GetView() { return view; }

        internal Band[] Rows() { return rows; }

        internal Band[] Columns() { return columns; }

        internal bool IsFrozen() { return frozen; }

        internal ChangeTracker GetChangeTracker() { return tracker; }

        /// <summary>
        /// The height (vertical) or width of all the panes together.
        /// </summary>
        internal int Extent(bool vertical)
        {
            Band[] bands = vertical ? rows : columns;
            return bands.Length == 0 ? 0 : bands[bands.Length - 1].Start() + bands[bands.Length - 1].Size() - bands[0].Start();
        }

        /// <summary>
        /// Works the bands out again. A split or freeze puts the window's first rows (or columns) of
        /// the split count in a first band and the rest of the view in a second band, which in a
        /// frozen window cannot scroll back into the first.
        /// </summary>
        internal void Arrange(DeviceContext context, PixelRect viewport, double zoomLevel, bool rightToLeft)
        {
            IWorksheetWindowInfo info = view.GetWorksheetWindowInfo();
            zoom = zoomLevel;
            frozen = info.FreezePanes && (info.SplitRows > 0 || info.SplitColumns > 0);
            int secondRow = info.SecondScrollRow, secondColumn = info.SecondScrollColumn;
            rows = Split(context, true, info.ScrollRow, info.SplitRows, viewport.Top(), viewport.Height(), ref secondRow);
            columns = Split(context, false, info.ScrollColumn, info.SplitColumns, viewport.Left(), viewport.Width(), ref secondColumn);
            info.SecondScrollRow = secondRow;
            info.SecondScrollColumn = secondColumn;
            if (rightToLeft)
            {
                // Columns run from the right: each band is mirrored within the view.
                foreach (Band band in columns)
                    band.Move(viewport.Left() + viewport.Right() - band.Start() - band.Size());
            }
            if (Count != rows.Length * columns.Length)
            {
                Clear();
                for (int r = 0; r < rows.Length; r++)
                    for (int c = 0; c < columns.Length; c++)
                        Add(new Pane(this, r, c));
            }
        }

        private Band[] Split(DeviceContext context, bool vertical, int first, int split, int start, int size, ref int second)
        {
            Band band = new Band(this, vertical);
            if (split <= 0)
            {
                second = -1;
                band.Arrange(context, first, 0, start, size);
                return new[] { band };
            }
            int extent = Math.Min(size, band.Measure(context, first, first + split - 1));
            band.Arrange(context, first, frozen ? first : 0, start, extent);
            if (second < 0 || (frozen && second < first + split))
                second = first + split;
            Band rest = new Band(this, vertical);
            rest.Arrange(context, second, frozen ? first + split : 0, start + extent, size - extent);
            return new[] { band, rest };
        }

        /// <summary>
        /// The pane whose rows (vertical) or columns a bar shows: the first or the second band, on
        /// the side of the view where the bars are.
        /// </summary>
        internal Pane GetBarPane(bool primary, bool vertical)
        {
            int last = rows.Length * columns.Length - 1;
            if (vertical)
                return this[(primary ? 0 : rows.Length - 1) * columns.Length + columns.Length - 1];
            return this[last - (columns.Length - 1) + (primary ? 0 : columns.Length - 1)];
        }

        /// <summary>
        /// The panes that scroll together when the view is scrolled along an axis: those of the last
        /// band, where the cells go on.
        /// </summary>
        internal void GetScrollingPanes(List<Pane> cells, bool vertical)
        {
            GetScrollingPanes(cells, false, vertical);
        }

        /// <summary>
        /// The panes that scroll with the band a bar shows.
        /// </summary>
        internal void GetScrollingPanes(List<Pane> cells, bool primary, bool vertical)
        {
            cells.Clear();
            Band band = GetBarPane(primary, vertical).GetBand(vertical);
            foreach (Pane pane in this)
                if (pane.GetBand(vertical) == band)
                    cells.Add(pane);
        }

        /// <summary>
        /// Moves a band to a first row or column in the window. The band shows it from the next
        /// arrangement.
        /// </summary>
        internal void Scroll(bool vertical, Band band, int first)
        {
            IWorksheetWindowInfo info = view.GetWorksheetWindowInfo();
            Band[] bands = vertical ? rows : columns;
            if (band == bands[0])
            {
                if (vertical)
                    info.ScrollRow = first;
                else
                    info.ScrollColumn = first;
            }
            else if (vertical)
                info.SecondScrollRow = first;
            else
                info.SecondScrollColumn = first;
        }

        /// <summary>
        /// Paints are held back while the panes change, and made once at the end.
        /// </summary>
        internal void SetRedraw(bool redraw)
        {
            if (redraw)
                view.EndRefresh();
            else
                view.BeginRefresh();
        }

        /// <summary>
        /// The pixels of one row (vertical) or column at the window's zoom; a hidden one has none. A
        /// column's width in characters is a digit (7 pixels at 96 DPI) each, plus 5 pixels.
        /// </summary>
        internal int PixelSize(DeviceContext context, bool vertical, int index)
        {
            RangeAdapter sheet = view.GetWorksheet();
            if (vertical)
                return sheet.IsRowShown(index) ? context.PointsToPixelsY(sheet.GetRowHeight(index) * zoom / 100) : 0;
            return sheet.IsColumnShown(index) ? context.PointsToPixelsX((sheet.GetColumnWidth(index) * 7 + 5) * 0.75 * zoom / 100) : 0;
        }
    }

    /// <summary>
    /// A band of rows (vertical) or columns: where it starts and how long it is, its first row or
    /// column, the first it may scroll to, how many it shows whole, and the last it shows at all.
    /// </summary>
    internal sealed class Band
    {
        private readonly PaneList list;
        private readonly bool vertical;
        private int first;
        private int min;
        private int start;
        private int size;
        private int count;
        private int last;

        internal Band(PaneList list, bool vertical)
        {
            this.list = list;
            this.vertical = vertical;
        }

        internal int First() { return first; }

        internal int Min() { return min; }

        internal int Start() { return start; }

        internal int Size() { return size; }

        internal int Last() { return last; }

        /// <summary>
        /// How many rows or columns the band shows whole.
        /// </summary>
        internal int WholeCount() { return count; }

        internal void Move(int newStart) { start = newStart; }

        internal void Arrange(DeviceContext context, int first, int min, int start, int size)
        {
            this.first = first;
            this.min = min;
            this.start = start;
            this.size = Math.Max(size, 0);
            int limit = vertical ? CellRange.MaxRow : CellRange.MaxColumn;
            int used = 0;
            count = 0;
            last = first;
            for (int index = first; index <= limit && used < size; index++)
            {
                used += list.PixelSize(context, vertical, index);
                last = index;
                if (used <= size)
                    count++;
            }
        }

        /// <summary>
        /// The pixels from one row or column to another, both included.
        /// </summary>
        internal int Measure(DeviceContext context, int from, int to)
        {
            int pixels = 0;
            for (int index = from; index <= to; index++)
                pixels += list.PixelSize(context, vertical, index);
            return pixels;
        }

        /// <summary>
        /// The pixels of each row or column of a span.
        /// </summary>
        internal RenderResult Measure(CellSpan span)
        {
            RenderResult result = new RenderResult();
            result.Initialize(span, 0);
            Document view = list.GetView();
            DeviceContext context = view.AcquireDeviceContext();
            try
            {
                for (int index = span.First(); index <= span.Last(); index++)
                    result.Set(index, list.PixelSize(context, vertical, index));
            }
            finally
            {
                view.ReleaseDeviceContext();
            }
            return result;
        }

        /// <summary>
        /// The first row or column to scroll to so that the given one is the last the band shows
        /// whole; the given one when even it alone does not fit.
        /// </summary>
        internal int FirstToShow(DeviceContext context, int lastIndex)
        {
            int used = list.PixelSize(context, vertical, lastIndex);
            int result = lastIndex;
            while (result > min && used + list.PixelSize(context, vertical, result - 1) <= size)
                used += list.PixelSize(context, vertical, --result);
            return result;
        }
    }
}
