/*
 * Answers menu and command questions for the current selection, such as which label to show and
 * whether an action is enabled, by combining the owner's read-only state with flags read from the
 * CommandState validator passed into each method. The compound checks stack simple ones: read-only
 * first, then protection and editability, then the kind of selection. The async methods fetch the
 * active validator from the command manager, build a shape command and run it through
 * ExecuteCommandAsync. The dialog methods read the manager's ActiveValidator at call time and
 * route to the chart, shape, range or sheet dialogs on the owner.
 */
using System;
using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Charts;
using SpreadsheetGear.Commands;
using SpreadsheetGear.Shapes;
using CommandValidator = CommandState;
using SelectionDetails = ShapeSelectionKind;
using SendBackwardCommand = ShapeRangeCommand.SendBackwardCommand;
using ShapeContainer = SpreadsheetGear.Charts.IChart;
using ToolWindow = IWindow;

internal partial class CommandHelper
{
	/// <summary>
	/// Set once by the constructor and returned by Owner(); the command manager, edit session,
	/// read-only state and every dialog are reached through it.
	/// </summary>
	private WorkbookCloser owner;

	internal CommandHelper(WorkbookCloser closer)
	{
		owner = closer;
	}

	internal CommandManager GetCommandManager()
	{
		return Owner().GetCommandManager();
	}

	internal EditSession GetEditSession()
	{
		return Owner().GetEditSession();
	}

	internal bool IsReadOnly()
	{
		// The owner is cast to IReadOnlyState on each call, so an owner that does not implement
		// that interface makes this throw InvalidCastException.
		return ((IReadOnlyState)Owner()).IsReadOnly();
	}

	internal WorkbookCloser Owner()
	{
		return owner;
	}

	internal IChart GetChart(CommandValidator validator)
	{
		return validator.Chart();
	}

	/// <summary>
	/// Read-only is checked first, so this is false even when shapes or drawing objects are
	/// selected.
	/// </summary>
	internal bool CanEditShapeOrGraphic(CommandValidator validator)
	{
		if (IsReadOnly())
		{
			return false;
		}
		return IsShapeOrGraphic(validator);
	}

	internal bool IsRangeWithComment(CommandValidator validator)
	{
		if (!this.IsRange(validator))
		{
			return false;
		}
		return this.HasComment(validator);
	}

	/// <summary>
	/// Tests the modes in the same order as CanDeleteSelection: cells, then columns, with rows as
	/// the fallback. This keeps the label and the enabled check in agreement, and the ampersand
	/// marks the access-key letter.
	/// </summary>
	internal string GetDeleteLabel(CommandValidator validator)
	{
		if (this.IsDeleteCellsMode(validator))
		{
			return "&Delete Cells...";
		}
		if (IsDeleteColumnsMode(validator))
		{
			return "&Delete Columns";
		}
		return "&Delete Rows";
	}

	internal bool CanDeleteSelection(CommandValidator validator)
	{
		if (this.IsDeleteCellsMode(validator))
		{
			return validator.CanDeleteCells();
		}
		if (IsDeleteColumnsMode(validator))
		{
			return validator.CanDeleteColumns();
		}
		return validator.CanDeleteRows();
	}

	internal bool IsEditable(CommandValidator validator)
	{
		return validator.IsEditable();
	}

	internal bool IsEditableSingleCell(CommandValidator validator)
	{
		if (!this.IsRange(validator))
		{
			return false;
		}
		if (!this.IsSingleCell(validator))
		{
			return false;
		}
		return this.IsEditable(validator);
	}

	/// <summary>
	/// Text editing is checked first, so during cell or shape-text editing the label is Font even
	/// with shapes selected. Otherwise a chart gives Chart, other shapes give Shape, and anything
	/// else gives Cells.
	/// </summary>
	internal string GetFormatLabel(CommandValidator validator)
	{
		if (this.IsEditingText(validator))
		{
			return "&Font...";
		}
		if (IsShape(validator))
		{
			if (this.IsChart(validator))
			{
				return "Ch&art...";
			}
			return "Shap&e...";
		}
		return "C&ells...";
	}

