/*
 * Builds a grid's right-click menu on top of a host window and leaves the actual menu widgets to a
 * subclass. CreateMenuItems asks the subclass's CreateMenuItem and _NewSeparatorMenuItem factories
 * for each entry, fills the two shape submenus, then hands the full ordered list to AddMenuItems
 * once. RegisterHandlers ties the MenuUpdate job kind on the host to RefreshMenuItemsAsync, and
 * _Activate queues a job of that same kind carrying a caller payload through the closer's RunJob.
 * The private properties are thin lookups that query the host or its closer on each access for the
 * sheet view, active object, command manager, command state and closer.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Commands;
using ActiveValidator = CommandState;
using CommandStateProvider = CommandState;
using GridHost = CellFormat;
using GridMenuItem = IMenuItem;
using ToolWindow = IWindow;
using WorkbookViewModel = SheetView;

internal abstract partial class GridContextMenu
{
	/// <summary>
	/// Menu entries are kept in fields so other members can reach them after creation, and all stay
	/// null until CreateMenuItems runs.
	/// </summary>
	private GridMenuItem _cutMenuItem;
	private GridMenuItem _copyMenuItem;
	private GridMenuItem _pasteMenuItem;
	private GridMenuItem _insertCellsMenuItem;
	private GridMenuItem _deleteCellsMenuItem;
	private GridMenuItem _pasteSpecialMenuItem;
	private GridMenuItem _shapeOrderMenuItem;
	private GridMenuItem _shapeGroupMenuItem;
	private GridMenuItem _shapeGroupGroupMenuItem;
	private GridMenuItem _shapeGroupUngroupMenuItem;
	private GridMenuItem _findReplaceMenuItem;
	private GridMenuItem _gotoMenuItem;
	private GridMenuItem _insertCommentMenuItem;
	private GridMenuItem _editCommentMenuItem;
	private GridMenuItem _deleteCommentsMenuItem;
	private GridMenuItem _showCommentsMenuItem;
	private GridMenuItem _hideCommentsMenuItem;
	/// <summary>
	/// This is the only separator held in a field. It sits before the comment entries, while the
	/// menu's other separators are created inline and not kept.
	/// </summary>
	private GridMenuItem _separatorMenuItem;
	private GridMenuItem _clearMenuItem;
	private GridMenuItem _workbookDesignerMenuItem;
	private GridMenuItem _workbookExplorerMenuItem;
	private GridMenuItem _rangeExplorerMenuItem;
	private GridMenuItem _chartExplorerMenuItem;
	private GridMenuItem _shapeExplorerMenuItem;
	private GridMenuItem _hyperlinkMenuItem;
	private GridMenuItem _buyNowMenuItem;
	private GridMenuItem _aboutMenuItem;
	/// <summary>
	/// Set once CreateMenuItems has finished. Nothing in this class clears it.
	/// </summary>
	private bool _initialized;
	/// <summary>
	/// Receives the top-level entries, separators included, in the array's order, once per instance
	/// from CreateMenuItems.
	/// </summary>
	protected abstract void AddMenuItems(GridMenuItem[] menuItems);
	/// <summary>
	/// Subclass factory for one entry. Placement marks it as a top-level item, a submenu parent or
	/// a submenu child, and name and text are its identifier and caption.
	/// </summary>
	protected abstract GridMenuItem CreateMenuItem(MenuItemPlacement placement, MenuItemKind kind, string name, string text);
	protected abstract GridMenuItem _NewSeparatorMenuItem();

	/// <summary>
	/// Stores the host that every host-derived property reads through _Window.
	/// </summary>
	internal GridContextMenu(GridHost window)
	{
		_window = window;
	}

	/// <summary>
	/// Routes MenuUpdate jobs on the host to RefreshMenuItemsAsync, and passes the registration
	/// result to AsyncBridge.Observe instead of awaiting it. _Activate queues jobs of this same
	/// kind, so the two are paired through that job kind.
	/// </summary>
	protected void RegisterHandlers()
	{
		AsyncBridge.Observe(false, _Window.RegisterJobHandler(UiJob.Kind.MenuUpdate, RefreshMenuItemsAsync));
	}

	private bool IsInitialized
	{
		get
		{
			return _initialized;
		}
		set
		{
			_initialized = value;
		}
	}

	internal void CreateMenuItems()
	{
		// The guard makes repeated calls harmless, because entries are built and added only on the
		// first call.
		if (!IsInitialized)
		{
			_cutMenuItem = CreateMenuItem(MenuItemPlacement.Main, MenuItemKind.Command, "cutMenuItem", "Cu&t");
			_copyMenuItem = CreateMenuItem(MenuItemPlacement.Main, MenuItemKind.Command, "copyMenuItem", "&Copy");
			_insertCellsMenuItem = CreateMenuItem(MenuItemPlacement.Main, MenuItemKind.Command, "insertCellsMenuItem", "&Insert...");
			_deleteCellsMenuItem = CreateMenuItem(MenuItemPlacement.Main, MenuItemKind.Command, "deleteCellsMenuItem", "&Delete...");
			_pasteMenuItem = CreateMenuItem(MenuItemPlacement.Main, MenuItemKind.Command, "pasteMenuItem", "&Paste");
			_pasteSpecialMenuItem = CreateMenuItem(MenuItemPlacement.Main, MenuItemKind.Command, "pasteSpecialMenuItem", "Paste &Special...");
			_clearMenuItem = CreateMenuItem(MenuItemPlacement.Main, MenuItemKind.Command, "clearMenuItem", "Clear Co&ntents");
			_findReplaceMenuItem = CreateMenuItem(MenuItemPlacement.Main, MenuItemKind.Command, "findReplaceMenuItem", "&Find and Replace...");
			_workbookDesignerMenuItem = CreateMenuItem(MenuItemPlacement.Main, MenuItemKind.Command, "workbookDesignerMenuItem", "Workbook Designer...");
			_workbookExplorerMenuItem = CreateMenuItem(MenuItemPlacement.Main, MenuItemKind.Command, "workbookExplorerMenuItem", "Workbook Explorer...");
			_rangeExplorerMenuItem = CreateMenuItem(MenuItemPlacement.Main, MenuItemKind.Command, "rangeExplorerMenuItem", "Range Explorer...");
			_chartExplorerMenuItem = CreateMenuItem(MenuItemPlacement.Main, MenuItemKind.Command, "chartExplorerMenuItem", "Chart Explorer...");
			_shapeExplorerMenuItem = CreateMenuItem(MenuItemPlacement.Main, MenuItemKind.Command, "shapeExplorerMenuItem", "Shape Explorer...");
			_hyperlinkMenuItem = CreateMenuItem(MenuItemPlacement.Main, MenuItemKind.Command, "hyperlinkMenuItem", "Hyperlink...");
			_shapeOrderMenuItem = CreateMenuItem(MenuItemPlacement.SubmenuParent, MenuItemKind.Container, "shapeOrderMenuItem", "O&rder");
			// The four order commands are locals, so after this block they are reachable only
			// through the Order parent. The Group and Ungroup children, by contrast, are also
			// stored in fields.
			GridMenuItem shapeOrderBringToFrontMenuItem0 = CreateMenuItem(MenuItemPlacement.Submenu, MenuItemKind.Command, "shapeOrderBringToFrontMenuItem", "Bring to Fron&t");
			GridMenuItem shapeOrderSendToBackMenuItem0 = CreateMenuItem(MenuItemPlacement.Submenu, MenuItemKind.Command, "shapeOrderSendToBackMenuItem", "Send to Bac&k");
			GridMenuItem shapeOrderBringForwardMenuItem0 = CreateMenuItem(MenuItemPlacement.Submenu, MenuItemKind.Command, "shapeOrderBringForwardMenuItem", "Bring &Forward");
			GridMenuItem shapeOrderSendBackwardMenuItem0 = CreateMenuItem(MenuItemPlacement.Submenu, MenuItemKind.Command, "shapeOrderSendBackwardMenuItem", "Send &Backward");
			AddSubmenuItems(_shapeOrderMenuItem, new GridMenuItem[] { shapeOrderBringToFrontMenuItem0, shapeOrderSendToBackMenuItem0, shapeOrderBringForwardMenuItem0, shapeOrderSendBackwardMenuItem0 });
			_shapeGroupMenuItem = CreateMenuItem(MenuItemPlacement.SubmenuParent, MenuItemKind.Container, "shapeGroupMenuItem", "Grou&p");
			_shapeGroupGroupMenuItem = CreateMenuItem(MenuItemPlacement.Submenu, MenuItemKind.Command, "shapeGroupGroupMenuItem", "&Group");
			_shapeGroupUngroupMenuItem = CreateMenuItem(MenuItemPlacement.Submenu, MenuItemKind.Command, "shapeGroupUngroupMenuItem", "&Ungroup");
			AddSubmenuItems(_shapeGroupMenuItem, new GridMenuItem[] { _shapeGroupGroupMenuItem, _shapeGroupUngroupMenuItem });
			_insertCommentMenuItem = CreateMenuItem(MenuItemPlacement.Main, MenuItemKind.Command, "insertCommentMenuItem", "Insert Co&mment");
			_editCommentMenuItem = CreateMenuItem(MenuItemPlacement.Main, MenuItemKind.Command, "editCommentMenuItem", "&Edit Comment");
			_deleteCommentsMenuItem = CreateMenuItem(MenuItemPlacement.Main, MenuItemKind.Command, "deleteCommentsMenuItem", "Delete Co&mments");
			_showCommentsMenuItem = CreateMenuItem(MenuItemPlacement.Main, MenuItemKind.Command, "showCommentsMenuItem", "S&how Comments");
			_hideCommentsMenuItem = CreateMenuItem(MenuItemPlacement.Main, MenuItemKind.Command, "hideCommentsMenuItem", "&Hide Comments");
			_separatorMenuItem = _NewSeparatorMenuItem();
			_gotoMenuItem = CreateMenuItem(MenuItemPlacement.Main, MenuItemKind.Command, "gotoMenuItem", "&Go To...");
			_buyNowMenuItem = CreateMenuItem(MenuItemPlacement.Main, MenuItemKind.Command, "buyNowMenuItem", "Buy Now...");
			_aboutMenuItem = CreateMenuItem(MenuItemPlacement.Main, MenuItemKind.Command, "aboutMenuItem", "SpreadsheetGear...");
			// Three more separators are created fresh here. The array runs clipboard items, cell
			// edits and shape submenus, then comments, navigation and explorers, then the
			// hyperlink and product entries.
			AddMenuItems(new GridMenuItem[] { _cutMenuItem, _copyMenuItem, _pasteMenuItem, _pasteSpecialMenuItem, _NewSeparatorMenuItem(), _insertCellsMenuItem, _deleteCellsMenuItem, _clearMenuItem, _shapeOrderMenuItem, _shapeGroupMenuItem, _separatorMenuItem, _insertCommentMenuItem, _editCommentMenuItem, _deleteCommentsMenuItem, _showCommentsMenuItem, _hideCommentsMenuItem, _NewSeparatorMenuItem(), _gotoMenuItem, _findReplaceMenuItem, _rangeExplorerMenuItem, _chartExplorerMenuItem, _shapeExplorerMenuItem, _workbookExplorerMenuItem, _workbookDesignerMenuItem, _NewSeparatorMenuItem(), _hyperlinkMenuItem, _buyNowMenuItem, _aboutMenuItem});
			// The flag is set only after AddMenuItems returns. If a factory or AddMenuItems
			// throws, a later call starts over and recreates every entry.
			IsInitialized = true;
		}
	}

	/// <summary>
	/// Does nothing here, and subclasses may override it.
	/// </summary>
	internal virtual void OnMenuCreated()
	{
	}

	/// <summary>
	/// A null parent is skipped silently, so its children are dropped without raising an error.
	/// </summary>
	private void AddSubmenuItems(GridMenuItem menuItem, GridMenuItem[] subMenuItems)
	{
		if (menuItem != null)
			menuItem.AddRange(subMenuItems);
	}

	/// <summary>
	/// Packs the payload and this menu into a DispatchState, then queues its RunAsync as a
	/// MenuUpdate job on the host through the closer. The returned task is the one RunJob gives
	/// back.
	/// </summary>
	protected Task _Activate(object payload)
	{
		DispatchState state = new DispatchState();
		state.payload = payload;
		state.owner = this;
		return WorkbookCloser.RunJob(_Window, UiJob.Kind.MenuUpdate, state.RunAsync);
	}

	/// <summary>
	/// None of these lookups caches its result: each access calls the host or the closer again.
	/// </summary>
	private CommandManager CommandManager
	{
		get
		{
			return WorkbookCloser.GetCommandManager();
		}
	}

	private WorkbookViewModel WorkbookView
	{
		get
		{
			return _Window.GetSheetView();
		}
	}

	private object ActiveObject
	{
		get
		{
			return _Window.GetActiveObject();
		}
	}

	private CommandStateProvider CommandState
	{
		get
		{
			return WorkbookCloser.GetCommandState();
		}
	}

	private SheetCommandBase SheetCommand
	{
		get
		{
			return _Window.GetSheetCommand();
		}
	}

	private WorkbookCloser WorkbookCloser
	{
		get
		{
			return _Window.GetCloser();
		}
	}

	protected GridHost _Window
	{
		get
		{
			return _window;
		}
	}

	/// <summary>
	/// Runs the command through the host under the given job and lets AsyncBridge track the
	/// resulting task. The bool is whatever the host's ExecuteCommand produces.
	/// </summary>
	private Task<bool> _UnprotectedSharedExecute(UiJob job, Command command)
	{
		return AsyncBridge.Track<bool>(job, _Window.ExecuteCommand(job, command));
	}

	internal Task<ActiveValidator> _GetActiveValidator(UiJob job)
	{
		return CommandManager.GetActiveValidatorAsync(job);
	}

	internal bool inEditingMode
	{
		get
		{
			return _Window.IsEditing();
		}
	}

	/// <summary>
	/// Looks up a named tool window for the current active object through the closer.
	/// </summary>
	private ToolWindow _GetWindow(string name)
	{
		return WorkbookCloser.GetWindow(ActiveObject, name);
	}

	private sealed partial class DispatchState
	{
		/// <summary>
		/// Carries the caller's payload and the owning menu to RunAsync, because RunJob receives
		/// only that method.
		/// </summary>
		public object payload;
		public GridContextMenu owner;
	}
}
