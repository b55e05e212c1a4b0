/*
 * Caches a snapshot of the current workbook, sheet, selection, shape and protection state, and
 * answers from it whether each spreadsheet command is enabled. The snapshot loads lazily:
 * MarkRefreshPending marks it stale, and the next query calls Refresh, which takes the owner's
 * read lock, gets the current CellFormat and hands it to Load; RefreshAsync does the same with a
 * UiJob's result. Load rebuilds the cached fields in a fixed order, because later steps such as
 * the selection flags read protection values set earlier. Most Can* methods combine these cached
 * values with IsEditing, which asks the owner each time. Clipboard queries bracket their work with
 * the owner's session Reset and Flush.
 */
using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Charts;
using SpreadsheetGear.Printing;
using SpreadsheetGear.Shapes;
using ClipboardSession = IPlatformServices;

partial class CommandState
{
     /// <summary>
     /// Source of the clipboard session, the editor, the read lock and the current CellFormat;
     /// every lock call in this class goes through it.
     /// </summary>
     private readonly WorkbookCloser owner;
     private IWorkbook workbook;
     private IWorksheet worksheet;
     private ISheet activeSheet;
     private ISheet firstVisibleSheet;
     private IWorksheetWindowInfo windowInfo;
     private IRange selection;
     /// <summary>
     /// True when the selection is locked or its lock state is mixed (LockedDefined false); it only
     /// restricts anything once the worksheet's contents are protected.
     /// </summary>
     private bool selectionLocked;
     private IRange activeCell;
     private IAutoFilter autoFilter;
     private IComment comment;
     private IShapeRange shapes;
     private IChart chart;
     private IChartSheet chartSheet;
     private IChartSheetWindowInfo chartSheetWindowInfo;
     private DisplayDrawingObjects displayDrawingObjects;
     private ShapeSelectionKind selectionKind;
     /// <summary>
     /// Copied from the active cell by Load, and 0 when there is no active cell.
     /// </summary>
     private int activeRow;
     private int activeColumn;
     /// <summary>
     /// Number of areas in the selection, or 0 when there is no selection or selecting it is not
     /// allowed; HasSingleArea tests for exactly 1.
     /// </summary>
     private int areaCount;
     private int sheetCount;
     private int splitColumns;
     private int splitRows;
     private int shapeCount;
     private bool filterApplied;
     /// <summary>
     /// Both range flags come from GetFlags on the unwrapped selection, and both are false when no
     /// allowed selection exists.
     /// </summary>
     private bool secondRangeFlag;
     private bool firstRangeFlag;
     private bool freezePanes;
     /// <summary>
     /// Set when NameValidator.FindPrimary or FindSecondary returns a result for the active cell.
     /// </summary>
     private bool hasPrimaryLink;
     private bool hasSecondaryLink;
     /// <summary>
     /// Taken from the chart sheet first and then overwritten by the worksheet's ProtectContents
     /// when a worksheet is present.
     /// </summary>
     private bool contentsProtected;
     private bool structureProtected;
     private bool shapesProtected;
     private bool entireRows;
     private bool entireColumns;
     private bool entireSheet;
     /// <summary>
     /// True from construction until Load runs; only MarkRefreshPending sets it again.
     /// </summary>
     private bool refreshPending;
     /// <summary>
     /// Both selection permissions stay true unless the worksheet has contents protection.
     /// </summary>
     private bool selectAnyAllowed;
     private bool selectUnlockedAllowed;
     /// <summary>
     /// All allow* permissions default to true and are only narrowed by a protected worksheet's
     /// IProtection settings.
     /// </summary>
     private bool allowFormatCells;
     private bool allowFormatColumns;
     private bool allowFormatRows;
     private bool allowInsertColumns;
     private bool allowInsertRows;
     private bool allowInsertHyperlinks;
     private bool allowDeleteColumns;
     private bool allowDeleteRows;
     private bool allowSorting;
     private bool allowFiltering;
     private bool drawingObjectsProtected;
     /// <summary>
     /// Both chart locks default to true when there is no chart sheet, until a single selected
     /// embedded chart sets them from its own state.
     /// </summary>
     private bool chartFormatLocked;
     private bool chartDataLocked;
     private bool shapesFormatLocked;

     /// <summary>
     /// Marks the snapshot stale, so the first query triggers the initial load.
     /// </summary>
     internal CommandState(WorkbookCloser owner)
     {
          this.owner = owner;
          MarkRefreshPending();
     }