	/// <summary>
	/// In read-only state only text editing, the Font case of GetFormatLabel, stays enabled.
	/// Otherwise a range selection is always formattable, and other selections depend on whether
	/// shapes or the chart can be formatted.
	/// </summary>
	internal bool CanFormat(CommandValidator validator)
	{
		if (IsReadOnly())
		{
			return this.IsEditingText(validator);
		}
		if (!this.IsRange(validator))
		{
			return this.IsFormattable(validator);
		}
		return true;
	}

	/// <summary>
	/// Cell editing and shape-text editing differ only in HasShapes, so at most one of them is true
	/// while editing.
	/// </summary>
	internal bool IsEditingText(CommandValidator validator)
	{
		if (!this.IsEditingCell(validator))
		{
			return this.IsEditingShapeText(validator);
		}
		return true;
	}

	/// <summary>
	/// A single-cell range returns false even when its cells are editable.
	/// </summary>
	internal bool CanMergeRange(CommandValidator validator)
	{
		if (this.IsRange(validator))
		{
			return validator.CanEditCells() && !this.IsSingleCell(validator);
		}
		return false;
	}

	internal bool IsRange(CommandValidator validator)
	{
		return validator.HasSelection();
	}

	internal bool IsEditingCell(CommandValidator validator)
	{
		return validator.IsEditing() && !validator.HasShapes();
	}

	internal bool IsFormattable(CommandValidator validator)
	{
		return validator.CanFormatShapes() || validator.CanFormatChart();
	}

	internal bool IsEditingShapeText(CommandValidator validator)
	{
		return validator.IsEditing() && validator.HasShapes();
	}

	internal bool IsMultiSelection(CommandValidator validator)
	{
		return validator.IsMultiSelection();
	}

	internal bool IsSingleCell(CommandValidator validator)
	{
		return validator.IsSingleCell();
	}

	internal bool IsChart(CommandValidator validator)
	{
		return validator.HasChart();
	}

	internal bool IsAutoShapeTarget(CommandValidator validator)
	{
		return validator.HasChartSheet();
	}

	internal bool HasComment(CommandValidator validator)
	{
		return validator.HasComment();
	}

	internal bool IsSheetObject(CommandValidator validator)
	{
		return validator.SheetObject() != null;
	}

	/// <summary>
	/// True for a range selection, or when the Text flag is set in the SelectionKind value; the
	/// bitwise AND tests that one flag.
	/// </summary>
	internal bool IsTextEditable(CommandValidator validator)
	{
		return validator.HasSelection() || (validator.SelectionKind() & ShapeSelectionKind.Text) != 0;
	}

	internal bool IsShapeOnly(CommandValidator validator)
	{
		return validator.ShowsDrawingObjects();
	}

	internal bool IsShapeOrGraphic(CommandValidator validator)
	{
		if (!this.IsShapeOnly(validator))
		{
			return IsShape(validator);
		}
		return true;
	}

	internal bool IsShape(CommandValidator validator)
	{
		return validator.HasShapes();
	}

	internal bool CanMoveForward(CommandValidator validator)
	{
		return validator.CanMoveForward();
	}

	internal bool CanMoveBackward(CommandValidator validator)
	{
		return validator.CanMoveBackward();
	}

	internal bool HasShapes(CommandValidator validator)
	{
		return validator.HasShapes();
	}

	internal bool CanEditText(CommandValidator validator)
	{
		if (IsTextEditable(validator))
		{
			return this.IsEditable(validator);
		}
		return false;
	}

	internal bool CanCutRange(CommandValidator validator)
	{
		// The read-only state is checked before the validator, so a read-only owner returns false
		// without asking about protection.
		if (!IsReadOnly() && !validator.IsProtected() && this.IsEditable(validator))
		{
			return this.CanMoveForward(validator);
		}
		return false;
	}

