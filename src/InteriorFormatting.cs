/*
 * Supplies the interior target for formatting commands: either a conditional format or the
 * selected cell range. Each target reports whether it has an interior and may be formatted, and it
 * exposes the current IInterior. It also creates a range command together with its InteriorChanges
 * object. All queries go back through the stored context to the active validator, so they follow
 * the current selection.
 */
using System.Runtime.CompilerServices;
using SpreadsheetGear;
using SpreadsheetGear.Commands;

internal abstract class InteriorFormatting
{

	protected InteriorFormatting()
	{
	}

	internal abstract class InteriorTarget
	{

		/// <summary>
		/// Context given at construction, used on each call to reach the command manager.
		/// </summary>
		private WorkbookCloser context;

		[SpecialName]
		internal abstract bool HasTarget();

		[SpecialName]
		internal abstract bool CanApply();

		[SpecialName]
		internal abstract IInterior GetInterior();

		internal abstract void CreateCommand(out Command command, out InteriorChanges changes);

		internal InteriorTarget(WorkbookCloser controller)
		{
			context = controller;
		}

		[SpecialName]
		internal CommandState GetValidator()
		{
			return this.GetCommandManager().ActiveValidator;
		}

		[SpecialName]
		internal IColors GetColors()
		{
			return this.GetValidator().Colors();
		}

		[SpecialName]
		internal CommandManager GetCommandManager()
		{
			return this.GetContext().GetCommandManager();
		}

		[SpecialName]
		internal WorkbookCloser GetContext()
		{
			return context;
		}

		internal class ConditionInteriorTarget : InteriorFormatting.InteriorTarget
		{
			private IFormatCondition condition;

			internal ConditionInteriorTarget(WorkbookCloser controller, IFormatCondition formatCondition) : 
				base(controller)
			{
				condition = formatCondition;
			}

			[SpecialName]
			internal override bool HasTarget()
			{
				// Only checks that a condition was given; GetInterior reads condition.Interior and
				// relies on this holding.
				return condition != null;
			}

			[SpecialName]
			internal override bool CanApply()
			{
				// Permission follows cell formatting, whatever the condition.
				return this.GetValidator().CanFormatCells();
			}

			[SpecialName]
			internal override IInterior GetInterior()
			{
				return condition.Interior;
			}

			internal override void CreateCommand(out Command command, out InteriorChanges changes)
			{
				// Pairs the current selection with the stored condition.
				RangeCommand.FormatFormatConditionInteriorColor interiorCommand = new RangeCommand.FormatFormatConditionInteriorColor(this.GetRange(), condition);
				command = interiorCommand;
				changes = interiorCommand.Logic;
			}

			[SpecialName]
			private IRange GetRange()
			{
				return this.GetValidator().Selection();
			}
		}

		internal class CellInteriorTarget : InteriorFormatting.InteriorTarget
		{

			internal CellInteriorTarget(WorkbookCloser controller) : 
				base(controller)
			{
			}

			[SpecialName]
			internal override bool HasTarget()
			{
				// This target reads and writes the selected range's
				// interior and depends on a range being selected.
				return this.GetValidator().HasSelection();
			}

			[SpecialName]
			internal override bool CanApply()
			{
				return this.GetValidator().CanFormatCells();
			}

			[SpecialName]
			internal override IInterior GetInterior()
			{
				return this.GetRange().Interior;
			}

			internal override void CreateCommand(out Command command, out InteriorChanges changes)
			{
				// Formats the interior of the whole current selection.
				RangeCommand.FormatInterior interiorCommand = new RangeCommand.FormatInterior(this.GetRange());
				command = interiorCommand;
				changes = interiorCommand.Logic;
			}

			[SpecialName]
			private IRange GetRange()
			{
				return this.GetValidator().Selection();
			}
		}
	}
}