     /// <summary>
     /// Like the other accessors, it calls Refresh first, so a stale snapshot is reloaded before
     /// the cached field is returned.
     /// </summary>
     internal IRange ActiveCell()
     {
          Refresh();
          return activeCell;
     }
     internal IComment ActiveComment()
     {
          Refresh();
          return comment;
     }
     internal bool CanEditWorkbook()
     {
          Refresh();
          return IsStructureEditable() && !IsEditing();
     }
     internal bool CanEditSelection()
     {
          Refresh();
          return IsStructureEditable() && HasSelection() && !IsEditing();
     }
     internal IAutoFilter AutoFilter()
     {
          Refresh();
          return autoFilter;
     }
     /// <summary>
     /// Gets the filter through AutoFilter, so it refreshes first, and casts it to
     /// RangeAdapter.AutoFilterNode to get its range; it returns null when the sheet has no auto
     /// filter.
     /// </summary>
     internal IRange AutoFilterRange()
     {
          IAutoFilter filter = AutoFilter();
          return filter != null ? ((RangeAdapter.AutoFilterNode)filter).GetRange() : null;
     }
     internal bool HasAutoFilter()
     {
          Refresh();
          return autoFilter != null;
     }
     internal bool IsFilterApplied()
     {
          Refresh();
          return filterApplied;
     }
     /// <summary>
     /// The &amp; binds tighter than |, so this reads: any selection allowed, or unlocked selection
     /// allowed and the selection not locked. With NoRestrictions it is true; with unlocked-only it
     /// is true just when selectionLocked is false; with NoSelection both flags are false, so it is
     /// false. It does not refresh; callers do that.
     /// </summary>
     private bool IsSelectionAllowed()
     {
          return selectAnyAllowed | selectUnlockedAllowed & !selectionLocked;
     }
     internal IChart Chart()
     {
          Refresh();
          return chart;
     }
     internal IChartSheet ChartSheet()
     {
          Refresh();
          return chartSheet;
     }
     /// <summary>
     /// Takes and releases the owner's lock through CheckChartSheetWindowInfo before returning the
     /// cached chart sheet window info.
     /// </summary>
     internal IChartSheetWindowInfo ChartSheetWindowInfo()
     {
          Refresh();
          CheckChartSheetWindowInfo(chartSheetWindowInfo);
          return chartSheetWindowInfo;
     }
     internal bool CanInsertChart()
     {
          Refresh();
          return HasWorksheet() && !contentsProtected && !IsEditing();
     }
     /// <summary>
     /// The checks run in priority order: an active editor decides alone; a shape selection comes
     /// next and needs unprotected shapes; only then is the cell selection checked against the
     /// clipboard.
     /// </summary>
     internal bool CanCut()
     {
          if (IsEditing()) return Editor().CanCut();
          if (this.ShapeRange() != null) return !shapesProtected && CommandClipboard.CanCut(this.ShapeRange());
          return IsSelectionAllowed() && CommandClipboard.CanCut(Clipboard(), this.Selection());
     }
     internal bool CanCopy()
     {
          if (IsEditing()) return Editor().CanCopy();
          if (this.ShapeRange() != null) return !shapesProtected && CommandClipboard.CanCopy(this.ShapeRange());
          return IsSelectionAllowed() && CommandClipboard.CanCopy(Clipboard(), this.Selection());
     }
     /// <summary>
     /// Blocks on CanPasteAsync through AsyncBridge.Run, so the caller gets a plain bool.
     /// </summary>
     internal bool CanPaste()
     {
          return AsyncBridge.Run<bool>(CanPasteAsync());
     }
     /// <summary>
     /// Returns false when there is no clipboard session; otherwise the same editor, shape and cell
     /// priority as CanCut applies.
     /// </summary>
     internal async Task<bool> CanPasteAsync()
     {
          ClipboardSession clipboard = Clipboard();
          bool result = false;
          if (clipboard != null)
          {
               // Reset is paired with Flush in the finally block, so the session is flushed even
               // when one of the early returns below is taken or a check throws.
               clipboard.Reset();
               try
               {
                    if (IsEditing()) return Editor().CanPaste();
                    IShapeRange selectedShapes = this.ShapeRange();
                    if (selectedShapes != null) return !shapesProtected && CommandClipboard.CanPaste(selectedShapes);
                    // The cell paste check runs on the clipboard's dispatcher; if the selection
                    // may not be selected, result stays false.
                    if (IsSelectionAllowed())
                         result = await AsyncBridge.Run<bool>(clipboard.GetDispatcher(), CommandClipboard.CanPasteAsync(clipboard, this.Selection()));
               }
               finally { clipboard.Flush(); }
          }
          return result;
     }
     internal bool CanPasteSpecial()
     {
          return AsyncBridge.Run<bool>(CanPasteSpecialAsync());
     }
     /// <summary>
     /// Paste special only applies to cell selections, so an active editor or a selected shape
     /// range gives false before the clipboard is touched.
     /// </summary>
     internal async Task<bool> CanPasteSpecialAsync()
     {
          if (IsEditing()) return false;
          if (this.ShapeRange() != null) return false;
          ClipboardSession clipboard = Clipboard();
          if (clipboard != null && IsSelectionAllowed())
          {
               clipboard.Reset();
               try { return await AsyncBridge.Run<bool>(clipboard.GetDispatcher(), CommandClipboard.CanPasteAsync(clipboard, this.Selection())); }
               finally { clipboard.Flush(); }
          }
          return false;
     }
     internal ClipboardSession Clipboard()
     {
          return Owner().Clipboard();
     }
     internal bool CanMoveSheet()
     {
          Refresh();
          return IsStructureEditable() && !IsEditing();
     }
     internal bool CanEditChart()
     {
          Refresh();
          return HasChart() && !contentsProtected && !IsEditing();
     }
     /// <summary>
     /// Needs CanEditChart plus an unlocked format; for example, with no chart sheet and no single
     /// selected chart, chartFormatLocked stays true, so this is false.
     /// </summary>
     internal bool CanFormatChart()
     {
          Refresh();
          return CanEditChart() && !chartFormatLocked;
     }
     internal bool CanEditChartData()
     {
          Refresh();
          return CanEditChart() && !chartDataLocked;
     }
     internal bool CanEditCells()
     {
          return this.IsSelectionEditable() && !IsEditing();
     }
     /// <summary>
     /// A selection with two areas gives areaCount 2, so HasSingleArea, and with it sorting, is
     /// false.
     /// </summary>
     internal bool CanSort()
     {
          Refresh();
          return HasSelection() && this.HasSingleArea() && allowSorting && !IsEditing();
     }
     internal bool CanAddAutoFilter()
     {
          Refresh();
          return CanEditCells() && !HasAutoFilter();
     }
     /// <summary>
     /// Needs an existing auto filter plus the sheet's filtering permission; allowFiltering is true
     /// when the sheet is unprotected.
     /// </summary>
     internal bool CanFilter()
     {
          Refresh();
          return HasAutoFilter() && allowFiltering && !IsEditing();
     }
     internal bool CanRemoveAutoFilter()
     {
          Refresh();
          return CanEditCells() && HasAutoFilter();
     }
     internal bool CanShowAllData()
     {
          Refresh();
          return CanEditCells() && IsFilterApplied();
     }
     internal bool CanClearContents()
     {
          Refresh();
          return CanEditCells();
     }
     internal bool CanGoTo()
     {
          Refresh();
          return HasSelection() && !IsEditing();
     }
     internal bool CanFill()
     {
          Refresh();
          return CanEditCells();
     }
     internal bool CanShowDeleteMenu()
     {
          Refresh();
          return this.IsSelectionEditable() && !IsEditing();
     }
     /// <summary>
     /// Deleting cells is refused when the whole sheet is selected (entireRows and entireColumns
     /// both true).
     /// </summary>
     internal bool CanDeleteCells()
     {
          Refresh();
          return this.IsSelectionEditable() && !entireSheet && !IsEditing();
     }
     /// <summary>
     /// A shift-left delete is refused for whole-row selections and while any filter is applied;
     /// CanDeleteShiftUp mirrors this for whole columns.
     /// </summary>
     internal bool CanDeleteShiftLeft()
     {
          Refresh();
          return this.IsSelectionEditable() && !entireRows && !IsEditing() && !IsFilterApplied();
     }
     internal bool CanDeleteShiftUp()
     {
          Refresh();
          return this.IsSelectionEditable() && !entireColumns && !IsEditing() && !IsFilterApplied();
     }
     internal bool CanDeleteColumns()
     {
          Refresh();
          return HasSelection() && allowDeleteColumns && !entireRows && !IsEditing();
     }
     internal bool CanDeleteRows()
     {
          Refresh();
          return HasSelection() && allowDeleteRows && !entireColumns && !IsEditing();
     }
     internal bool CanDeleteSheet()
     {
          Refresh();
          return IsStructureEditable() && !IsEditing();
     }
     /// <summary>
     /// Load sets Hide when there is no workbook, so this is false then.
     /// </summary>
     internal bool ShowsDrawingObjects()
     {
          Refresh();
          return displayDrawingObjects != DisplayDrawingObjects.Hide;
     }
     internal bool CanCopyPicture()
     {
          Refresh();
          return HasSelection() && !IsEditing();
     }
     internal bool CanEditShapes()
     {
          Refresh();
          return HasShapes() && !IsEditing();
     }
     internal ISheet FirstVisibleSheet()
     {
          Refresh();
          return firstVisibleSheet;
     }
     internal bool CanInsertShape()
     {
          Refresh();
          return HasWorksheet() && !contentsProtected && !IsEditing();
     }
     internal bool CanFormatCells()
     {
          Refresh();
          return HasSelection() && allowFormatCells && !IsEditing();
     }
     /// <summary>
     /// Unlike most checks, it needs editing to be active; HasSelection triggers the refresh.
     /// </summary>
     internal bool CanFormatEditedText()
     {
          return IsEditing() && HasSelection() && allowFormatCells && Editor().CanFormatText();
     }
     internal bool CanFormatShapes()
     {
          Refresh();
          return AreShapesSelectable() && !shapesFormatLocked && !IsEditing();
     }
     internal bool CanFormatEditedShapeText()
     {
          return IsEditing() && HasShapes() && Editor().CanFormatText();
     }
     internal bool CanZoom()
     {
          Refresh();
          return HasWindowInfo() && !IsEditing();
     }
     internal bool ArePanesUnfrozen()
     {
          Refresh();
          return !freezePanes;
     }
     internal bool CanFind()
     {
          Refresh();
          return HasWorksheet() && !IsEditing();
     }
     /// <summary>
     /// The ellipsis variant is returned when both flags are equal: a plain cell block (both false)
     /// or the whole sheet (both true). Whole rows only, or whole columns only, gives the plain
     /// text.
     /// </summary>
     internal string GroupMenuText()
     {
          if (IsEntireColumns() == IsEntireRows())
               return "&Group...";
          return "&Group";
     }
     internal string UngroupMenuText()
     {
          if (IsEntireColumns() == IsEntireRows())
               return "&Ungroup...";
          return "&Ungroup";
     }
     /// <summary>
     /// The active cell only counts when the selection itself may be selected.
     /// </summary>
     internal bool HasActiveCell()
     {
          Refresh();
          return ActiveCell() != null && IsSelectionAllowed();
     }
     internal bool HasComment()
     {
          Refresh();
          return ActiveComment() != null;
     }
     internal bool HasChart()
     {
          Refresh();
          return Chart() != null;
     }
     internal bool HasChartSheet()
     {
          Refresh();
          return ChartSheet() != null;
     }
     internal bool HasAnyRangeFlag()
     {
          Refresh();
          return secondRangeFlag || firstRangeFlag;
     }
     internal bool HasSecondRangeFlag()
     {
          Refresh();
          return secondRangeFlag;
     }
     internal bool HasFirstRangeFlag()
     {
          Refresh();
          return firstRangeFlag;
     }
     internal bool HasSelection()
     {
          Refresh();
          return this.Selection() != null && IsSelectionAllowed();
     }
     internal bool IsSelectionEditable()
     {
          Refresh();
          return HasSelection() && !contentsProtected;
     }
     internal bool HasShapes()
     {
          Refresh();
          return this.ShapeRange() != null;
     }
     /// <summary>
     /// Grouping needs at least two shapes, none inside an existing group and none that cannot be
     /// grouped.
     /// </summary>
     internal bool CanGroupShapes()
     {
          if (HasShapes())
          {
               ShapeRangeImpl range = Internals.Unwrap(this.ShapeRange());
               return range.Count > 1 && !range.IsInsideGroup() && !range.ContainsUngroupable();
          }
          return false;
     }
     /// <summary>
     /// Ungrouping needs at least one group in the range, and the range must not sit inside a
     /// group.
     /// </summary>
     internal bool CanUngroupShapes()
     {
          if (HasShapes())
          {
               ShapeRangeImpl range = Internals.Unwrap(this.ShapeRange());
               return range.ContainsGroups() && !range.IsInsideGroup();
          }
          return false;
     }
     internal bool HasWorksheet()
     {
          Refresh();
          return Worksheet() != null;
     }
     internal bool CanInsertSheet()
     {
          Refresh();
          return IsStructureEditable() && !IsEditing();
     }
     internal bool CanInsertCells()
     {
          Refresh();
          return this.IsSelectionEditable() && !entireSheet && !IsEditing();
     }
     internal bool CanInsertShiftDown()
     {
          Refresh();
          return this.IsSelectionEditable() && !entireColumns && !IsEditing() && !IsFilterApplied();
     }
     internal bool CanInsertShiftRight()
     {
          Refresh();
          return this.IsSelectionEditable() && !entireRows && !IsEditing() && !IsFilterApplied();
     }
     internal bool CanInsertColumns()
     {
          Refresh();
          return HasSelection() && allowInsertColumns && !entireRows && !IsEditing();
     }
     internal bool CanInsertRows()
     {
          Refresh();
          return HasSelection() && allowInsertRows && !entireColumns && !IsEditing();
     }
     internal bool CanInsertHyperlink()
     {
          Refresh();
          return HasSelection() && allowInsertHyperlinks && !IsEditing();
     }
     /// <summary>
     /// The active row and column are compared with 0, so an active cell at row 0, column 0 gives
     /// false, and any other active cell passes this test.
     /// </summary>
     internal bool CanGoHome()
     {
          Refresh();
          return HasActiveCell() && (activeRow > 0 || activeColumn > 0) && !IsEditing();
     }
     /// <summary>
     /// True when neither NameValidator lookup found anything for the active cell, including when
     /// there is no active cell.
     /// </summary>
     internal bool ActiveCellHasNoLinks()
     {
          Refresh();
          return !hasPrimaryLink && !hasSecondaryLink;
     }
     internal bool IsEntireColumns()
     {
          Refresh();
          return entireColumns;
     }
     internal bool IsEntireRows()
     {
          Refresh();
          return entireRows;
     }
     internal bool AreDrawingObjectsProtected()
     {
          Refresh();
          return drawingObjectsProtected;
     }
     internal bool HasSingleArea()
     {
          Refresh();
          return areaCount == 1;
     }
     internal bool HasSingleShape()
     {
          Refresh();
          return shapeCount == 1;
     }
     internal bool IsRefreshPending()
     {
          return refreshPending;
     }
     internal bool CanPageSetup()
     {
          Refresh();
          return HasWorksheet() && !IsEditing();
     }
     internal bool CanUseWorkbook()
     {
          Refresh();
          return HasWorkbook() && !IsEditing();
     }
     internal IRange Selection()
     {
          Refresh();
          return selection;
     }
     /// <summary>
     /// True only when the active cell has a primary or secondary link and no edit is in progress.
     /// </summary>
     internal bool CanSelectCells()
     {
          Refresh();
          return !ActiveCellHasNoLinks() && !IsEditing();
     }
     internal bool CanRemoveSplit()
     {
          Refresh();
          return !HasNoSplitPanes() && !IsEditing();
     }
     internal bool CanEditActiveSheet()
     {
          Refresh();
          return IsStructureEditable() && !IsEditing();
     }
     internal bool CanFormatRows()
     {
          Refresh();
          return HasSelection() && allowFormatRows && !IsEditing();
     }
     internal bool CanFormatColumns()
     {
          Refresh();
          return HasSelection() && allowFormatColumns && !IsEditing();
     }
     internal bool CanSelectRange()
     {
          Refresh();
          return HasSelection() && !IsEditing();
     }
     internal bool CanMoveCells()
     {
          Refresh();
          return this.IsSelectionEditable() && !IsEditing() && !entireColumns;
     }
     internal bool CanMoveColumns()
     {
          Refresh();
          return this.IsSelectionEditable() && !IsEditing() && !entireRows;
     }
     internal ShapeSelectionKind SelectionKind()
     {
          Refresh();
          return selectionKind;
     }
     internal IShapeRange ShapeRange()
     {
          Refresh();
          return shapes;
     }
     internal ISheet SheetObject()
     {
          Refresh();
          return activeSheet;
     }
     internal bool CanEditWindowInfo()
     {
          Refresh();
          return HasWindowInfo() && !IsEditing();
     }
     /// <summary>
     /// Both split counts come from the window info and are 0 without one.
     /// </summary>
     internal bool HasNoSplitPanes()
     {
          Refresh();
          return splitColumns == 0 && splitRows == 0;
     }
     /// <summary>
     /// True only when the panes are currently frozen.
     /// </summary>
     internal bool CanToggleFreeze()
     {
          Refresh();
          return !ArePanesUnfrozen() && !IsEditing();
     }
     /// <summary>
     /// Also needs at least one sheet whose visibility is Visible.
     /// </summary>
     internal bool IsActiveSheetReady()
     {
          Refresh();
          return firstVisibleSheet != null && !IsEditing() && IsStructureEditable();
     }
     internal IWorkbook Workbook()
     {
          Refresh();
          return workbook;
     }
     /// <summary>
     /// Returns null when no workbook is loaded rather than reading Colors from null.
     /// </summary>
     internal IColors Colors()
     {
          if (!HasWorkbook()) return null;
          return Workbook().Colors;
     }
     internal IWorksheet Worksheet()
     {
          Refresh();
          return worksheet;
     }
     internal IWorksheetWindowInfo WindowInfo()
     {
          Refresh();
          return windowInfo;
     }
     internal bool HasSheetOrChart()
     {
          Refresh();
          return (HasWorksheet() || HasChartSheet()) && !IsEditing();
     }
     internal void MarkRefreshPending()
     {
          refreshPending = true;
     }
     /// <summary>
     /// Printing the selection needs an allowed selection on a worksheet; printing the sheet or
     /// workbook accepts a worksheet or a chart sheet; any other PrintWhat value, or an active
     /// edit, gives false.
     /// </summary>
     internal bool CanPrint(PrintWhat printWhat)
     {
          if (!IsEditing()) switch (printWhat)
          {
               case PrintWhat.Selection:
                    return IsSelectionAllowed() && HasWorksheet();
               case PrintWhat.Sheet:
               case PrintWhat.Workbook:
                    return HasWorksheet() || HasChartSheet();
          }
          return false;
     }
     internal SelectionEditorBase Editor()
     {
          return Owner().Editor();
     }
     private bool AreShapesSelectable()
     {
          Refresh();
          return HasShapes() && !shapesProtected;
     }
     private bool HasWorkbook()
     {
          Refresh();
          return Workbook() != null;
     }
     private bool HasWindowInfo()
     {
          Refresh();
          return WindowInfo() != null;
     }
     /// <summary>
     /// Not cached: the owner is asked on every call, so edit state is current even while the
     /// snapshot is stale.
     /// </summary>
     internal bool IsEditing()
     {
          return ((IWorkbookLock)Owner()).IsEditing();
     }
     private WorkbookCloser Owner()
     {
          return owner;
     }
     /// <summary>
     /// Structure editing needs a workbook without ProtectStructure.
     /// </summary>
     private bool IsStructureEditable()
     {
          Refresh();
          return HasWorkbook() && !structureProtected;
     }
     /// <summary>
     /// Does nothing unless the snapshot is marked stale, so repeated queries reuse the cached
     /// values.
     /// </summary>
     private void Refresh()
     {
          if (refreshPending)
          {
               // The read lock is held while the format is prepared and read; ExitRead in finally
               // releases it even if Load throws.
               WorkbookCloser current = Owner();
               ((IWorkbookLock)current).EnterRead();
               try
               {
                    CellFormat format = ((IWorkbookLock)current).CurrentFormat();
                    // A null format is still passed to Load, which then clears all
                    // workbook-dependent fields.
                    if (format != null)
                         format.Prepare();
                    Load(format);
               }
               finally { ((IWorkbookLock)Owner()).ExitRead(); }
          }
     }
     /// <summary>
     /// ExitRead is called in finally with no EnterRead here, so the read lock must already be held
     /// when this starts; it is released even if the job throws.
     /// </summary>
     internal async Task<CommandState> RefreshAsync(UiJob job)
     {
          try
          {
               CellFormat format = await job.RunAsync();
               Load(format);
               return this;
          }
          finally { ((IWorkbookLock)owner).ExitRead(); }
     }
     /// <summary>
     /// Only runs while the snapshot is marked stale, so a second call with no MarkRefreshPending
     /// in between leaves the cache as it is.
     /// </summary>
     private void Load(CellFormat format)
     {
          if (refreshPending)
          {
               // Cleared first, so accessors called further down in Load do not re-enter Refresh.
               refreshPending = false;
               if (format != null)
               {
                    workbook = format.Workbook();
                    activeSheet = format.ActiveSheet();
                    chartSheet = format.ChartSheet();
                    chartSheetWindowInfo = format.ChartSheetWindowInfo();
                    worksheet = format.Worksheet();
                    windowInfo = format.WindowInfo();
                    shapes = format.ShapeRange();
                    // A cell selection and active cell are kept only when neither shapes nor a
                    // chart sheet is selected.
                    if (shapes == null && chartSheet == null)
                    {
                         selection = format.Selection();
                         // For example, a selection mixing locked and unlocked cells has
                         // LockedDefined false and counts as locked.
                         selectionLocked = selection != null && (selection.Locked || !selection.LockedDefined);
                         activeCell = format.ActiveCell();
                    }
                    else
                    {
                         selection = null;
                         selectionLocked = false;
                         activeCell = null;
                    }
               }
               else
               {
                    // With no format, everything is cleared and the branches below fall back to
                    // their defaults.
                    workbook = null;
                    worksheet = null;
                    windowInfo = null;
                    activeSheet = null;
                    chartSheet = null;
                    chartSheetWindowInfo = null;
                    chart = null;
                    shapes = null;
                    selection = null;
                    selectionLocked = false;
                    activeCell = null;
               }
               // Row, column, comment and link flags all derive from the active cell and reset to
               // 0, null or false without one.
               if (activeCell != null)
               {
                    activeRow = activeCell.Row;
                    activeColumn = activeCell.Column;
                    comment = activeCell.Comment;
                    hasPrimaryLink = NameValidator.FindPrimary(activeCell) != null;
                    hasSecondaryLink = NameValidator.FindSecondary(activeCell) != null;
               }
               else
               {
                    activeRow = activeColumn = 0;
                    comment = null;
                    hasPrimaryLink = hasSecondaryLink = false;
               }
               IProtection protection;
               if (workbook != null)
               {
                    structureProtected = workbook.ProtectStructure;
                    displayDrawingObjects = workbook.DisplayDrawingObjects;
                    ISheets sheets = workbook.Sheets;
                    sheetCount = sheets.Count;
                    firstVisibleSheet = null;
                    // Stops at the first sheet whose visibility is Visible; hidden sheets are
                    // skipped, and the result stays null if none is visible.
                    for (int index = 0; index < sheetCount; index++)
                    {
                         ISheet sheet = sheets[index];
                         if (sheet.Visible == SheetVisibility.Visible)
                         {
                              firstVisibleSheet = sheet;
                              break;
                         }
                    }
               }
               else
               {
                    displayDrawingObjects = DisplayDrawingObjects.Hide;
                    sheetCount = 0;
                    structureProtected = false;
                    firstVisibleSheet = null;
               }
               // Reset here so the chart-sheet and worksheet branches below start from unprotected
               // values.
               contentsProtected = false;
               drawingObjectsProtected = false;
               shapesFormatLocked = false;
               if (chartSheet != null)
               {
                    IChart sheetChart = chartSheet.Chart;
                    // The chart sheet's chart counts as the active chart only while no shapes are
                    // selected on it.
                    if (shapes == null) chart = sheetChart;
                    else chart = null;
                    shapesProtected = sheetChart.ProtectSelection;
                    contentsProtected = chartSheet.ProtectContents;
                    drawingObjectsProtected = chartSheet.ProtectDrawingObjects;
                    // On a chart sheet all three format and data locks follow the sheet's contents
                    // protection.
                    shapesFormatLocked = chartFormatLocked = chartDataLocked = contentsProtected;
               }
               else
               {
                    chart = null;
                    // Without a chart sheet both chart locks start as true; only the single
                    // embedded chart case below can clear them.
                    chartDataLocked = chartFormatLocked = true;
               }
               if (worksheet != null)
               {
                    autoFilter = worksheet.AutoFilter;
                    filterApplied = false;
                    if (autoFilter != null)
                    {
                         IFilters filters = autoFilter.Filters;
                         int filterCount = filters.Count;
                         // filterApplied becomes true as soon as any column filter is On; the loop
                         // then stops.
                         for (int index = 0; index < filterCount; index++)
                              if (filters[index].On)
                              {
                                   filterApplied = true;
                                   break;
                              }
                    }
                    contentsProtected = worksheet.ProtectContents;
                    drawingObjectsProtected = worksheet.ProtectDrawingObjects;
                    // Protection settings are only consulted when the worksheet's contents are
                    // protected; otherwise everything below is allowed.
                    protection = contentsProtected ? worksheet.Protection : null;
               }
               else
               {
                    autoFilter = null;
                    filterApplied = false;
                    protection = null;
               }
               if (protection != null)
               {
                    selectAnyAllowed = worksheet.EnableSelection == EnableSelection.NoRestrictions;
                    selectUnlockedAllowed = worksheet.EnableSelection != EnableSelection.NoSelection;
                    // Formatting cells is allowed either by the protection setting or by an
                    // unlocked selection; a protected sheet with an unlocked selection still
                    // allows it.
                    allowFormatCells = protection.AllowFormattingCells || !selectionLocked;
                    allowFormatColumns = protection.AllowFormattingColumns;
                    allowFormatRows = protection.AllowFormattingRows;
                    allowInsertColumns = protection.AllowInsertingColumns;
                    allowInsertRows = protection.AllowInsertingRows;
                    allowInsertHyperlinks = protection.AllowInsertingHyperlinks;
                    allowDeleteColumns = protection.AllowDeletingColumns;
                    allowDeleteRows = protection.AllowDeletingRows;
                    allowSorting = protection.AllowSorting;
                    allowFiltering = protection.AllowFiltering;
               }
               else
               {
                    selectAnyAllowed = true;
                    selectUnlockedAllowed = true;
                    allowFormatCells = true;
                    allowFormatColumns = true;
                    allowFormatRows = true;
                    allowInsertColumns = true;
                    allowInsertRows = true;
                    allowInsertHyperlinks = true;
                    allowDeleteColumns = true;
                    allowDeleteRows = true;
                    allowSorting = true;
                    allowFiltering = true;
               }
               if (windowInfo != null)
               {
                    freezePanes = windowInfo.FreezePanes;
                    splitColumns = windowInfo.SplitColumns;
                    splitRows = windowInfo.SplitRows;
               }
               else
               {
                    splitRows = splitColumns = 0;
                    freezePanes = false;
               }
               // This must follow the protection block, since IsSelectionAllowed reads
               // selectAnyAllowed, selectUnlockedAllowed and selectionLocked set above.
               if (selection != null && IsSelectionAllowed())
               {
                    areaCount = selection.AreaCount;
                    entireColumns = selection.IsEntireColumns;
                    entireRows = selection.IsEntireRows;
                    // The whole sheet counts as selected when the selection spans both entire
                    // columns and entire rows.
                    entireSheet = entireColumns && entireRows;
                    Internals.Unwrap(selection).GetFlags(out firstRangeFlag, out secondRangeFlag);
               }
               else
               {
                    areaCount = 0;
                    entireColumns = entireRows = false;
                    entireSheet = false;
                    secondRangeFlag = firstRangeFlag = false;
               }
               if (shapes != null)
               {
                    shapeCount = shapes.Count;
                    // Shapes are protected only when drawing objects are protected and the shapes
                    // are locked or of mixed lock state; for example, locked shapes on an
                    // unprotected sheet stay editable.
                    shapesProtected = drawingObjectsProtected && (shapes.Locked || !shapes.LockedDefined);
                    selectionKind = ShapeSelectionHelper.GetKind(shapes);
                    shapesFormatLocked = shapesProtected;
                    ChartImpl embeddedChart;
                    // A single selected shape holding a chart gets chart-specific handling and
                    // ends Load here.
                    if (shapeCount == 1 && shapes[0].HasChart)
                    {
                         embeddedChart = shapes[0].Chart as ChartImpl;
                         // A protected chart protects the shape; otherwise the embedded chart
                         // becomes the active chart only if its host is active.
                         if (embeddedChart.IsSelectionProtected())
                              shapesProtected = true;
                         else if (embeddedChart.Host().IsActive()) chart = embeddedChart;
                         // On a chart sheet the locks already follow the sheet, so only a
                         // worksheet-embedded chart sets them here, combined with contents
                         // protection.
                         if (chartSheet == null)
                         {
                              chartDataLocked = contentsProtected || embeddedChart.IsDataLocked();
                              chartFormatLocked = contentsProtected || embeddedChart.IsFormatLocked();
                         }
                         // The shape's format lock also follows the chart's data lock.
                         shapesFormatLocked = shapesProtected || chartDataLocked;
                         return;
                    }

                    // With several shapes, only the first chart found adds its selection
                    // protection to the shapes.
                    if ((embeddedChart = ((ShapeRangeImpl)shapes).FirstChart()) != null)
                    {
                         shapesProtected = shapesProtected || embeddedChart.IsSelectionProtected();
                         return;
                    }
               }
               else
               {
                    // Without shapes the shape count, protection and selection kind go back to
                    // their defaults.
                    shapeCount = 0;
                    shapesProtected = shapesFormatLocked = false;
                    selectionKind = ShapeSelectionKind.None;
               }
          }
     }

     /// <summary>
     /// Takes the owner's lock and releases it in finally, so the lock is freed even if the body
     /// throws.
     /// </summary>
     private void CheckChartSheetWindowInfo(IChartSheetWindowInfo info)
     {
          Owner().EnterLock();
          try
          {
          }
          finally
          {
               Owner().ExitLock();
          }
     }
}
