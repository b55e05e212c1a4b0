using __n206dffe318ff077032975b7b = ChartElementRef;
using 亏 = CommandState;
using 伒 = ChartCommand;
using 儞 = ShapeRangeCommand;
using 펰 = ChartElementId;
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

		private WorkbookCloser context;

		[SpecialName]
		internal abstract bool HasTarget();

		[SpecialName]
		internal abstract bool CanApply();

		internal abstract void CreateCommand(out Command A_0, out FillFormatting.FillChanges A_1);

		/// <summary>
		/// Outputs the fill, a target-specific flag and whether the fill's type and visibility are
		/// both defined; the third value is false when any of them is mixed.
		/// </summary>
		internal abstract void GetFill(out IFillFormat A_0, out bool A_1, out bool A_2);

		internal FillTarget(WorkbookCloser A_0)
		{
			context = A_0;
		}

		[SpecialName]
		internal 亏 GetValidator()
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

			internal ChartFillTarget(WorkbookCloser A_0, __n206dffe318ff077032975b7b A_1) : 
				base(A_0)
			{
				anz = A_1;
			}

			internal ChartFillTarget(WorkbookCloser A_0, 펰 A_1) : 
				this(A_0, __n206dffe318ff077032975b7b.FromId(A_1))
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
				// Both the validator check and a resolved chart format are required, so a chart
				// with no matching element cannot be applied to.
				return base.GetValidator().CanFormatChart() && this.HasTarget();
			}

			[SpecialName]
			internal override bool SupportsFillEffects()
			{
				return true;
			}

			internal override void CreateCommand(out Command A_0, out FillFormatting.FillChanges A_1)
			{
				伒.ChartFormatFillCommand e = new 伒.ChartFormatFillCommand(this.GetChart(), this.GetChartFormat());
				A_0 = e;
				A_1 = e.GetState();
			}

			internal override void GetFill(out IFillFormat A_0, out bool A_1, out bool A_2)
			{
				IChartFormat iChartFormat = this.GetChartFormat();
				A_0 = iChartFormat.Fill;
				if (iChartFormat is ChartFormatImpl.LineFormatImpl)
				{
					ChartFormatImpl.LineFormatImpl e = (ChartFormatImpl.LineFormatImpl)(object)iChartFormat;
					A_1 = e.AllowsAutomatic();
					A_2 = e.AllowsVisibility();
				}
				else
				{
					A_1 = ((ChartFormatImpl)(object)iChartFormat).AllowsAutomatic();
					A_2 = true;
				}
				// Even when the chart format itself reports true, an undefined fill type or
				// visibility forces the result to false.
				A_2 = (A_2 && A_0.TypeDefined && A_0.VisibleDefined);
			}

			[SpecialName]
			private IChartFormat GetChartFormat()
			{
				// Returns null with no active chart; HasChartFormat relies on that null to report
				// no target.
				if (!this.HasChart())
				{
					return null;
				}
				return anz.GetFormat(this.GetChart());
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

			internal ShapeFillTarget(WorkbookCloser A_0) : 
				base(A_0)
			{
			}

			[SpecialName]
			internal override bool HasTarget()
			{
				// A shape selection alone is not enough; bit 512 of the selection's flags must
				// also be set.
				return this.IsShapeSelected() && ((int)this.GetValidator().SelectionKind() & 512) != 0;
			}

			[SpecialName]
			internal override bool CanApply()
			{
				return this.GetValidator().CanFormatShapes();
			}

			[SpecialName]
			internal override bool SupportsFillEffects()
			{
				if (this.IsShapeSelected())
				{
					ShapeType shapeType = this.GetShapes().ShapeType;
					// Only these four shape type values allow fill effects; every other shape
					// type, or no shape selection, returns false.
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

			internal override void CreateCommand(out Command A_0, out FillFormatting.FillChanges A_1)
			{
				儞.FormatFillCommand e = new 儞.FormatFillCommand(this.GetShapes());
				A_0 = e;
				A_1 = e.GetSettings();
			}

			internal override void GetFill(out IFillFormat A_0, out bool A_1, out bool A_2)
			{
				A_0 = this.GetShapes().Fill;
				// Shapes always report false for the second output; only chart formats compute it.
				A_1 = false;
				A_2 = (A_0.TypeDefined && A_0.VisibleDefined);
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

		private 㷁 mode;

		private 㲻 flags;

		private double transparency;

		private 㴾 gradientChange;

		private PresetGradientType presetGradient;

		private int stopIndex;

		private double stopPosition;

		private double gradientAngle;

		internal FillChanges()
		{
			// Starts in mode 4, which ApplyTo has no case for, so a fresh instance applies nothing
			// until a setter runs.
			mode = (㷁)4;
			flags = 0;
		}

		[SpecialName]
		internal string Description()
		{
			return "Format Fill";
		}

		[SpecialName]
		internal bool IsClear()
		{
			return mode == (㷁)0;
		}

		/// <summary>
		/// Casts the fill to FillFormatAdapter up front, so every fill passed in must be one, even
		/// for modes that do not use the adapter.
		/// </summary>
		internal void ApplyTo(IFillFormat A_0)
		{
			FillFormatAdapter adapter = (FillFormatAdapter)(object)A_0;
			switch (mode)
			{
			case (㷁)1:
				A_0.Visible = false;
				return;
			case (㷁)2:
				switch (gradientChange)
				{
				case (㴾)0:
					// Gradient change 0 edits the existing gradient in place, touching only the
					// angle, style and type whose flags are set.
					if (this.IsAngleSet())
					{
						adapter.벩(gradientAngle);
					}
					if (this.IsStyleSet())
					{
						adapter.뾻(aoh);
					}
					if (this.IsTypeSet())
					{
						adapter.븲(aog);
					}
					return;
				case (㴾)1:
					adapter.상();
					return;
				case (㴾)2:
					adapter.쀾(aog, aoh, gradientAngle, aoi);
					return;
				case (㴾)3:
					adapter.셄(presetGradient);
					return;
				case (㴾)5:
					// Deletes the stop at stopIndex; the index must already exist in the stop
					// collection.
					A_0.GradientStops.Delete(stopIndex);
					return;
				case (㴾)4:
				case (㴾)6:
					IGradientStops stops = A_0.GradientStops;
					// Change 4 inserts a new stop with a placeholder color, then falls through to
					// the same edits as change 6, so the color, position and transparency flags
					// decide what the new stop ends up with.
					if (gradientChange == (㴾)4)
					{
						stops.InsertAt(stopIndex, SystemColors.Window, (float)stopPosition);
					}
					IGradientStop stop = stops[stopIndex];
					if (this.IsPositionSet())
					{
						stop.Position = (float)stopPosition;
					}
					if (this.IsColorSet())
					{
						((ColorAdapter)(object)stop.Color).SetColor(fillColor);
					}
					if (this.IsTransparencySet())
					{
						stop.Transparency = (float)transparency;
					}
					return;
				}
				return;
			case (㷁)3:
				// Solid() is called even when neither color nor transparency is flagged, so
				// choosing solid always switches the fill type.
				A_0.Solid();
				if (this.IsColorSet())
				{
					((ColorAdapter)(object)A_0.ForeColor).SetColor(fillColor);
				}
				if (this.IsTransparencySet())
				{
					A_0.Transparency = transparency;
				}
				return;
			}
		}

		internal void Clear()
		{
			mode = (㷁)0;
			flags = 0;
		}

		internal void SetNoFill()
		{
			mode = (㷁)1;
			flags = 0;
		}

		internal void SetGradient(㴾 A_0)
		{
			mode = (㷁)2;
			// Every gradient overload goes through here, so flags start cleared and only the
			// overloads that assign flags afterwards set any.
			flags = 0;
			gradientChange = A_0;
		}

		internal void SetGradient(㴾 A_0, PresetGradientType A_1)
		{
			this.SetGradient(A_0);
			presetGradient = A_1;
		}

		internal void SetGradient(㴾 A_0, 㲻 A_1, GradientData.鸊 A_2, GradientData.麍 A_3, double A_4)
		{
			this.SetGradient(A_0);
			flags = A_1;
			aog = A_2;
			aoh = A_3;
			gradientAngle = A_4;
		}

		internal void SetGradient(㴾 A_0, GradientData.鸊 A_1, GradientData.麍 A_2, double A_3, List<GradientData.龓> A_4)
		{
			// Passes zero flags, so the later flag-gated edits in change 0 would apply nothing;
			// this overload is meant for whole-gradient changes that ignore flags.
			this.SetGradient(A_0, 0, A_1, A_2, A_3);
			aoi = A_4;
		}

		internal void SetGradientStop(㴾 A_0, 㲻 A_1, int A_2, double A_3, ColorValue A_4, double A_5)
		{
			this.SetGradient(A_0);
			flags = A_1;
			stopIndex = A_2;
			stopPosition = A_3;
			fillColor = A_4;
			transparency = A_5;
		}

		internal void SetSolid(㲻 A_0, ColorValue A_1, double A_2)
		{
			mode = (㷁)3;
			flags = A_0;
			fillColor = A_1;
			transparency = A_2;
		}

		[SpecialName]
		private bool IsColorSet()
		{
			return ((int)flags & 1) != 0;
		}

		[SpecialName]
		private bool IsAngleSet()
		{
			return ((int)flags & 2) != 0;
		}

		[SpecialName]
		private bool IsStyleSet()
		{
			return ((int)flags & 4) != 0;
		}

		[SpecialName]
		private bool IsPositionSet()
		{
			return ((int)flags & 8) != 0;
		}

		[SpecialName]
		private bool IsTypeSet()
		{
			return ((int)flags & 16) != 0;
		}

		[SpecialName]
		private bool IsTransparencySet()
		{
			return ((int)flags & 32) != 0;
		}
	}
}