	internal bool CanCopyRange(CommandValidator validator)
	{
		if (!IsReadOnly() && !validator.IsProtected() && this.IsEditable(validator))
		{
			return this.CanMoveBackward(validator);
		}
		return false;
	}

	internal string GetInsertLabel(CommandValidator validator)
	{
		if (IsInsertCellsMode(validator))
		{
			return "&Insert Cells...";
		}
		if (IsInsertColumnsMode(validator))
		{
			return "&Insert Columns";
		}
		return "&Insert Rows";
	}

	internal bool CanInsertSelection(CommandValidator validator)
	{
		if (IsInsertCellsMode(validator))
		{
			return validator.CanInsertCells();
		}
		if (IsInsertColumnsMode(validator))
		{
			return validator.CanInsertColumns();
		}
		return validator.CanInsertRows();
	}

	internal bool CanUnmerge(CommandValidator validator)
	{
		if (this.IsRange(validator))
		{
			if (!this.IsSingleCell(validator))
			{
				return this.IsEditable(validator);
			}
			return false;
		}
		return false;
	}

	/// <summary>
	/// After the read-only, protection and editability checks, the target decides. If the validator
	/// reports a chart sheet, the type must pass IsInsertableShapeType with allowChart true, and a
	/// chart or shape must be selected. A selected chart checks only the type. If shapes are
	/// selected and the first shape has no ControlFormat, only the type is checked; with a
	/// ControlFormat, any type is accepted. Otherwise the result comes from ShowsDrawingObjects.
	/// </summary>
	internal bool CanInsertShape(CommandValidator validator, ShapeType shapeType)
	{
		if (!IsReadOnly() && !validator.IsProtected())
		{
			if (!this.IsEditable(validator))
			{
				return false;
			}
			if (this.IsAutoShapeTarget(validator))
			{
				if (!IsInsertableShapeType(shapeType, true) || (!this.IsChart(validator) && !IsShape(validator)))
				{
					return false;
				}
				return true;
			}
			if (this.IsChart(validator))
			{
				return IsInsertableShapeType(shapeType, false);
			}
			if (IsShape(validator))
			{
				if (GetFirstShape(validator).ControlFormat == null)
				{
					return IsInsertableShapeType(shapeType, false);
				}
				return true;
			}
			return this.IsShapeOnly(validator);
		}
		return false;
	}

	/// <summary>
	/// Accepts the four listed values. Value 7 is accepted only when allowChart is true, which is
	/// passed only by the chart-sheet branch of CanInsertShape. Example: shapeType 7 with
	/// allowChart false returns false.
	/// </summary>
	private bool IsInsertableShapeType(ShapeType shapeType, bool allowChart)
	{
		switch ((int)shapeType)
		{
		case 0:
		case 10:
		case 15:
		case 20:
			return true;
		case 7:
			return allowChart;
		default:
			return false;
		}
	}

	/// <summary>
	/// Cells mode applies when entire-columns and entire-rows are both true or both false, unless a
	/// filter is applied. Example: a plain block (false, false) with no filter gives cells mode.
	/// The same block under a filter goes to rows mode through IsDeleteRowsMode.
	/// </summary>
	internal bool IsDeleteCellsMode(CommandValidator validator)
	{
		if (validator.IsEntireColumns() == validator.IsEntireRows())
		{
			return !validator.IsFilterApplied();
		}
		return false;
	}

	/// <summary>
	/// Whole columns without whole rows; a selection of both counts as cells mode instead.
	/// </summary>
	internal bool IsDeleteColumnsMode(CommandValidator validator)
	{
		if (validator.IsEntireColumns())
		{
			return !validator.IsEntireRows();
		}
		return false;
	}

	/// <summary>
	/// An applied filter forces rows mode for any selection that is not whole columns. Example:
	/// filter on and entire-columns false returns true.
	/// </summary>
	internal bool IsDeleteRowsMode(CommandValidator validator)
	{
		if (validator.IsEntireRows() || validator.IsFilterApplied())
		{
			return !validator.IsEntireColumns();
		}
		return false;
	}

