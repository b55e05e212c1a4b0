using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Commands;
using SpreadsheetGear.Shapes;
using ActiveValidator = CommandState;
using GridHost = CellFormat;
using GridMenuItem = IMenuItem;

/// <summary>
/// The half of the grid's context menu that brings its items up to date with the selection and
/// runs what the chosen item stands for.
/// </summary>
internal abstract partial class GridContextMenu
{
	private readonly GridHost _window;

	/// <summary>
	/// Shows the items that can run on the active selection and hides the others.
	/// </summary>
	private async Task RefreshMenuItemsAsync(UiJob job)
	{
		ActiveValidator state = await _GetActiveValidator(job);
		bool shapes = state.CanEditShapes();
		bool comment = state.HasComment();
		SetVisible(_cutMenuItem, state.CanCut());
		SetVisible(_copyMenuItem, state.CanCopy());
		SetVisible(_pasteMenuItem, await state.CanPasteAsync());
		SetVisible(_pasteSpecialMenuItem, await state.CanPasteSpecialAsync());
		SetVisible(_insertCellsMenuItem, state.CanInsertCells());
		SetVisible(_deleteCellsMenuItem, state.CanShowDeleteMenu());
		SetVisible(_clearMenuItem, state.CanClearContents());
		SetVisible(_shapeOrderMenuItem, shapes);
		SetVisible(_shapeGroupMenuItem, shapes);
		SetVisible(_shapeGroupGroupMenuItem, state.CanGroupShapes());
		SetVisible(_shapeGroupUngroupMenuItem, state.CanUngroupShapes());
		SetVisible(_insertCommentMenuItem, state.HasActiveCell() && !comment);
		SetVisible(_editCommentMenuItem, comment);
		SetVisible(_deleteCommentsMenuItem, comment);
		SetVisible(_showCommentsMenuItem, comment);
		SetVisible(_hideCommentsMenuItem, comment);
		SetVisible(_gotoMenuItem, state.CanGoTo());
		SetVisible(_findReplaceMenuItem, state.CanFind());
		SetVisible(_rangeExplorerMenuItem, state.HasSelection());
		SetVisible(_chartExplorerMenuItem, state.HasChart());
		SetVisible(_shapeExplorerMenuItem, state.HasShapes());
		SetVisible(_workbookExplorerMenuItem, state.CanUseWorkbook());
		SetVisible(_workbookDesignerMenuItem, state.CanUseWorkbook());
		SetVisible(_hyperlinkMenuItem, state.CanInsertHyperlink());
		SetVisible(_buyNowMenuItem, false);
		SetVisible(_aboutMenuItem, true);
	}

	private static void SetVisible(GridMenuItem item, bool visible)
	{
		if (item != null)
			item.Visible = visible;
	}

	/// <summary>
	/// Runs the chosen item on the active selection: its command through the host, its explorer or
	/// its dialog; Insert and Delete on cells that are not whole rows or columns open their dialog.
	/// With no item (the menu opening) nothing runs; the MenuUpdate handlers follow.
	/// </summary>
	private async Task RunItemAsync(UiJob job, GridMenuItem item)
	{
		if (item == null)
			return;
		ActiveValidator state = await _GetActiveValidator(job);
		IRange range = state.Selection();
		IShapeRange shapes = state.ShapeRange();
		CommandHelper helper = new CommandHelper(WorkbookCloser);
		Command command = item.Name switch
		{
			"cutMenuItem" => new CommandRange.Cut(range),
			"copyMenuItem" => new CommandRange.Copy(range),
			"pasteMenuItem" => new CommandRange.Paste(range),
			"insertCellsMenuItem" when !helper.IsInsertCellsMode(state) => new CommandRange.Insert(range),
			"deleteCellsMenuItem" when !helper.IsDeleteCellsMode(state) => new CommandRange.Delete(range),
			"insertCommentMenuItem" => new RangeCommand.CommentInsertCommand(state.ActiveCell(), ""),
			"clearMenuItem" => new CommandRange.ClearContents(range),
			"deleteCommentsMenuItem" => new RangeCommand.ClearComments(range),
			"shapeOrderBringToFrontMenuItem" => new ShapeRangeCommand.BringToFrontCommand(shapes),
			"shapeOrderSendToBackMenuItem" => new ShapeRangeCommand.SendToBackCommand(shapes),
			"shapeOrderBringForwardMenuItem" => new ShapeRangeCommand.ApplyShapeActionCommand(shapes),
			"shapeOrderSendBackwardMenuItem" => new ShapeRangeCommand.SendBackwardCommand(shapes),
			"shapeGroupGroupMenuItem" => new ShapeRangeCommand.GroupShapesCommand(shapes),
			"shapeGroupUngroupMenuItem" => new ShapeRangeCommand.ShapeRangeLookupCommand(shapes),
			_ => null,
		};
		string explorer = item.Name switch
		{
			"rangeExplorerMenuItem" => UiUtility.RangeExplorerName,
			"chartExplorerMenuItem" => UiUtility.ChartExplorerName,
			"shapeExplorerMenuItem" => UiUtility.ShapeExplorerName,
			"workbookExplorerMenuItem" => UiUtility.WorkbookExplorerName,
			"workbookDesignerMenuItem" => "WorkbookDesigner",
			_ => null,
		};
		string dialog = item.Name switch
		{
			"pasteSpecialMenuItem" => UiUtility.PasteSpecialDialogName,
			"gotoMenuItem" => UiUtility.GotoDialogName,
			"findReplaceMenuItem" => UiUtility.FindReplaceDialogName,
			"hyperlinkMenuItem" => "Hyperlink",
			"insertCellsMenuItem" => UiUtility.InsertCellsDialogName,
			"deleteCellsMenuItem" => UiUtility.DeleteCellsDialogName,
			"aboutMenuItem" => UiUtility.AboutDialogName,
			_ => null,
		};
		if (command != null)
			await _UnprotectedSharedExecute(job, command);
		else if (explorer != null)
			_GetWindow(explorer);
		else if (dialog != null)
			helper.ShowDialog(ActiveObject, dialog, null, true, false);
		else if (item.Name == "showCommentsMenuItem" || item.Name == "hideCommentsMenuItem")
			range.ShowComments(item.Name == "showCommentsMenuItem");
		else if (item.Name == "editCommentMenuItem")
		{
			// The comment's shape is selected and its text edited, as a double click on it does.
			state.ActiveComment().Shape.Select(true);
			await _Window.BeginEditAsync(job, EditTrigger.DoubleClick);
		}
	}

	private sealed partial class DispatchState
	{
		internal Task RunAsync(UiJob job)
		{
			return owner.RunItemAsync(job, payload as GridMenuItem);
		}
	}
}

/// <summary>
/// Where a context-menu item goes: the menu itself, a submenu, or the item that opens a submenu.
/// </summary>
internal enum MenuItemPlacement { Main, Submenu, SubmenuParent }

/// <summary>
/// Whether a context-menu item runs something or only holds a submenu.
/// </summary>
internal enum MenuItemKind { Command, Container }
