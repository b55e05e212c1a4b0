/*
 * Builds fill-formatting commands for either a chart element or the selected shapes, and records
 * the one fill edit to carry out. A FillTarget subclass reports whether a target exists and may be
 * formatted, and it gives the current fill. It also creates a command paired with a FillChanges
 * object. FillChanges holds a single pending edit as a mode, a gradient sub-change and flag bits,
 * and ApplyTo writes only that edit onto an IFillFormat. Targets hold no selection of their own:
 * every query goes back through the stored context to the command manager's active validator, so
 * answers follow the current selection.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SpreadsheetGear;
using SpreadsheetGear.Charts;
using SpreadsheetGear.Commands;
using SpreadsheetGear.Shapes;

internal abstract partial class FillFormatting
{

	protected FillFormatting()
	{
	}

	internal abstract partial class FillTarget
	{

		/// <summary>
		/// Context given at construction; GetValidator and GetCommandManager go through it on every
		/// call.
		/// </summary>
		private WorkbookCloser context;

		[SpecialName]
		internal abstract bool HasTarget();

		[SpecialName]
		internal abstract bool CanApply();

		internal abstract void CreateCommand(out Command command, out FillFormatting.FillChanges changes);

		internal abstract void GetFill(out IFillFormat fill, out bool allowsAutomatic, out bool fillDefined);

		internal FillTarget(WorkbookCloser controller)
		{
			context = controller;
		}

		/// <summary>
		/// Re-reads ActiveValidator on each call rather than caching it, so results track whichever
		/// validator is active now.
		/// </summary>
		[SpecialName]
		internal CommandState GetValidator()
		{
			return this.GetCommandManager().ActiveValidator;
		}

		[SpecialName]
		internal virtual bool IsChartTarget()
		{
			return false;
		}

		[SpecialName]
		internal CommandManager GetCommandManager()
		{
			return GetContext().GetCommandManager();
		}

		[SpecialName]
		internal virtual bool SupportsFillEffects()
		{
			return false;
		}

		[SpecialName]
		internal WorkbookCloser GetContext()
		{
			return context;
		}

		internal partial class ChartFillTarget : FillFormatting.FillTarget
		{

			internal ChartFillTarget(WorkbookCloser controller, ChartElementRef elementRef) : 
				base(controller)
			{
				element = elementRef;
			}

			internal ChartFillTarget(WorkbookCloser controller, ChartElementId elementId) : 
				this(controller, ChartElementRef.FromId(elementId))
			{
			}

			[SpecialName]
			internal override bool IsChartTarget()
			{
				return true;
			}

			[SpecialName]
			internal override bool HasTarget()
			{
				return this.HasChartFormat();
			}

			[SpecialName]
			internal override bool CanApply()
			{
				return base.GetValidator().CanFormatChart() && this.HasTarget();
			}

			[SpecialName]
			internal override bool SupportsFillEffects()
			{
				return true;
			}

			internal override void CreateCommand(out Command command, out FillFormatting.FillChanges changes)
			{
				// Builds the command from the current chart and the element's format, which is
				// null when no chart is present, so callers check HasTarget or CanApply first.
				ChartCommand.ChartFormatFillCommand fillCommand = new ChartCommand.ChartFormatFillCommand(this.GetChart(), this.GetChartFormat());
				command = fillCommand;
				changes = fillCommand.GetState();
			}

			/// <summary>
			/// The format kind sets allowsAutomatic and a first fillDefined, which is then
			/// narrowed: it ends true only when the format allows it and the fill reports both its
			/// type and its visibility as defined.
			/// </summary>
			internal override void GetFill(out IFillFormat fill, out bool allowsAutomatic, out bool fillDefined)
			{
				IChartFormat format = this.GetChartFormat();
				fill = format.Fill;
				// Line formats decide both flags themselves, with AllowsVisibility standing in for
				// fillDefined; any other format must be a ChartFormatImpl, since the cast in the
				// else branch throws otherwise.
				if (format is ChartFormatImpl.LineFormatImpl)
				{
					ChartFormatImpl.LineFormatImpl lineFormat = (ChartFormatImpl.LineFormatImpl)format;
					allowsAutomatic = lineFormat.AllowsAutomatic();
					fillDefined = lineFormat.AllowsVisibility();
				}
				else
				{
					allowsAutomatic = ((ChartFormatImpl)format).AllowsAutomatic();
					fillDefined = true;
				}
				fillDefined = (fillDefined && fill.TypeDefined && fill.VisibleDefined);
			}

			[SpecialName]
			private IChartFormat GetChartFormat()
			{
				// Returns null without a chart, which makes HasChartFormat, and so HasTarget,
				// false.
				if (!this.HasChart())
				{
					return null;
				}
				return element.GetFormat(this.GetChart());
			}

			[SpecialName]
			private IChart GetChart()
			{
				return base.GetValidator().Chart();
			}

			[SpecialName]
			private bool HasChartFormat()
			{
				return this.GetChartFormat() != null;
			}

			[SpecialName]
			private bool HasChart()
			{
				return base.GetValidator().HasChart();
			}
		}

		internal class ShapeFillTarget : FillFormatting.FillTarget
		{

			internal ShapeFillTarget(WorkbookCloser controller) : 
				base(controller)
			{
			}

			[SpecialName]
			internal override bool HasTarget()
			{
				// Needs both a shape selection and the Filled bit in the selection kind; a
				// selection kind without that bit gives false.
				return this.IsShapeSelected() && (this.GetValidator().SelectionKind() & ShapeSelectionKind.Filled) != 0;
			}

			[SpecialName]
			internal override bool CanApply()
			{
				return this.GetValidator().CanFormatShapes();
			}

			[SpecialName]
			internal override bool SupportsFillEffects()
			{
				// Only a shape selection whose ShapeType is one of the four listed values supports
				// fill effects; any other value, or no shapes, returns false.
				if (this.IsShapeSelected())
				{
					ShapeType shapeType = this.GetShapes().ShapeType;
					switch ((int)shapeType)
					{
					case 0:
					case 4:
					case 15:
					case 20:
						return true;
					}
				}
				return false;
			}

			internal override void CreateCommand(out Command command, out FillFormatting.FillChanges changes)
			{
				ShapeRangeCommand.FormatFillCommand fillCommand = new ShapeRangeCommand.FormatFillCommand(this.GetShapes());
				command = fillCommand;
				changes = fillCommand.GetSettings();
			}

			internal override void GetFill(out IFillFormat fill, out bool allowsAutomatic, out bool fillDefined)
			{
				fill = this.GetShapes().Fill;
				// Shape fills never offer an automatic choice, unlike chart formats.
				allowsAutomatic = false;
				fillDefined = (fill.TypeDefined && fill.VisibleDefined);
			}

			[SpecialName]
			private bool IsShapeSelected()
			{
				return this.GetValidator().HasShapes();
			}

			[SpecialName]
			private IShapeRange GetShapes()
			{
				return this.GetValidator().ShapeRange();
			}
		}
	}

	internal partial class FillChanges
	{

		/// <summary>
		/// Which kind of edit ApplyTo performs; each setter overwrites it, so only the last setter
		/// call takes effect.
		/// </summary>
		private FillMode mode;

		/// <summary>
		/// Bits naming which of color, angle, style, type, position and transparency ApplyTo
		/// writes; values whose bit is clear are left alone on the target.
		/// </summary>
		private FillFlags flags;

		/// <summary>
		/// Shared by Solid edits and gradient-stop edits.
		/// </summary>
		private double transparency;

		/// <summary>
		/// Which gradient operation runs when mode is Gradient; other modes ignore it.
		/// </summary>
		private GradientChange gradientChange;

		private PresetGradientType presetGradient;

		/// <summary>
		/// Index into the fill's gradient stops, used by DeleteStop, InsertStop and EditStop.
		/// </summary>
		private int stopIndex;

		private double stopPosition;

		private double gradientAngle;

		internal FillChanges()
		{
			// Starts as Unchanged, which ApplyTo has no case for, so a fresh instance applies nothing
			// until a setter runs.
			mode = FillMode.Unchanged;
			flags = FillFlags.None;
		}

		[SpecialName]
		internal string Description()
		{
			return "Format Fill";
		}

		[SpecialName]
		internal bool IsClear()
		{
			return mode == FillMode.Clear;
		}

		/// <summary>
		/// The cast to FillFormatAdapter runs before the switch, so the fill passed in must be that
		/// type even for NoFill and Solid, which never use it. Modes with no case, such as Clear,
		/// change nothing.
		/// </summary>
		internal void ApplyTo(IFillFormat fill)
		{
			FillFormatAdapter adapter = (FillFormatAdapter)fill;
			switch (mode)
			{
			case FillMode.NoFill:
				// NoFill only hides the fill; its type and colors stay as they were.
				fill.Visible = false;
				return;
			case FillMode.Gradient:
				switch (gradientChange)
				{
				case GradientChange.Edit:
					// An Edit change edits the existing gradient in place, touching only the
					// angle, style and type whose flags are set.
					if (this.IsAngleSet())
					{
						adapter.SetGradientAngle(gradientAngle);
					}
					if (this.IsStyleSet())
					{
						adapter.SetGradientStyle(gradientStyle);
					}
					if (this.IsTypeSet())
					{
						adapter.SetGradientType(gradientType);
					}
					return;
				case GradientChange.Default:
					adapter.SetDefaultGradient();
					return;
				case GradientChange.Whole:
					// Whole replaces the gradient with the stored type, style, angle and stop
					// list, ignoring the flags.
					adapter.SetGradient(gradientType, gradientStyle, gradientAngle, gradientStops);
					return;
				case GradientChange.Preset:
					adapter.SetPresetGradient(presetGradient);
					return;
				case GradientChange.DeleteStop:
					fill.GradientStops.Delete(stopIndex);
					return;
				case GradientChange.InsertStop:
				case GradientChange.EditStop:
					IGradientStops stops = fill.GradientStops;
					// InsertStop inserts a new stop with a placeholder color, then falls through to
					// the same edits as EditStop, so the color, position and transparency flags
					// decide what the new stop ends up with.
					if (gradientChange == GradientChange.InsertStop)
					{
						// The new stop takes the stored position when inserted, so placing it does
						// not need the position flag.
						stops.InsertAt(stopIndex, SystemColors.Window, (float)stopPosition);
					}
					IGradientStop stop = stops[stopIndex];
					if (this.IsPositionSet())
					{
						stop.Position = (float)stopPosition;
					}
					if (this.IsColorSet())
					{
						((ColorAdapter)stop.Color).SetColor(fillColor);
					}
					if (this.IsTransparencySet())
					{
						stop.Transparency = (float)transparency;
					}
					return;
				}
				return;
			case FillMode.Solid:
				// Solid is called first so color and transparency land on a solid fill. For
				// example, after SetSolid(FillFlags.Color, c, 0.5) the fill becomes solid with
				// fore color c, and 0.5 is ignored because the Transparency flag is clear.
				fill.Solid();
				if (this.IsColorSet())
				{
					((ColorAdapter)fill.ForeColor).SetColor(fillColor);
				}
				if (this.IsTransparencySet())
				{
					fill.Transparency = transparency;
				}
				return;
			}
		}

		/// <summary>
		/// Clears the flags and marks the change as Clear, which IsClear reports and ApplyTo skips.
		/// </summary>
		internal void Clear()
		{
			mode = FillMode.Clear;
			flags = FillFlags.None;
		}

		internal void SetNoFill()
		{
			mode = FillMode.NoFill;
			flags = FillFlags.None;
		}

		/// <summary>
		/// Every gradient setter starts here, which resets flags so bits from an earlier call
		/// cannot leak into the new change.
		/// </summary>
		internal void SetGradient(GradientChange change)
		{
			mode = FillMode.Gradient;
			flags = FillFlags.None;
			gradientChange = change;
		}

		internal void SetGradient(GradientChange change, PresetGradientType preset)
		{
			this.SetGradient(change);
			presetGradient = preset;
		}

		/// <summary>
		/// Flags are assigned after the base call clears them, so only the bits in applied govern
		/// an Edit change.
		/// </summary>
		internal void SetGradient(GradientChange change, FillFlags applied, GradientData.GradientType type, GradientData.GradientStyle style, double angle)
		{
			this.SetGradient(change);
			flags = applied;
			gradientType = type;
			gradientStyle = style;
			gradientAngle = angle;
		}

		internal void SetGradient(GradientChange change, GradientData.GradientType type, GradientData.GradientStyle style, double angle, List<GradientData.GradientStop> stops)
		{
			// Passes zero flags, so the later flag-gated edits of an Edit change would apply nothing;
			// this overload is meant for whole-gradient changes that ignore flags.
			this.SetGradient(change, FillFlags.None, type, style, angle);
			gradientStops = stops;
		}

		/// <summary>
		/// Stores everything for one stop edit; DeleteStop uses only the index, and InsertStop uses
		/// the position for placement even when its flag is clear.
		/// </summary>
		internal void SetGradientStop(GradientChange change, FillFlags applied, int index, double position, ColorValue color, double newTransparency)
		{
			this.SetGradient(change);
			flags = applied;
			stopIndex = index;
			stopPosition = position;
			fillColor = color;
			transparency = newTransparency;
		}

		/// <summary>
		/// Leaves gradientChange and the other gradient fields untouched; Solid mode never reads
		/// them.
		/// </summary>
		internal void SetSolid(FillFlags applied, ColorValue color, double newTransparency)
		{
			mode = FillMode.Solid;
			flags = applied;
			fillColor = color;
			transparency = newTransparency;
		}

		[SpecialName]
		private bool IsColorSet()
		{
			return (flags & FillFlags.Color) != 0;
		}

		[SpecialName]
		private bool IsAngleSet()
		{
			return (flags & FillFlags.Angle) != 0;
		}

		[SpecialName]
		private bool IsStyleSet()
		{
			return (flags & FillFlags.Style) != 0;
		}

		[SpecialName]
		private bool IsPositionSet()
		{
			return (flags & FillFlags.Position) != 0;
		}

		[SpecialName]
		private bool IsTypeSet()
		{
			return (flags & FillFlags.Type) != 0;
		}

		[SpecialName]
		private bool IsTransparencySet()
		{
			return (flags & FillFlags.Transparency) != 0;
		}
	}
}