	/// <summary>
	/// Uses the same rule as IsDeleteCellsMode, so insert and delete pick the same mode for a given
	/// selection.
	/// </summary>
	internal bool IsInsertCellsMode(CommandValidator validator)
	{
		if (validator.IsEntireColumns() == validator.IsEntireRows())
		{
			return !validator.IsFilterApplied();
		}
		return false;
	}

	internal bool IsInsertColumnsMode(CommandValidator validator)
	{
		if (validator.IsEntireColumns())
		{
			return !validator.IsEntireRows();
		}
		return false;
	}

	internal bool IsInsertRowsMode(CommandValidator validator)
	{
		if (validator.IsEntireRows() || validator.IsFilterApplied())
		{
			return !validator.IsEntireColumns();
		}
		return false;
	}

	internal bool CanEditPicture(CommandValidator validator)
	{
		// ShapeType is read from the shape range rather than a single shape, and charts are
		// excluded even when that type is Picture.
		if (!IsReadOnly() && IsShape(validator) && validator.ShapeRange().ShapeType == ShapeType.Picture)
		{
			return !this.IsChart(validator);
		}
		return false;
	}

	internal bool CanEditShapes(CommandValidator validator)
	{
		if (!IsReadOnly())
		{
			if (!this.HasShapes(validator))
			{
				return this.IsAutoShapeTarget(validator);
			}
			return true;
		}
		return false;
	}

	internal IRange GetRange(CommandValidator validator)
	{
		return validator.Selection();
	}

	internal SelectionDetails GetDetails(CommandValidator validator)
	{
		return validator.SelectionKind();
	}

	internal IShapeRange GetShapeRange(CommandValidator validator)
	{
		return validator.ShapeRange();
	}

	/// <summary>
	/// Both callers here check IsShape before taking index 0.
	/// </summary>
	internal IShape GetFirstShape(CommandValidator validator)
	{
		return GetShapeRange(validator)[0];
	}

	internal bool CanEditSheetObject(CommandValidator validator)
	{
		if (IsSheetObject(validator))
		{
			return this.IsEditable(validator);
		}
		return false;
	}

	internal IWorksheet GetWorksheet(CommandValidator validator)
	{
		return validator.Worksheet();
	}

	internal IWorksheetWindowInfo GetWindowInfo(CommandValidator validator)
	{
		return validator.WindowInfo();
	}

	internal Task<CommandValidator> GetActiveValidatorAsync2(UiJob job)
	{
		return GetCommandManager().GetActiveValidatorAsync(job);
	}

	/// <summary>
	/// Places a line in a 96 by 72 box that starts at the offset ComputeShapeOffsetAsync returns
	/// for argument 5. Example: origin (10, 20) gives a line from (10, 20) to (106, 92). The target
	/// collection comes from GetShapes.
	/// </summary>
	internal async Task AddShapeAsync(UiJob job)
	{
		CommandValidator validator = await GetActiveValidatorAsync2(job);
		Tuple<double, double> origin = await ComputeShapeOffsetAsync(job, 5);
		double left = origin.Item1;
		double top = origin.Item2;
		double right = left + 96.0;
		double bottom = top + 72.0;
		CommandBaseShapes.CommandInsertLine command = new CommandBaseShapes.CommandInsertLine(GetShapes(validator), left, top, right, bottom);
		// The new shape is selected only when execution reports success, because NewShape is read
		// from the command after it ran.
		if (await AsyncBridge.Wrap<bool>(job, ExecuteCommandAsync(job, command)))
		{
			command.NewShape.Select(true);
		}
	}

	/// <summary>
	/// Builds the command from the current shape range and returns the execution result; unlike
	/// AddShapeAsync, it changes no selection afterward.
	/// </summary>
	internal async Task<bool> SendBackwardAsync(UiJob job)
	{
		CommandValidator validator = await GetActiveValidatorAsync2(job);
		SendBackwardCommand command = new SendBackwardCommand(GetShapeRange(validator));
		return await AsyncBridge.Wrap<bool>(job, ExecuteCommandAsync(job, command));
	}

