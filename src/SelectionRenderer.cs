internal partial class SelectionRenderer : GridElement {
    private Pane owner;
    private FillHandlePainter painter;
    private ResultLoader hitTester;
    /// <summary>
    /// One cell set sized to the full grid is kept and cleared on each selection paint, instead of
    /// being allocated per paint.
    /// </summary>
    private CellSet cellSet;
    internal SelectionRenderer(Pane owner) {
        this.owner = owner;
        this.painter = new FillHandlePainter(this);
        this.hitTester = new ResultLoader(this);
        this.cellSet = new CellSet(CellRange.MaxColumn, CellRange.MaxRow);
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal FillHandlePainter GetPainter() => this.painter;
    [System.Runtime.CompilerServices.SpecialName]
    internal ResultLoader GetHitTester() => this.hitTester;
    [System.Runtime.CompilerServices.SpecialName]
    internal PixelRect CalculateSelectionRect() {
        Pane view = this.GetOwner();
        PixelRect rect = new PixelRect(-view.OffsetX(), -view.OffsetY(), view.Width(), view.Height());
        PixelRect clip = this.GetBorderStyle().ClientBounds();
        clip.MoveTo(-view.OffsetX(), -view.OffsetY());
        rect.Intersect(clip);
        rect.SetLeft(rect.Left() + 1);
        rect.SetTop(rect.Top() + 1);
        rect.SetWidth(rect.Width() - 1);
        rect.SetHeight(rect.Height() - 1);
        return rect;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal CellRangeInfo GetRangeInfo() => this.GetOwner().GetRangeInfo();
    [System.Runtime.CompilerServices.SpecialName]
    internal Pane GetOwner() => this.owner;
    [System.Runtime.CompilerServices.SpecialName]
    internal BorderStyle GetBorderStyle() => this.GetOwner().GetLayout();
    [System.Runtime.CompilerServices.SpecialName]
    internal CellFormat GetAppContext() => this.GetDocument().AppContext();
    [System.Runtime.CompilerServices.SpecialName]
    internal Document GetDocument() => this.GetOwner().GetList().GetView();
    /// <summary>
    /// Touch mode grows a non-empty cell rectangle by five pixels on every side, but only when the
    /// caller asks for it; an empty rectangle stays empty so callers can still skip it.
    /// </summary>
    internal PixelRect GetCellRect(CellRange cell, bool inflate) {
        PixelRect rect = this.GetBorderStyle().GetCellRect(cell);
        if (inflate && this.GetAppContext().IsTouchMode() && !rect.IsEmpty())
            rect.Inflate(5, 5);
        return rect;
    }
    /// <summary>
    /// An unprotected range always allows selection, and so does a protected one set to no
    /// restrictions; no selection always forbids it. Any other mode allows it only while the
    /// window's selected range is unlocked, and only this last case reads the window info.
    /// </summary>
    private bool IsSelectionAllowed(RangeAdapter range, SpreadsheetGear.IWorksheetWindowInfo windowInfo) {
        if (!range.ProtectContents)
            return true;
        SpreadsheetGear.EnableSelection mode = range.EnableSelection;
        if (mode == SpreadsheetGear.EnableSelection.NoRestrictions)
            return true;
        if (mode == SpreadsheetGear.EnableSelection.NoSelection)
            return false;
        return !windowInfo.RangeSelection.Locked;
    }
    /// <summary>
    /// Selection and cut marks are clipped to the trimmed selection rectangle, while freeze lines
    /// get their own clip of the whole pane so the one-pixel trim does not cut them.
    /// </summary>
    internal override void Paint(Canvas canvas) {
        base.BeginPaint(canvas, true);
        canvas.Prepare();
        this.GetPainter().Reset();
        Document document = this.GetDocument();
        CellSelection selection = document.GetSelection();
        bool showSelection = document.ShowsSelection() && this.IsSelectionAllowed(document.GetWorksheet(), document.GetWorksheetWindowInfo());
        // The active selection needs both a visible selection and a cell selection; the fill
        // handle is painted only in that case.
        bool showActive = showSelection && document.HasCellSelection();
        if (showSelection) {
            canvas.PushClip(this.CalculateSelectionRect());
            if (showActive) {
                this.DrawSelection(canvas, selection);
                this.GetPainter().Paint(canvas);
            }
            this.DrawSecondarySelection(canvas);
            canvas.PopClip();
        }
        // The shown state is written even when nothing was drawn, so the selection also learns
        // when its active marks are hidden.
        selection.SetActiveShown(showActive);
        Pane view = this.GetOwner();
        canvas.PushClip(new PixelRect(-view.OffsetX(), -view.OffsetY(), view.Width(), view.Height()));
        this.GetRangeInfo().DrawFreezeLines(canvas);
        canvas.PopClip();
        base.EndPaint(canvas, true);
    }
    /// <summary>
    /// The hit tester draws only while the selection is shown; the interaction overlay draws
    /// whenever an interaction state exists.
    /// </summary>
    internal void DrawOverlay(Canvas canvas) {
        if (this.GetDocument().ShowsSelection())
            this.GetHitTester().Draw(canvas);
        this.GetInteractionState()?.Overlay().Draw(canvas);
    }
    /// <summary>
    /// Highlighted frames use one accent brush and may grow for touch; plain frames use a pair of
    /// system brushes at normal size. Areas with an empty rectangle are skipped.
    /// </summary>
    private void DrawRanges(Canvas canvas, CellSelection selection, bool highlight) {
        System.Collections.Generic.List<CellRange> areas = selection.Areas();
        for (int i = 0; i < areas.Count; i++) {
            PixelRect rect = this.GetCellRect(areas[i], highlight);
            if (rect.IsEmpty())
                continue;
            if (highlight)
                canvas.DrawFrame(rect, canvas.GetAccentBrush((AccentColor)5));
            else
                canvas.DrawFrame(rect, canvas.GetSystemBrush((SystemColor)11), canvas.GetSystemBrush((SystemColor)12));
        }
    }
    /// <summary>
    /// The cut selection is always drawn as plain frames, never highlighted.
    /// </summary>
    private void DrawSecondarySelection(Canvas canvas) {
        this.DrawRanges(canvas, this.GetDocument().GetCutSelection(), false);
    }
    /// <summary>
    /// While editing, only the highlighted frames are drawn. Otherwise every area is merged into
    /// the cell set, the active cell is taken out when the pane shows it separately, and the
    /// remaining blocks are filled as one path.
    /// </summary>
    private void DrawSelection(Canvas canvas, CellSelection selection) {
        if (this.GetAppContext().IsEditing()) {
            this.DrawRanges(canvas, selection, true);
            return;
        }
        System.Collections.Generic.List<CellRange> areas = selection.Areas();
        CellRange activeCell = selection.ActiveCell();
        bool excludeActive = this.GetOwner().ShowsActiveCell();
        int areaCount = areas.Count;
        this.cellSet.Clear();
        for (int i = 0; i < areaCount; i++)
            this.cellSet.Add(areas[i]);
        if (excludeActive)
            this.cellSet.Remove(activeCell);
        CanvasPath path = canvas.CreatePath();
        try {
            path.Reset();
            CellSet.Blocks blocks = new CellSet.Blocks(this.cellSet);
            while (blocks.HasNext()) {
                blocks.Next(out CellRange block);
                PixelRect rect = this.GetCellRect(block, false);
                if (!rect.IsEmpty()) {
                    // One extra pixel in each direction lets the fill cover the right and bottom
                    // grid line of each block.
                    rect.SetWidth(rect.Width() + 1);
                    rect.SetHeight(rect.Height() + 1);
                    path.AddRectangle(rect);
                }
            }
            canvas.FillPath(canvas.GetSystemBrush((SystemColor)10), path);
        } finally {
            // Releasing in finally frees the path even if building or filling it throws.
            path.Release();
        }
        // A single area gets highlighted frames; several areas instead get a rectangle two pixels
        // inside the active cell, and an empty selection gets no outline.
        if (areaCount == 1) {
            this.DrawRanges(canvas, selection, true);
            return;
        }
        if (areaCount > 1) {
            PixelRect activeRect = this.GetCellRect(activeCell, false);
            if (!activeRect.IsEmpty()) {
                activeRect.Inflate(-2, -2);
                canvas.DrawRectangle(canvas.GetColorPen(SpreadsheetGear.SystemColors.WindowText), activeRect);
            }
        }
    }
}