	/// <summary>
	/// Chooses where new shapes go: the selected chart's shapes, then the shapes of a chart held by
	/// the first selected shape, then the worksheet's shapes. The pattern match falls through when
	/// that shape's Chart is null or is not a chart.
	/// </summary>
	private IShapes GetShapes(CommandValidator validator)
	{
		if (this.IsChart(validator))
		{
			return GetChart(validator).Shapes;
		}
		if (IsShape(validator) && GetFirstShape(validator).Chart is ShapeContainer container)
		{
			return container.Shapes;
		}
		return GetWorksheet(validator).Shapes;
	}

	internal void ShowHyperlinkDialog(object parent)
	{
		_ = GetCommandManager().ActiveValidator;
		ShowDialog(parent, "Hyperlink", null, false, false);
	}

	/// <summary>
	/// Follows GetFormatLabel: shape-text and cell editing open the Font dialog, and charts and
	/// other shapes open their explorer windows. Anything else opens the range explorer.
	/// </summary>
	internal void ShowFormatDialog(object parent)
	{
		CommandValidator validator = GetCommandManager().ActiveValidator;
		if (IsShape(validator))
		{
			if (this.IsEditingShapeText(validator))
			{
				ShowDialog(parent, "Font", null, false, false);
			}
			else if (this.IsChart(validator))
			{
				ShowExplorer(parent, UiUtility.ChartExplorerName);
			}
			else
			{
				ShowExplorer(parent, UiUtility.ShapeExplorerName);
			}
		}
		else if (this.IsEditingCell(validator))
		{
			ShowDialog(parent, "Font", null, false, false);
		}
		else
		{
			ShowExplorer(parent, UiUtility.RangeExplorerName);
		}
	}

	/// <summary>
	/// Routes on the selection active at call time: a chart goes to the chart dialog, other shapes
	/// to the shape dialog, and everything else to the range dialog. ShowFormatDialog and
	/// ShowHyperlinkDialog call this with modal and applyImmediately both false.
	/// </summary>
	internal void ShowDialog(object parent, object target, string page, bool modal, bool applyImmediately)
	{
		CommandValidator validator = GetCommandManager().ActiveValidator;
		if (IsShape(validator))
		{
			if (this.IsChart(validator))
			{
				Owner().ShowChartDialog(parent, target, page, modal, applyImmediately);
			}
			else
			{
				Owner().ShowShapeDialog(parent, target, page, modal, applyImmediately);
			}
		}
		else
		{
			Owner().ShowRangeDialog(parent, target, page, modal, applyImmediately);
		}
	}

	/// <summary>
	/// Opened modal, with the chart's page setup when a chart is selected and the worksheet's
	/// otherwise.
	/// </summary>
	internal void ShowPageSetupDialog(object parent)
	{
		CommandValidator validator = GetCommandManager().ActiveValidator;
		if (this.IsChart(validator))
		{
			Owner().ShowChartDialog(parent, GetChart(validator).PageSetup, null, true, false);
		}
		else
		{
			Owner().ShowSheetDialog(parent, GetWorksheet(validator).PageSetup, null, true, false);
		}
	}

	private Task<bool> ExecuteCommandAsync(UiJob job, Command command)
	{
		// The manager's result is wrapped in AsyncBridge here, and both async callers wrap it once
		// more before awaiting it.
		return AsyncBridge.Wrap<bool>(job, GetCommandManager().ExecuteAsync(job, command));
	}

	private void SuspendOwner()
	{
		Owner().Suspend();
	}

	private void ResumeOwner()
	{
		Owner().Resume();
	}

	private ToolWindow ShowExplorer(object parent, string explorerName)
	{
		return Owner().GetWindow(parent, explorerName);
	}
}
