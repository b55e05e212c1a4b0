/*
 * Wraps individual chart edits as command objects that a command framework runs against the
 * workbook owning the chart. The shared base class keeps the target chart and passes that chart's
 * workbook to the Command base constructor. Each nested command takes its target objects and fixed
 * values in its constructor. Several also collect optional values through Set* methods, which
 * store the value and set a bit in a private flags field. Execute then writes only the properties
 * whose bits are set, in a fixed order, so the Set* calls must all happen before the command runs.
 * Every command shown reports CommandUndoSupport.None and returns true once its writes finish.
 */
using System;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using SpreadsheetGear;
using SpreadsheetGear.Commands;
using SpreadsheetGear.Charts;

internal abstract partial class ChartCommand :
	Command
{
	/// <summary>
	/// The chart every nested command edits. It is fixed at construction and handed out by
	/// GetChart.
	/// </summary>
	private IChart chart;

	/// <summary>
	/// The chart must be non-null and attached to a sheet, because chart.Sheet.Workbook is
	/// evaluated for the base call before the field is assigned.
	/// </summary>
	internal ChartCommand(
		IChart chart)
		: base(chart.Sheet.Workbook)
	{
		this.chart = chart;
	}

	/// <summary>
	/// Returns the chart captured at construction. The nested commands use it to reach chart-level
	/// properties such as HasAxis, Axes, titles and the legend.
	/// </summary>
	protected IChart GetChart()
	{
		return chart;
	}

	/// <summary>
	/// Appends one series by calling SeriesCollection.Add with no arguments, so the new series'
	/// data and formatting are whatever that collection gives a fresh series.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	internal class AddSeriesCommand :
		ChartCommand
	{
		internal AddSeriesCommand(
			IChart chart)
			: base(chart)
		{
		}

		#region Command

		[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
		public override string DisplayText
		{
			// A fixed, non-localized label shown for this command. The CA1303 suppression above
			// covers passing this literal.
			get { return "Add Series"; }
		}

		public override CommandUndoSupport UndoSupport
		{
			// No undo is offered, so the framework has nothing to roll back after Execute.
			get { return CommandUndoSupport.None; }
		}

		[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
		protected override bool Execute()
		{
			// The series is not kept, so later commands that need it must look it up through the
			// chart.
			GetChart().SeriesCollection.Add();
			return true;
		}

		#endregion
	}

	/// <summary>
	/// Adds a trendline to the given series. The type is always linear, and nothing checks that the
	/// series belongs to the chart given to the base class.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	internal class AddTrendlineCommand :
		ChartCommand
	{
		/// <summary>
		/// The series that receives the trendline. It is separate from the chart that the base
		/// class stores.
		/// </summary>
		private ISeries series;

		internal AddTrendlineCommand(
			IChart chart,
			ISeries series)
			: base(chart)
		{
			this.series = series;
		}

		#region Command

		[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
		public override string DisplayText
		{
			get { return "Add Trendline"; }
		}

		public override CommandUndoSupport UndoSupport
		{
			get { return CommandUndoSupport.None; }
		}

		protected override bool Execute()
		{
			// The new trendline returned by Add is discarded. Further options need a
			// TrendlineOptionsCommand built with that trendline.
			this.series.Trendlines.Add(TrendlineType.Linear);
			return true;
		}

		#endregion
	}

	/// <summary>
	/// Sets both gridline kinds and the visibility of one axis, chosen by type and group, in one
	/// step. All five values are fixed at construction, so every Execute writes all of them.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	internal class AxisGridlinesCommand :
		ChartCommand
	{
		/// <summary>
		/// Together with axisType, this picks the axis. The two are always passed in the order
		/// [axisType, axisGroup] to the chart's HasAxis and Axes indexers.
		/// </summary>
		private AxisGroup axisGroup;
		private AxisType axisType;
		/// <summary>
		/// The final HasAxis state. It is written last, so it wins over the temporary true set at
		/// the start of Execute.
		/// </summary>
		private bool visible;
		private bool majorGridlines;
		private bool minorGridlines;

		internal AxisGridlinesCommand(
			IChart chart,
			AxisGroup axisGroup,
			AxisType axisType,
			bool visible,
			bool majorGridlines,
			bool minorGridlines)
			: base(chart)
		{
			this.axisGroup = axisGroup;
			this.axisType = axisType;
			this.visible = visible;
			this.majorGridlines = majorGridlines;
			this.minorGridlines = minorGridlines;
		}

		#region Command

		[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
		public override string DisplayText
		{
			get { return "Axis Options"; }
		}

		public override CommandUndoSupport UndoSupport
		{
			get { return CommandUndoSupport.None; }
		}

		protected override bool Execute()
		{
			// Turns the axis on first so that it is present while its gridline flags are written,
			// even if it ends up hidden.
			GetChart().HasAxis[this.axisType, this.axisGroup] = true;
			// The axis is fetched only after HasAxis has been set to true, so this lookup happens
			// with the axis switched on.
			IAxis axis = GetChart().Axes[this.axisType, this.axisGroup];
			axis.HasMajorGridlines = this.majorGridlines;
			axis.HasMinorGridlines = this.minorGridlines;
			// Sets the requested visibility last. For example, visible=false with
			// majorGridlines=true forces the axis on, turns major gridlines on, and then hides the
			// axis again.
			GetChart().HasAxis[this.axisType, this.axisGroup] = this.visible;
			return true;
		}

		#endregion
	}

	/// <summary>
	/// Edits the tick-mark and tick-label spacing of a category axis. Create it with the axis, call
	/// SetTickMarkSpacing and/or SetTickLabelSpacing, then run it. Spacings that were never set are
	/// left as they are on the axis.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	internal class CategoryScaleCommand :
		ChartCommand
	{
		private IAxis axis;
		/// <summary>
		/// The value is written only if SetTickMarkSpacing was called. Otherwise it stays at its
		/// default of 0 and is ignored.
		/// </summary>
		private int tickMarkSpacing;
		private int tickLabelSpacing;
		private bool tickLabelSpacingIsAuto;
		/// <summary>
		/// A bit set that records which setters were called. It starts at None, and each setter ORs
		/// in its bit, so calling a setter twice keeps the bit and the last value.
		/// </summary>
		private CategoryScaleChanges changes;

		internal CategoryScaleCommand(
			IChart chart,
			IAxis axis)
			: base(chart)
		{
			this.axis = axis;

			// Starting from None means a command run without any setter calls changes nothing on
			// the axis.
			this.changes = CategoryScaleChanges.None;
		}

		#region Command

		[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
		public override string DisplayText
		{
			get { return "Axis Category Scale"; }
		}

		public override CommandUndoSupport UndoSupport
		{
			get { return CommandUndoSupport.None; }
		}

		protected override bool Execute()
		{
			// Each step is guarded by its flag, so only properties the caller chose are written.
			if (this.HasTickMarkSpacing())
				this.GetAxis().TickMarkSpacing = this.tickMarkSpacing;

			if (this.HasTickLabelSpacing())
			{
				// Auto and a fixed spacing are exclusive. When auto is requested, the stored
				// spacing number is not written at all.
				if (this.tickLabelSpacingIsAuto)
					this.GetAxis().TickLabelSpacingIsAuto = true;
				else
					this.GetAxis().TickLabelSpacing = this.tickLabelSpacing;
			}

			return true;
		}

		#endregion

		/// <summary>
		/// Returns the axis given at construction, which Execute writes through.
		/// </summary>
		internal IAxis GetAxis()
		{
			return axis;
		}

		/// <summary>
		/// Stores the spacing and marks it for writing. A second call overwrites the value.
		/// </summary>
		internal void SetTickMarkSpacing(
			int spacing)
		{
			this.tickMarkSpacing = spacing;
			this.changes |= CategoryScaleChanges.TickMarkSpacing;
		}

		/// <summary>
		/// Records both a spacing and an auto choice under one flag. For example, (3, false) leads
		/// Execute to write TickLabelSpacing = 3, and (3, true) writes only TickLabelSpacingIsAuto
		/// = true.
		/// </summary>
		internal void SetTickLabelSpacing(
			int spacing,
			bool useAuto)
		{
			this.tickLabelSpacing = spacing;
			this.tickLabelSpacingIsAuto = useAuto;
			this.changes |= CategoryScaleChanges.TickLabelSpacing;
		}
		#region Private Properties

		/// <summary>
		/// The flag test is a bitwise AND against the single bit, so it is true whenever that bit
		/// is present in the combined set.
		/// </summary>
		private bool HasTickMarkSpacing()
		{
			return ((this.changes & CategoryScaleChanges.TickMarkSpacing) != 0);
		}

		private bool HasTickLabelSpacing()
		{
			return ((this.changes & CategoryScaleChanges.TickLabelSpacing) != 0);
		}

		#endregion

		/// <summary>
		/// Single-bit values that combine with |. All sets the low eight bits, which includes both
		/// defined bits.
		/// </summary>
		private enum CategoryScaleChanges
		{
			None = 0x0,
			TickMarkSpacing = 0x1,
			TickLabelSpacing = 0x2,

			All = 0xFF
		}
	}

	/// <summary>
	/// Sets the category type of one axis without changing whether that axis is shown. A hidden
	/// axis is switched on just long enough to receive the new type and is then hidden again.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	internal class AxisCategoryTypeCommand :
		ChartCommand
	{
		private AxisGroup axisGroup;
		private AxisType axisType;
		private CategoryType categoryType;

		internal AxisCategoryTypeCommand(
			IChart chart,
			AxisGroup axisGroup,
			AxisType axisType,
			CategoryType categoryType)
			: base(chart)
		{
			this.axisGroup = axisGroup;
			this.axisType = axisType;
			this.categoryType = categoryType;
		}

		#region Command

		[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
		public override string DisplayText
		{
			get { return "Axis Type"; }
		}

		public override CommandUndoSupport UndoSupport
		{
			get { return CommandUndoSupport.None; }
		}

		protected override bool Execute()
		{
			// Captures the visibility before any change, so it can be restored after the write.
			bool has = GetChart().HasAxis[this.axisType, this.axisGroup];

			// Only a hidden axis is switched on. An axis that is already visible is not touched
			// here.
			if (!has)
				GetChart().HasAxis[this.axisType, this.axisGroup] = true;

			// Written while the axis is guaranteed to be on, either because it already was or
			// because of the step above.
			GetChart().Axes[this.axisType, this.axisGroup].CategoryType = this.categoryType;

			// Restores the hidden state. This branch runs only when has is false, so it writes
			// false. For example, a hidden axis goes false → true → false with the new
			// CategoryType kept.
			if (!has)
				GetChart().HasAxis[this.axisType, this.axisGroup] = has;

			return true;
		}

		#endregion
	}

	/// <summary>
	/// Sets where an axis crosses the other axis, plus an optional between-categories setting.
	/// Crosses is always written; CrossesAt is written only for custom crossing;
	/// AxisBetweenCategories is written only after SetAxisBetweenCategories.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	internal class AxisCrossesCommand :
		ChartCommand
	{
		private IAxis axis;
		private AxisCrosses crosses;
		/// <summary>
		/// The crossing point, used only when crosses is AxisCrosses.Custom.
		/// </summary>
		private double crossesAt;
		private bool axisBetweenCategories;
		private AxisCrossesChanges changes;

		internal AxisCrossesCommand(
			IChart chart,
			IAxis axis,
			AxisCrosses crosses,
			double crossesAt)
			: base(chart)
		{
			this.axis = axis;
			this.crosses = crosses;
			this.crossesAt = crossesAt;
			this.changes = AxisCrossesChanges.Crosses | AxisCrossesChanges.CrossesAt;
		}

		#region Command

		[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
		public override string DisplayText
		{
			get { return "Axis Crosses"; }
		}

		public override CommandUndoSupport UndoSupport
		{
			get { return CommandUndoSupport.None; }
		}

		protected override bool Execute()
		{
			// Written unconditionally and before CrossesAt, so the axis is already in custom mode
			// when a custom point is applied.
			this.axis.Crosses = this.crosses;

			// For example, crosses = Custom with crossesAt = 5 writes both. Any other crosses
			// value leaves the axis's CrossesAt as it was and ignores the stored number.
			if (this.crosses == AxisCrosses.Custom)
				this.axis.CrossesAt = this.crossesAt;

			// Skipped unless the setter was called, so a plain crossing change leaves this setting
			// unchanged.
			if (this.HasAxisBetweenCategories())
				this.axis.AxisBetweenCategories = this.axisBetweenCategories;

			return true;
		}

		#endregion

		/// <summary>
		/// Bit values for the optional parts of this command. All sets the low eight bits.
		/// </summary>
		private enum AxisCrossesChanges
		{
			None = 0x0,	//nothing
			Crosses = 0x1,	//Crosses
			CrossesAt = 0x2,	//Crossesat
			AxisBetweenCategories = 0x4,	//AxisBetweenCategories

			All = 0xFF
		}
		/// <summary>
		/// Stores the value and marks it, so the next Execute also writes AxisBetweenCategories.
		/// </summary>
		internal void SetAxisBetweenCategories(
			bool value)
		{
			this.axisBetweenCategories = value;
			this.changes |= AxisCrossesChanges.AxisBetweenCategories;
		}
		#region Private Methods

		/// <summary>
		/// True only after SetAxisBetweenCategories has been called at least once.
		/// </summary>
		private bool HasAxisBetweenCategories()
		{
			return ((this.changes & AxisCrossesChanges.AxisBetweenCategories) != 0);
		}

		#endregion
	}

	/// <summary>
	/// Edits the scale of a date axis: minimum, maximum, major and minor units with their time
	/// scales, and the base unit. Each part can be auto or explicit and is applied only if its
	/// setter was called. Execute writes them in the order min, max, major, minor, base, whatever
	/// order the setters were called in.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	internal class DateScaleCommand :
		ChartCommand
	{
		private IAxis axis;
		private double minimumScale;
		private double maximumScale;
		private double majorUnit;
		private double minorUnit;
		private bool minimumScaleIsAuto;
		private bool maximumScaleIsAuto;
		private bool majorUnitIsAuto;
		private bool minorUnitIsAuto;
		/// <summary>
		/// When true, the stored baseUnit is not written, and the axis is told to pick its base
		/// unit itself.
		/// </summary>
		private bool baseUnitIsAuto;
		private TimeUnit majorUnitScale;
		private TimeUnit minorUnitScale;
		private TimeUnit baseUnit;
		/// <summary>
		/// Starts at None and gains one bit per setter called. Unset parts of the scale stay as
		/// they are on the axis.
		/// </summary>
		private DateScaleChanges changes;

		internal DateScaleCommand(
			IChart chart,
			IAxis axis)
			: base(chart)
		{
			this.axis = axis;

			this.changes = DateScaleChanges.None;
		}

		#region Command

		[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
		public override string DisplayText
		{
			get { return "Axis Date Scale"; }
		}

		public override CommandUndoSupport UndoSupport
		{
			get { return CommandUndoSupport.None; }
		}

		[SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly")]
		protected override bool Execute()
		{
			// For each part, an auto request writes only the *IsAuto flag, and the stored number
			// is not applied.
			if (this.HasMinimumScale())
			{
				if (this.minimumScaleIsAuto)
					this.GetAxis().MinimumScaleIsAuto = true;
				else
					this.GetAxis().MinimumScale = this.minimumScale;
			}

			if (this.HasMaximumScale())
			{
				if (this.maximumScaleIsAuto)
					this.GetAxis().MaximumScaleIsAuto = true;
				else
					this.GetAxis().MaximumScale = this.maximumScale;
			}

			if (this.HasMajorUnit())
			{
				if (this.majorUnitIsAuto)
					this.GetAxis().MajorUnitIsAuto = true;
				else
				{
					// The time scale is written before the count. For example, SetMajorUnit(s, 3,
					// false) first sets MajorUnitScale = s and then MajorUnit = 3.
					this.GetAxis().MajorUnitScale = this.majorUnitScale;
					this.GetAxis().MajorUnit = this.majorUnit;
				}
			}

			if (this.HasMinorUnit())
			{
				if (this.minorUnitIsAuto)
					this.GetAxis().MinorUnitIsAuto = true;
				else
				{
					// Same order as for the major unit: the scale first, then the count.
					this.GetAxis().MinorUnitScale = this.minorUnitScale;
					this.GetAxis().MinorUnit = this.minorUnit;
				}
			}

			// The base unit is applied after both unit steps.
			if (this.HasBaseUnit())
			{
				if (this.baseUnitIsAuto)
					this.GetAxis().BaseUnitIsAuto = true;
				else
					this.GetAxis().BaseUnit = this.baseUnit;
			}

			return true;
		}

		#endregion

		/// <summary>
		/// Returns the axis given at construction. Every write in Execute goes through it.
		/// </summary>
		internal IAxis GetAxis()
		{
			return axis;
		}

		/// <summary>
		/// Stores the base unit and whether it is automatic. If isAuto is true, unit is kept but
		/// never written.
		/// </summary>
		internal void SetBaseUnit(
			TimeUnit unit,
			bool isAuto)
		{
			this.baseUnit = unit;
			this.baseUnitIsAuto = isAuto;
			this.changes |= DateScaleChanges.BaseUnit;
		}

		/// <summary>
		/// Records a minimum and its auto flag. For example, (100, false) writes MinimumScale =
		/// 100, and (100, true) writes only MinimumScaleIsAuto = true.
		/// </summary>
		internal void SetMinimumScale(
			double value,
			bool isAuto)
		{
			this.minimumScale = value;
			this.minimumScaleIsAuto = isAuto;
			this.changes |= DateScaleChanges.MinimumScale;
		}

		/// <summary>
		/// Same pattern as SetMinimumScale, for the top of the axis range.
		/// </summary>
		internal void SetMaximumScale(
			double value,
			bool isAuto)
		{
			this.maximumScale = value;
			this.maximumScaleIsAuto = isAuto;
			this.changes |= DateScaleChanges.MaximumScale;
		}

		/// <summary>
		/// Captures the time scale, the count and the auto flag together under one bit, so they are
		/// always applied as a group.
		/// </summary>
		internal void SetMajorUnit(
			TimeUnit scale,
			double unit,
			bool isAuto)
		{
			this.majorUnitScale = scale;
			this.majorUnit = unit;
			this.majorUnitIsAuto = isAuto;
			this.changes |= DateScaleChanges.MajorUnit;
		}

		/// <summary>
		/// Same grouping as SetMajorUnit, for the minor unit.
		/// </summary>
		internal void SetMinorUnit(
			TimeUnit scale,
			double unit,
			bool isAuto)
		{
			this.minorUnitScale = scale;
			this.minorUnit = unit;
			this.minorUnitIsAuto = isAuto;
			this.changes |= DateScaleChanges.MinorUnit;
		}

		#region Private Methods

		/// <summary>
		/// Each Has* helper checks one bit of the changes field and has no side effects.
		/// </summary>
		private bool HasBaseUnit()
		{
			return ((this.changes & DateScaleChanges.BaseUnit) != 0);
		}

		private bool HasMinimumScale()
		{
			return ((this.changes & DateScaleChanges.MinimumScale) != 0);
		}

		private bool HasMaximumScale()
		{
			return ((this.changes & DateScaleChanges.MaximumScale) != 0);
		}

		private bool HasMajorUnit()
		{
			return ((this.changes & DateScaleChanges.MajorUnit) != 0);
		}

		private bool HasMinorUnit()
		{
			return ((this.changes & DateScaleChanges.MinorUnit) != 0);
		}

		#endregion

		/// <summary>
		/// Five single-bit flags from 0x1 to 0x10, one per date-scale part. All sets the low eight
		/// bits.
		/// </summary>
		private enum DateScaleChanges
		{
			None = 0x0,	//nothing
			MinimumScale = 0x1,	//min
			MaximumScale = 0x2,	//max
			MajorUnit = 0x4,	//major
			MinorUnit = 0x8,	//minor
			BaseUnit = 0x10,	//base

			All = 0xFF
		}
	}

	/// <summary>
	/// Moves one series to the given axis group by writing the series' AxisGroup property.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	internal class SeriesAxisGroupCommand :
		ChartCommand
	{
		private ISeries series;
		private AxisGroup axisGroup;

		internal SeriesAxisGroupCommand(
			IChart chart,
			ISeries series,
			AxisGroup axisGroup)
			: base(chart)
		{
			this.series = series;
			this.axisGroup = axisGroup;
		}

		#region Command

		[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
		public override string DisplayText
		{
			get { return "Axis Group"; }
		}

		public override CommandUndoSupport UndoSupport
		{
			get { return CommandUndoSupport.None; }
		}

		/// <summary>
		/// Only the series property is written here. The command makes no change to the chart's
		/// axes or to other series.
		/// </summary>
		protected override bool Execute()
		{
			this.series.AxisGroup = this.axisGroup;
			return true;
		}

		#endregion
	}

	/// <summary>
	/// Edits display options of one axis: visibility, gridlines, tick marks, plot order and
	/// tick-label position. Callers use the Set* methods to pick the options, and Execute writes
	/// the chosen ones in a fixed order with visibility first.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	internal class AxisOptionsCommand :
		ChartCommand
	{
		private IAxis axis;

		private bool visible;
		private bool majorGridlines;
		private bool minorGridlines;
		private bool reversePlotOrder;
		private TickMark majorTickMark;
		private TickMark minorTickMark;
		private TickLabelPosition tickLabelPosition;

		/// <summary>
		/// Starts at None, and each setter ORs in its bit. Options that were never set are not
		/// written.
		/// </summary>
		private AxisOptionsChanges changes;

		internal AxisOptionsCommand(
			IChart chart,
			IAxis axis)
			: base(chart)
		{
			this.axis = axis;

			this.changes = AxisOptionsChanges.None;
		}

		#region Command

		[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
		public override string DisplayText
		{
			get { return "Axis Options"; }
		}

		public override CommandUndoSupport UndoSupport
		{
			get { return CommandUndoSupport.None; }
		}

		[SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		protected override bool Execute()
		{
			// Visibility goes through the chart's HasAxis indexer, using the axis's own Type and
			// AxisGroup, because it is a chart-level property rather than a property of the axis.
			if (this.HasVisibleChange())
				GetChart().HasAxis[this.GetAxis().Type, this.GetAxis()
					.AxisGroup] = this.visible;

			// The remaining options are written to the axis object itself, each guarded by its own
			// flag.
			if (this.HasMajorGridlinesChange())
				this.GetAxis().HasMajorGridlines = this.majorGridlines;

			if (this.HasMinorGridlinesChange())
				this.GetAxis().HasMinorGridlines = this.minorGridlines;

			if (this.HasMajorTickMark())
				this.GetAxis().MajorTickMark = this.majorTickMark;

			if (this.HasMinorTickMark())
				this.GetAxis().MinorTickMark = this.minorTickMark;

			// This call omits the this. qualifier but refers to the same instance helper as the
			// others.
			if (HasReversePlotOrder())
				this.GetAxis().ReversePlotOrder = this.reversePlotOrder;

			if (this.HasTickLabelPosition())
				this.GetAxis().TickLabelPosition = this.tickLabelPosition;

			return true;
		}

		#endregion

		internal IAxis GetAxis()
		{
			return axis;
		}

		/// <summary>
		/// An explicit cast that throws InvalidCastException if the axis was not created as an
		/// AxisImpl.
		/// </summary>
		internal AxisImpl GetAxisImpl()
		{
			return (AxisImpl)this.axis;
		}

		/// <summary>
		/// Stores the visibility and marks it, so Execute writes HasAxis for this axis.
		/// </summary>
		internal void SetVisible(
			bool value)
		{
			this.visible = value;
			this.changes |= AxisOptionsChanges.Visible;
		}

		/// <summary>
		/// Stores the major-gridline choice. Execute writes it to HasMajorGridlines.
		/// </summary>
		internal void SetMajorGridlines(
			bool value)
		{
			this.majorGridlines = value;
			this.changes |= AxisOptionsChanges.MajorGridlines;
		}

		internal void SetMinorGridlines(
			bool value)
		{
			this.minorGridlines = value;
			this.changes |= AxisOptionsChanges.MinorGridlines;
		}

		/// <summary>
		/// Stores the major tick mark style. Execute writes it after both gridline settings.
		/// </summary>
		internal void SetMajorTickMark(
			TickMark value)
		{
			this.majorTickMark = value;
			this.changes |= AxisOptionsChanges.MajorTickMark;
		}

		internal void SetMinorTickMark(
			TickMark value)
		{
			this.minorTickMark = value;
			this.changes |= AxisOptionsChanges.MinorTickMark;
		}

		/// <summary>
		/// Stores the reverse-plot-order choice and marks it.
		/// </summary>
		internal void SetReversePlotOrder(
			bool value)
		{
			this.reversePlotOrder = value;
			this.changes |= AxisOptionsChanges.ReversePlotOrder;
		}

		/// <summary>
		/// Stores the tick-label position. It is the last option Execute writes.
		/// </summary>
		internal void SetTickLabelPosition(
			TickLabelPosition value)
		{
			this.tickLabelPosition = value;
			this.changes |= AxisOptionsChanges.TickLabelPosition;
		}

		#region Private Properties

		/// <summary>
		/// Like the other Has* helpers, this only tests its bit in changes.
		/// </summary>
		private bool HasVisibleChange()
		{
			return ((this.changes & AxisOptionsChanges.Visible) != 0);
		}

		private bool HasMajorGridlinesChange()
		{
			return ((this.changes & AxisOptionsChanges.MajorGridlines) != 0);
		}

		private bool HasMinorGridlinesChange()
		{
			return ((this.changes & AxisOptionsChanges.MinorGridlines) != 0);
		}

		private bool HasMajorTickMark()
		{
			return ((this.changes & AxisOptionsChanges.MajorTickMark) != 0);
		}

		private bool HasMinorTickMark()
		{
			return ((this.changes & AxisOptionsChanges.MinorTickMark) != 0);
		}

		private bool HasReversePlotOrder()
		{
			return ((this.changes & AxisOptionsChanges.ReversePlotOrder) != 0);
		}

		private bool HasTickLabelPosition()
		{
			return ((this.changes & AxisOptionsChanges.TickLabelPosition) != 0);
		}

		#endregion

		/// <summary>
		/// Seven single-bit flags from 0x1 to 0x40. The bit order does not match the order Execute
		/// writes them in, so write order is set only by Execute.
		/// </summary>
		private enum AxisOptionsChanges
		{
			None = 0x0,		//Nothing
			Visible = 0x1,		//hasaxis
			MajorGridlines = 0x2,		//majorgridlines
			MinorGridlines = 0x4,		//minorgridlines
			ReversePlotOrder = 0x8,		//reverseplotorder
			MajorTickMark = 0x10,		//majortickmark
			MinorTickMark = 0x20,		//minortickmark
			TickLabelPosition = 0x40,		//ticklabelpos
			All = 0xFF
		}
	}

	/// <summary>
	/// Sets or removes the title of one axis, using the text given at construction.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	internal class AxisTitleCommand :
		ChartCommand
	{
		private IAxis axis;
		/// <summary>
		/// A null or empty string means the title is removed rather than set to blank text.
		/// </summary>
		private string title;

		internal AxisTitleCommand(
			IChart chart,
			IAxis axis,
			string title)
			: base(chart)
		{
			this.axis = axis;
			this.title = title;
		}

		#region Command

		[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
		public override string DisplayText
		{
			get { return "Axis Title"; }
		}

		public override CommandUndoSupport UndoSupport
		{
			get { return CommandUndoSupport.None; }
		}

		protected override bool Execute()
		{
			// For example, "Sales" turns HasTitle on and sets the text, while null or "" turns
			// HasTitle off.
			if (this.title != null && this.title.Length > 0)
			{
				// HasTitle is turned on before the text is set, so that AxisTitle refers to a
				// title when SetText runs.
				this.axis.HasTitle = true;
				((AxisImpl.AxisTitleImpl)this.axis
					.AxisTitle).SetText(this.title);
			}
			else
				this.axis.HasTitle = false;

			return true;
		}

		#endregion
	}

	/// <summary>
	/// Sets whether the axis title is included in the chart layout. It writes through
	/// axis.AxisTitle and does not turn HasTitle on first.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	internal class AxisTitleLayoutCommand :
		ChartCommand
	{
		private IAxis axis;
		private bool includeInLayout;

		internal AxisTitleLayoutCommand(
			IChart chart,
			IAxis axis,
			bool includeInLayout)
			: base(chart)
		{
			this.axis = axis;
			this.includeInLayout = includeInLayout;
		}

		#region Command

		[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
		public override string DisplayText
		{
			get { return "Axis Title Layout"; }
		}

		public override CommandUndoSupport UndoSupport
		{
			get { return CommandUndoSupport.None; }
		}

		protected override bool Execute()
		{
			// Only IncludeInLayout is written. The title text and visibility are left as they are.
			this.axis.AxisTitle.IncludeInLayout = this.includeInLayout;
			return true;
		}

		#endregion
	}

	/// <summary>
	/// Edits the scale of a value axis: minimum, maximum, major and minor units, and the scale type
	/// with its log base. Each part is applied only after its setter is called. The scale type is
	/// written last, after the four numeric parts.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	internal class AxisValueScaleCommand :
		ChartCommand
	{
		private IAxis axis;
		private ScaleType scaleType;

		private double minimumScale;
		private double maximumScale;
		private double majorUnit;
		private double minorUnit;
		/// <summary>
		/// Used only when the scale type is Logarithmic. For any other type it is stored but never
		/// written.
		/// </summary>
		private double logBase;

		private bool minimumScaleIsAuto;
		private bool maximumScaleIsAuto;
		private bool majorUnitIsAuto;
		private bool minorUnitIsAuto;

		/// <summary>
		/// Starts at None, and each setter ORs in its bit. Parts that were not set stay unchanged
		/// on the axis.
		/// </summary>
		private ValueScaleChanges changes;

		internal AxisValueScaleCommand(
			IChart chart,
			IAxis axis)
			: base(chart)
		{
			this.axis = axis;

			this.changes = ValueScaleChanges.None;
		}

		#region Command

		[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
		public override string DisplayText
		{
			get { return "Axis Value Scale"; }
		}

		public override CommandUndoSupport UndoSupport
		{
			get { return CommandUndoSupport.None; }
		}

		[SuppressMessage("Microsoft.Usage", "CA2208:InstantiateArgumentExceptionsCorrectly")]
		protected override bool Execute()
		{
			// Each numeric part is either made automatic or set to the stored number, never both.
			if (this.HasMinimumScale())
			{
				if (this.minimumScaleIsAuto)
					this.GetAxis().MinimumScaleIsAuto = true;
				else
					this.GetAxis().MinimumScale = this.minimumScale;
			}

			if (this.HasMaximumScale())
			{
				if (this.maximumScaleIsAuto)
					this.GetAxis().MaximumScaleIsAuto = true;
				else
					this.GetAxis().MaximumScale = this.maximumScale;
			}

			if (this.HasMajorUnit())
			{
				if (this.majorUnitIsAuto)
					this.GetAxis().MajorUnitIsAuto = true;
				else
					this.GetAxis().MajorUnit = this.majorUnit;
			}

			if (this.HasMinorUnit())
			{
				if (this.minorUnitIsAuto)
					this.GetAxis().MinorUnitIsAuto = true;
				else
					this.GetAxis().MinorUnit = this.minorUnit;
			}

			// ScaleType is written before LogBase, so the axis is already logarithmic when its
			// base is set.
			if (this.HasScaleType())
			{
				this.GetAxis().ScaleType = this.scaleType;
				// For example, SetScaleType(Logarithmic, 10) writes ScaleType and then LogBase =
				// 10. With any other type, the 10 is ignored.
				if (this.scaleType == ScaleType.Logarithmic)
					this.GetAxis().LogBase = this.logBase;
			}

			return true;
		}

		#endregion

		/// <summary>
		/// Returns the axis given at construction, which all Execute writes target.
		/// </summary>
		internal IAxis GetAxis()
		{
			return axis;
		}

		/// <summary>
		/// Stores a minimum and its auto choice under one flag. If isAuto is true, Execute writes
		/// only MinimumScaleIsAuto.
		/// </summary>
		internal void SetMinimumScale(
			double value,
			bool isAuto)
		{
			this.minimumScale = value;
			this.minimumScaleIsAuto = isAuto;
			this.changes |= ValueScaleChanges.MinimumScale;
		}

		internal void SetMaximumScale(
			double value,
			bool isAuto)
		{
			this.maximumScale = value;
			this.maximumScaleIsAuto = isAuto;
			this.changes |= ValueScaleChanges.MaximumScale;
		}

		/// <summary>
		/// Unlike the date-axis version, this takes no time scale: the unit is a plain number.
		/// </summary>
		internal void SetMajorUnit(
			double value,
			bool isAuto)
		{
			this.majorUnit = value;
			this.majorUnitIsAuto = isAuto;
			this.changes |= ValueScaleChanges.MajorUnit;
		}

		internal void SetMinorUnit(
			double value,
			bool isAuto)
		{
			this.minorUnit = value;
			this.minorUnitIsAuto = isAuto;
			this.changes |= ValueScaleChanges.MinorUnit;
		}

		/// <summary>
		/// Stores the type together with a log base. Both are covered by the ScaleType bit.
		/// </summary>
		internal void SetScaleType(
			ScaleType type,
			double logBase)
		{
			this.scaleType = type;
			this.logBase = logBase;
			this.changes |= ValueScaleChanges.ScaleType;
		}

		#region Private Methods

		private bool HasMinimumScale()
		{
			return ((this.changes & ValueScaleChanges.MinimumScale) != 0);
		}

		private bool HasMaximumScale()
		{
			return ((this.changes & ValueScaleChanges.MaximumScale) != 0);
		}

		private bool HasMajorUnit()
		{
			return ((this.changes & ValueScaleChanges.MajorUnit) != 0);
		}

		private bool HasMinorUnit()
		{
			return ((this.changes & ValueScaleChanges.MinorUnit) != 0);
		}

		private bool HasScaleType()
		{
			return ((this.changes & ValueScaleChanges.ScaleType) != 0);
		}

		#endregion

		/// <summary>
		/// Five single-bit flags from 0x1 to 0x10. The ScaleType bit also governs whether the log
		/// base is written.
		/// </summary>
		private enum ValueScaleChanges
		{
			None = 0x0,	//nothing
			MinimumScale = 0x1,	//min
			MaximumScale = 0x2,	//max
			MajorUnit = 0x4,	//major
			MinorUnit = 0x8,	//minor
			ScaleType = 0x10,	//logbase

			All = 0xFF
		}
	}

	/// <summary>
	/// Edits options of one chart group, such as bar overlap and gap, pie slice angle, doughnut
	/// hole, bubble settings, drop/high-low lines, up-down bars, radar labels and per-category
	/// colors. Each option is applied only if its setter was called. Gap depth is the one option
	/// written to the chart rather than the group.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	internal class ChartGroupOptionsCommand :
		ChartCommand
	{
		private IChartGroup chartGroup;

		private double overlap;
		private double gapWidth;
		private double gapDepth;
		private double firstSliceAngle;
		private double doughnutHoleSize;
		private double bubbleScale;

		private bool showNegativeBubbles;
		private bool hasDropLines;
		private bool hasHiLoLines;
		private bool hasUpDownBars;
		private bool hasRadarAxisLabels;
		private bool varyByCategories;

		/// <summary>
		/// Stored only after SetSizeRepresents is called, and written only then.
		/// </summary>
		private SizeRepresents sizeRepresents;

		/// <summary>
		/// Needs more than eight bits, because there are thirteen option flags.
		/// </summary>
		private ChartGroupChanges changes;

		/// <summary>
		/// The chart comes from the group itself, so the chart and group stored by this command
		/// always match.
		/// </summary>
		internal ChartGroupOptionsCommand(
			IChartGroup chartGroup)
			: base(chartGroup.Chart)
		{
			this.chartGroup = chartGroup;

			this.changes = ChartGroupChanges.None;
		}

		#region Command

		[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
		public override string DisplayText
		{
			get { return "ChartGroup Options"; }
		}

		public override CommandUndoSupport UndoSupport
		{
			get { return CommandUndoSupport.None; }
		}

		protected override bool Execute()
		{
			// Options are written in this fixed order, each guarded by its own flag, whatever
			// order the setters were called in.
			if (this.HasBubbleScale())
				this.GetChartGroup().BubbleScale = this.bubbleScale;

			if (this.HasDoughnutHoleSize())
				this.GetChartGroup().DoughnutHoleSize = this.doughnutHoleSize;

			if (this.HasFirstSliceAngle())
				this.GetChartGroup().FirstSliceAngle = this.firstSliceAngle;

			// Gap depth goes to the chart via GetChart, not to the chart group.
			if (this.HasGapDepth())
				this.GetChart().GapDepth = this.gapDepth;

			if (this.HasGapWidth())
				this.GetChartGroup().GapWidth = this.gapWidth;

			if (this.HasDropLinesChange())
				this.GetChartGroup().HasDropLines = this.hasDropLines;

			if (this.HasHiLoLinesChange())
				this.GetChartGroup().HasHiLoLines = this.hasHiLoLines;

			if (this.HasUpDownBarsChange())
				this.GetChartGroup().HasUpDownBars = this.hasUpDownBars;

			if (this.HasRadarAxisLabelsChange())
				this.GetChartGroup().HasRadarAxisLabels = this.hasRadarAxisLabels;

			if (this.HasOverlap())
				this.GetChartGroup().Overlap = this.overlap;

			if (this.HasShowNegativeBubbles())
				this.GetChartGroup().ShowNegativeBubbles = this.showNegativeBubbles;

			if (this.HasSizeRepresents())
				this.GetChartGroup().SizeRepresents = this.sizeRepresents;

			if (this.HasVaryByCategories())
				this.GetChartGroup().VaryByCategories = this.varyByCategories;

			return true;
		}

		#endregion

		/// <summary>
		/// Returns the chart group given at construction. Every option except gap depth is written
		/// to it.
		/// </summary>
		internal IChartGroup GetChartGroup()
		{
			return chartGroup;
		}

		/// <summary>
		/// Each setter stores its value and ORs in one bit, so a later call overwrites the value
		/// and keeps the bit.
		/// </summary>
		internal void SetBubbleScale(
			double value)
		{
			this.bubbleScale = value;
			this.changes |= ChartGroupChanges.BubbleScale;
		}

		internal void SetDoughnutHoleSize(
			double value)
		{
			this.doughnutHoleSize = value;
			this.changes |= ChartGroupChanges.DoughnutHoleSize;
		}

		internal void SetFirstSliceAngle(
			double value)
		{
			this.firstSliceAngle = value;
			this.changes |= ChartGroupChanges.FirstSliceAngle;
		}

		/// <summary>
		/// Although gap depth is stored here, Execute writes it to the parent chart.
		/// </summary>
		internal void SetGapDepth(
			double value)
		{
			this.gapDepth = value;
			this.changes |= ChartGroupChanges.GapDepth;
		}

		internal void SetGapWidth(
			double value)
		{
			this.gapWidth = value;
			this.changes |= ChartGroupChanges.GapWidth;
		}

		internal void SetHasDropLines(
			bool value)
		{
			this.hasDropLines = value;
			this.changes |= ChartGroupChanges.DropLines;
		}

		internal void SetHasHiLoLines(
			bool value)
		{
			this.hasHiLoLines = value;
			this.changes |= ChartGroupChanges.HiLoLines;
		}

		internal void SetHasUpDownBars(
			bool value)
		{
			this.hasUpDownBars = value;
			this.changes |= ChartGroupChanges.UpDownBars;
		}

		internal void SetHasRadarAxisLabels(
			bool value)
		{
			this.hasRadarAxisLabels = value;
			this.changes |= ChartGroupChanges.RadarAxisLabels;
		}

		internal void SetOverlap(
			double value)
		{
			this.overlap = value;
			this.changes |= ChartGroupChanges.Overlap;
		}

		internal void SetShowNegativeBubbles(
			bool value)
		{
			this.showNegativeBubbles = value;
			this.changes |= ChartGroupChanges.ShowNegativeBubbles;
		}

		internal void SetSizeRepresents(
			SizeRepresents value)
		{
			this.sizeRepresents = value;
			this.changes |= ChartGroupChanges.SizeRepresents;
		}

		internal void SetVaryByCategories(
			bool value)
		{
			this.varyByCategories = value;
			this.changes |= ChartGroupChanges.VaryByCategories;
		}
		#region Private Properties

		private bool HasBubbleScale()
		{
			return ((this.changes & ChartGroupChanges.BubbleScale) != 0);
		}

		private bool HasDoughnutHoleSize()
		{
			return ((this.changes & ChartGroupChanges.DoughnutHoleSize) != 0);
		}

		private bool HasFirstSliceAngle()
		{
			return ((this.changes & ChartGroupChanges.FirstSliceAngle) != 0);
		}

		private bool HasGapDepth()
		{
			return ((this.changes & ChartGroupChanges.GapDepth) != 0);
		}

		private bool HasGapWidth()
		{
			return ((this.changes & ChartGroupChanges.GapWidth) != 0);
		}

		private bool HasDropLinesChange()
		{
			return ((this.changes & ChartGroupChanges.DropLines) != 0);
		}

		private bool HasHiLoLinesChange()
		{
			return ((this.changes & ChartGroupChanges.HiLoLines) != 0);
		}

		private bool HasUpDownBarsChange()
		{
			return ((this.changes & ChartGroupChanges.UpDownBars) != 0);
		}

		private bool HasRadarAxisLabelsChange()
		{
			return ((this.changes & ChartGroupChanges.RadarAxisLabels) != 0);
		}

		private bool HasOverlap()
		{
			return ((this.changes & ChartGroupChanges.Overlap) != 0);
		}

		private bool HasShowNegativeBubbles()
		{
			return ((this.changes & ChartGroupChanges.ShowNegativeBubbles) != 0);
		}

		private bool HasSizeRepresents()
		{
			return ((this.changes & ChartGroupChanges.SizeRepresents) != 0);
		}

		private bool HasVaryByCategories()
		{
			return ((this.changes & ChartGroupChanges.VaryByCategories) != 0);
		}

		#endregion

		/// <summary>
		/// Thirteen single-bit flags from 0x1 to 0x1000. All is 0xFFFF because the flags go past
		/// the low byte.
		/// </summary>
		private enum ChartGroupChanges
		{
			None = 0x0,	//Nothing
			Overlap = 0x1,	//Overlap
			GapWidth = 0x2,	//GapWidth
			GapDepth = 0x4,	//GapDepth
			FirstSliceAngle = 0x8,	//FirstSliceAngle
			DoughnutHoleSize = 0x10,	//DoughnutHoleSize
			BubbleScale = 0x20,	//BubbleScale
			SizeRepresents = 0x40,	//SizeRepresents
			ShowNegativeBubbles = 0x80,	//ShowNegativeBubbles
			DropLines = 0x100,	//HasDropLines
			HiLoLines = 0x200,	//HasHiLoLines
			UpDownBars = 0x400,	//HasUpDownBars
			RadarAxisLabels = 0x800,	//HasRadarAxisLabels
			VaryByCategories = 0x1000,	//VaryByCategories
			All = 0xFFFF
		}
	}

	/// <summary>
	/// Sets or removes the chart title using the text given at construction. Null or empty text
	/// removes it.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	internal class ChartTitleCommand :
		ChartCommand
	{
		private string title;

		internal ChartTitleCommand(
			IChart chart,
			string title)
			: base(chart)
		{
			this.title = title;
		}

		#region Command

		[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
		public override string DisplayText
		{
			get { return "Chart Title"; }
		}

		public override CommandUndoSupport UndoSupport
		{
			get { return CommandUndoSupport.None; }
		}

		protected override bool Execute()
		{
			// For example, "Q1" turns HasTitle on and sets the text through the implementation
			// type, while "" turns HasTitle off.
			if (this.title != null && this.title.Length > 0)
			{
				// The title is enabled before SetText, so ChartTitle refers to a title when it is
				// cast and written.
				this.GetChart().HasTitle = true;
				((ChartImpl.ChartTitleImpl)this.GetChart()
					.ChartTitle).SetText(this.title);
			}
			else
				this.GetChart().HasTitle = false;

			return true;
		}

		#endregion
	}

	/// <summary>
	/// Sets whether the chart title is included in the layout. Title text and visibility are not
	/// changed.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	internal class ChartTitleLayoutCommand :
		ChartCommand
	{
		private bool includeInLayout;

		internal ChartTitleLayoutCommand(
			IChart chart,
			bool includeInLayout)
			: base(chart)
		{
			this.includeInLayout = includeInLayout;
		}

		#region Command

		[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
		public override string DisplayText
		{
			get { return "Chart Title Layout"; }
		}

		public override CommandUndoSupport UndoSupport
		{
			get { return CommandUndoSupport.None; }
		}

		protected override bool Execute()
		{
			this.GetChart().ChartTitle.IncludeInLayout = this.includeInLayout;
			return true;
		}

		#endregion
	}

	/// <summary>
	/// Changes the chart type, either for the whole chart or for one series chosen by SetSeries
	/// before the command runs.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	internal class ChartTypeCommand :
		ChartCommand
	{
		/// <summary>
		/// Null unless SetSeries is called. That choice decides whether Execute changes one series
		/// or the whole chart.
		/// </summary>
		private ISeries series;
		private ChartType chartType;

		internal ChartTypeCommand(
			IChart chart,
			ChartType chartType)
			: base(chart)
		{
			this.chartType = chartType;
		}

		#region Command

		[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
		public override string DisplayText
		{
			get { return "Chart Type"; }
		}

		public override CommandUndoSupport UndoSupport
		{
			get { return CommandUndoSupport.None; }
		}

		protected override bool Execute()
		{
			// With a series set, only that series is retyped, through its implementation's
			// SetChartType with false as the second argument. Otherwise the chart's ChartType is
			// set.
			if (this.HasSeries())
				GetSeriesImpl().SetChartType(this.chartType, false);
			else
				this.GetChart().ChartType = this.chartType;

			return true;
		}

		#endregion
		/// <summary>
		/// True once SetSeries has been given a non-null series.
		/// </summary>
		internal bool HasSeries()
		{
			return (this.series != null);
		}
		#region Private Properties

		/// <summary>
		/// An explicit cast that throws InvalidCastException if the series is not a SeriesImpl.
		/// </summary>
		private SeriesImpl GetSeriesImpl()
		{
			return (SeriesImpl)this.series;
		}

		#endregion

		/// <summary>
		/// Passing null goes back to retyping the whole chart.
		/// </summary>
		internal void SetSeries(
			ISeries series)
		{
			this.series = series;
		}
	}

	/// <summary>
	/// Points the chart at a new source range, with rowCol telling SetSourceData whether series run
	/// by rows or by columns.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	internal class ChartDataSourceCommand :
		ChartCommand
	{
		private IRange range;
		private SpreadsheetGear.Charts.RowCol rowCol;

		internal ChartDataSourceCommand(
			IChart chart,
			IRange range,
			SpreadsheetGear.Charts.RowCol rowCol)
			: base(chart)
		{
			this.range = range;
			this.rowCol = rowCol;
		}

		#region Command

		[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
		public override string DisplayText
		{
			get { return "Chart Data Source"; }
		}

		public override CommandUndoSupport UndoSupport
		{
			get { return CommandUndoSupport.None; }
		}

		[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
		protected override bool Execute()
		{
			this.GetChart().SetSourceData(this.range, this.rowCol);
			return true;
		}

		#endregion
	}

	/// <summary>
	/// Sets how blank cells are plotted and whether only visible cells are plotted. Both values are
	/// always written together.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	internal class ChartDataOptionsCommand :
		ChartCommand
	{
		private DisplayBlanksAs displayBlanksAs;
		private bool plotVisibleOnly;

		internal ChartDataOptionsCommand(
			IChart chart,
			DisplayBlanksAs displayBlanksAs,
			bool plotVisibleOnly)
			: base(chart)
		{
			this.displayBlanksAs = displayBlanksAs;
			this.plotVisibleOnly = plotVisibleOnly;
		}

		#region Command

		[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
		public override string DisplayText
		{
			get { return "Chart Data Options"; }
		}

		public override CommandUndoSupport UndoSupport
		{
			get { return CommandUndoSupport.None; }
		}

		protected override bool Execute()
		{
			this.GetChart().DisplayBlanksAs = this.displayBlanksAs;
			this.GetChart().PlotVisibleOnly = this.plotVisibleOnly;
			return true;
		}

		#endregion
	}

	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	internal partial class DeleteSeriesCommand :
		ChartCommand
	{
		/// <summary>
		/// The series removed by this command. Unlike the other commands, it does its work in
		/// DoWorkAsync rather than Execute.
		/// </summary>
		private ISeries series;

		internal DeleteSeriesCommand(
			IChart chart,
			ISeries series)
			: base(chart)
		{
			this.series = series;
		}

		#region Command

		[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
		public override string DisplayText
		{
			get { return "Delete Series"; }
		}

		public override CommandUndoSupport UndoSupport
		{
			get { return CommandUndoSupport.None; }
		}

		/// <summary>
		/// Runs the deletion on a thread-pool task via Task.Run and ignores uiJob and redo. The
		/// task's result is true, and an exception thrown by Delete surfaces through the returned
		/// task.
		/// </summary>
		[SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly")]
		internal override Task<bool> DoWorkAsync(
			UiJob uiJob,
			bool redo)
		{
			return Task.Run(() =>
			{
				this.DeleteSeries();
				return true;
			});
		}

		#endregion
		#region Private Methods

		/// <summary>
		/// Calls Delete on the stored series. After that, the series object should not be used for
		/// further edits.
		/// </summary>
		private void DeleteSeries()
		{
			this.series.Delete();
		}

		#endregion
	}

	/// <summary>
	/// Removes one trendline by calling its Delete method. The chart passed in only sets the
	/// workbook for the base class.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	internal class DeleteTrendlineCommand :
		ChartCommand
	{
		private ITrendline trendline;

		internal DeleteTrendlineCommand(
			IChart chart,
			ITrendline trendline)
			: base(chart)
		{
			this.trendline = trendline;
		}

		#region Command

		[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
		public override string DisplayText
		{
			get { return "Delete Trendline"; }
		}

		public override CommandUndoSupport UndoSupport
		{
			get { return CommandUndoSupport.None; }
		}

		[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
		protected override bool Execute()
		{
			this.trendline.Delete();
			return true;
		}

		#endregion
	}

	/// <summary>
	/// Adds or reformats error bars on a series in one direction, then sets their end cap. Custom
	/// bars take their values from the plus/minus strings, and the other types use the single
	/// amount.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	internal class FormatErrorBarsCommand :
		ChartCommand
	{
		private ISeries series;
		private ErrorBarDirection direction;
		private ErrorBarInclude include;
		private ErrorBarType type;
		private EndStyleCap endStyle;
		/// <summary>
		/// Used for every type except Custom.
		/// </summary>
		private double amount;
		/// <summary>
		/// Used only when type is ErrorBarType.Custom, as the plus side for ISeries.ErrorBar.
		/// </summary>
		private string plusValues;
		private string minusValues;

		internal FormatErrorBarsCommand(
			IChart chart,
			ISeries series,
			ErrorBarDirection direction,
			ErrorBarInclude include,
			ErrorBarType type,
			EndStyleCap endStyle,
			double amount,
			string plusValues,
			string minusValues)
			: base(chart)
		{
			this.series = series;
			this.direction = direction;
			this.include = include;
			this.type = type;
			this.endStyle = endStyle;
			this.amount = amount;
			this.plusValues = plusValues;
			this.minusValues = minusValues;
		}

		#region Command

		[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
		public override string DisplayText
		{
			get { return "Format Error Bars"; }
		}

		public override CommandUndoSupport UndoSupport
		{
			get { return CommandUndoSupport.None; }
		}

		protected override bool Execute()
		{
			IErrorBars bars = null;

			// Two ErrorBar overloads: the custom one takes the plus and minus strings, and the
			// other takes the numeric amount. For example, a type of Custom ignores amount.
			if (this.type == ErrorBarType.Custom)
				bars = this.series.ErrorBar(this.direction, this.include, this.type, this.plusValues, this.minusValues);
			else
				bars = this.series.ErrorBar(this.direction, this.include, this.type, this.amount);

			// The end style is written only when ErrorBar returned an error-bars object.
			if (bars != null)
				bars.EndStyle = this.endStyle;

			return true;
		}

		#endregion
	}

	/// <summary>
	/// Changes the fill of a chart format from a FillChanges object that the caller fills in
	/// through GetState before the command runs. A cleared state resets the fill, and any other
	/// state is applied to the format's Fill.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	internal class ChartFormatFillCommand :
		ChartCommand
	{
		private IChartFormat chartFormat;
		/// <summary>
		/// Created empty in the constructor and changed in place by callers through GetState. It
		/// also supplies DisplayText.
		/// </summary>
		private FillFormatting.FillChanges state;

		internal ChartFormatFillCommand(
			IChart chart,
			IChartFormat chartFormat)
			: base(chart)
		{
			this.chartFormat = chartFormat;

			this.state = new FillFormatting.FillChanges();
		}

		#region Command

		[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
		public override string DisplayText
		{
			// The label comes from the collected changes, so it depends on what was set before it
			// is read.
			get { return this.GetState().Description(); }
		}

		/// <summary>
		/// Returns the same FillChanges instance each time, so callers change the state this
		/// command will apply.
		/// </summary>
		internal FillFormatting.FillChanges GetState()
		{
			return this.state;
		}
		#region Public Properties

		public override CommandUndoSupport UndoSupport
		{
			get { return CommandUndoSupport.None; }
		}

		#endregion

		protected override bool Execute()
		{
			// When the state is clear, the fill is reset rather than applied. ElementFormatImpl is
			// tested first; a format of neither implementation type gets no reset and no change.
			if (this.GetState().IsClear())
			{
				if (this.chartFormat is ChartFormatImpl.ElementFormatImpl)
					((ChartFormatImpl.ElementFormatImpl)this.chartFormat)
						.ResetFill(true);
				else if (this.chartFormat is ChartFormatImpl)
					((ChartFormatImpl)this.chartFormat)
						.ResetFill(true);
			}
			else
				this.GetState().ApplyTo(this.chartFormat.Fill);

			return true;
		}

		#endregion
	}

	/// <summary>
	/// Applies a FontChanges object, filled in by the caller through GetState, to one font.
	/// DisplayText comes from that state's description.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	internal class ChartFontCommand :
		ChartCommand
	{
		private IFont font;
		private FontFormatting.FontChanges state;

		internal ChartFontCommand(
			IChart chart,
			IFont font)
			: base(chart)
		{
			this.font = font;

			this.state = new FontFormatting.FontChanges();
		}

		#region Command

		[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
		public override string DisplayText
		{
			get { return this.GetState().Description(); }
		}

		/// <summary>
		/// Returns the same FontChanges instance each time, so edits made through it are what
		/// Execute applies.
		/// </summary>
		internal FontFormatting.FontChanges GetState()
		{
			return this.state;
		}
		#region Public Properties

		public override CommandUndoSupport UndoSupport
		{
			get { return CommandUndoSupport.None; }
		}

		#endregion

		[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
		protected override bool Execute()
		{
			this.GetState().ApplyTo(this.font);
			return true;
		}

		#endregion
	}

	/// <summary>
	/// Changes the line of a chart format using a LineFormatting.Options object collected through
	/// GetState. Execute either resets the line through the implementation type or applies the
	/// options to the format's Line, depending on IsVisible.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	internal class ChartFormatLineCommand :
		ChartCommand
	{
		private IChartFormat chartFormat;
		private LineFormatting.Options state;

		internal ChartFormatLineCommand(
			IChart chart,
			IChartFormat chartFormat)
			: base(chart)
		{
			this.chartFormat = chartFormat;

			this.state = new LineFormatting.Options();
		}

		#region Command

		[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
		public override string DisplayText
		{
			get { return this.GetState().GetDisplayName(); }
		}

		internal LineFormatting.Options GetState()
		{
			return this.state;
		}
		#region Public Properties

		public override CommandUndoSupport UndoSupport
		{
			get { return CommandUndoSupport.None; }
		}

		#endregion

		protected override bool Execute()
		{
			// When IsVisible is true, ResetLine(true) is called on the implementation type.
			// Otherwise the options are written to chartFormat.Line.
			if (this.GetState().IsVisible())
			{
				if (this.chartFormat is ChartFormatImpl.ElementFormatImpl)
					((ChartFormatImpl.ElementFormatImpl)this.chartFormat)
						.ResetLine(true);
				else if (this.chartFormat is ChartFormatImpl)
					((ChartFormatImpl)this.chartFormat)
						.ResetLine(true);
			}
			else
				this.GetState().ApplyTo(this.chartFormat.Line);

			return true;
		}

		#endregion
	}

	/// <summary>
	/// Sets whether the legend is included in the chart layout, writing through the chart's Legend.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	internal class LegendLayoutCommand :
		ChartCommand
	{
		private bool includeInLayout;

		internal LegendLayoutCommand(
			IChart chart,
			bool includeInLayout)
			: base(chart)
		{
			this.includeInLayout = includeInLayout;
		}

		#region Command

		[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
		public override string DisplayText
		{
			get { return "Legend Layout"; }
		}

		public override CommandUndoSupport UndoSupport
		{
			get { return CommandUndoSupport.None; }
		}

		protected override bool Execute()
		{
			this.GetChart().Legend.IncludeInLayout = this.includeInLayout;
			return true;
		}

		#endregion
	}

	/// <summary>
	/// Shows the legend at a given position or removes it. When hasLegend is false, the position is
	/// ignored.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	internal class LegendPositionCommand :
		ChartCommand
	{
		private LegendPosition position;
		private bool hasLegend;

		internal LegendPositionCommand(
			IChart chart,
			LegendPosition position,
			bool hasLegend)
			: base(chart)
		{
			this.position = position;
			this.hasLegend = hasLegend;
		}

		#region Command

		[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
		public override string DisplayText
		{
			get { return "Legend Position"; }
		}

		public override CommandUndoSupport UndoSupport
		{
			get { return CommandUndoSupport.None; }
		}

		protected override bool Execute()
		{
			// HasLegend is turned on before Position is written, so Legend refers to a legend when
			// the position is set.
			if (this.hasLegend)
			{
				this.GetChart().HasLegend = true;
				this.GetChart().Legend.Position = this.position;
			}
			else
				this.GetChart().HasLegend = false;

			return true;
		}

		#endregion
	}

	/// <summary>
	/// Replaces parts of a series' data definition: name, category labels, values and bubble sizes.
	/// Each is a formula string passed to the series implementation, and only the parts whose
	/// setters were called are written.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	internal class SeriesDataCommand :
		ChartCommand
	{
		private ISeries series;

		private string name;
		private string categoryLabels;
		private string values;
		private string bubbleSizes;

		/// <summary>
		/// Starts at None. Each setter ORs in one bit.
		/// </summary>
		private SeriesDataChanges changes;

		internal SeriesDataCommand(
			IChart chart,
			ISeries series)
			: base(chart)
		{
			this.series = series;

			this.changes = SeriesDataChanges.None;
		}

		#region Command

		[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
		public override string DisplayText
		{
			get { return "Series Data"; }
		}

		public override CommandUndoSupport UndoSupport
		{
			get { return CommandUndoSupport.None; }
		}

		protected override bool Execute()
		{
			// Written in the order name, category labels, values, bubble sizes. Each write is an
			// implementation-specific formula setter reached through a cast.
			if (this.HasName())
				this.GetSeriesImpl().SetNameFormula(this.name);

			if (this.HasCategoryLabels())
				this.GetSeriesImpl().SetCategoryLabelsFormula(this.categoryLabels);

			if (this.HasValues())
				this.GetSeriesImpl().SetValuesFormula(this.values);

			if (this.HasBubbleSizes())
				this.GetSeriesImpl().SetBubbleSizesFormula(this.bubbleSizes);

			return true;
		}

		#endregion

		/// <summary>
		/// Stores a formula string for the series name. It is passed to SetNameFormula as given.
		/// </summary>
		internal void SetName(
			string value)
		{
			this.name = value;
			this.changes |= SeriesDataChanges.Name;
		}

		internal void SetCategoryLabels(
			string value)
		{
			this.categoryLabels = value;
			this.changes |= SeriesDataChanges.CategoryLabels;
		}

		/// <summary>
		/// Stores the values formula and marks it for writing.
		/// </summary>
		internal void SetValues(
			string value)
		{
			this.values = value;
			this.changes |= SeriesDataChanges.Values;
		}

		internal void SetBubbleSizes(
			string value)
		{
			this.bubbleSizes = value;
			this.changes |= SeriesDataChanges.BubbleSizes;
		}
		#region Private Properties

		private bool HasName()
		{
			return ((this.changes & SeriesDataChanges.Name) != 0);
		}

		private bool HasCategoryLabels()
		{
			return ((this.changes & SeriesDataChanges.CategoryLabels) != 0);
		}

		private bool HasValues()
		{
			return ((this.changes & SeriesDataChanges.Values) != 0);
		}

		private bool HasBubbleSizes()
		{
			return ((this.changes & SeriesDataChanges.BubbleSizes) != 0);
		}

		/// <summary>
		/// An explicit cast that throws InvalidCastException if the series is not a SeriesImpl.
		/// </summary>
		private SeriesImpl GetSeriesImpl()
		{
			return (SeriesImpl)this.series;
		}

		#endregion

		/// <summary>
		/// Four single-bit flags from 0x1 to 0x8. All sets the low eight bits.
		/// </summary>
		private enum SeriesDataChanges
		{
			None = 0x0,			//Nothing
			Name = 0x1,			//Name
			CategoryLabels = 0x2,			//xvalues
			Values = 0x4,			//yvalues
			BubbleSizes = 0x8,			//zvalues

			All = 0xFF
		}
	}

	/// <summary>
	/// Sets the explosion and smoothing of one series, each only if its setter was called.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	internal class SeriesOptionsCommand :
		ChartCommand
	{
		private ISeries series;

		private double explosion;
		private bool smooth;

		private SeriesOptionsChanges changes;

		internal SeriesOptionsCommand(
			IChart chart,
			ISeries series)
			: base(chart)
		{
			this.series = series;

			this.changes = SeriesOptionsChanges.None;
		}

		#region Command

		[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
		public override string DisplayText
		{
			get { return "Series Options"; }
		}

		public override CommandUndoSupport UndoSupport
		{
			get { return CommandUndoSupport.None; }
		}

		protected override bool Execute()
		{
			// Explosion is written before Smooth, and each only when flagged.
			if (this.HasExplosion())
				this.GetSeries().Explosion = this.explosion;

			if (this.HasSmooth())
				this.GetSeries().Smooth = this.smooth;

			return true;
		}

		#endregion

		/// <summary>
		/// Returns the series given at construction.
		/// </summary>
		internal ISeries GetSeries()
		{
			return series;
		}

		internal void SetExplosion(
			double value)
		{
			this.explosion = value;
			this.changes |= SeriesOptionsChanges.Explosion;
		}

		internal void SetSmooth(
			bool value)
		{
			this.smooth = value;
			this.changes |= SeriesOptionsChanges.Smooth;
		}
		#region Private Properties

		private bool HasExplosion()
		{
			return ((this.changes & SeriesOptionsChanges.Explosion) != 0);
		}

		private bool HasSmooth()
		{
			return ((this.changes & SeriesOptionsChanges.Smooth) != 0);
		}

		#endregion

		private enum SeriesOptionsChanges
		{
			None = 0x0,			//Nothing
			Explosion = 0x1,			//Explosion
			Smooth = 0x2,			//Smooth

			All = 0xFF
		}
	}

	/// <summary>
	/// Edits a trendline's type, order, period, forward/backward projection, name, intercept and
	/// labels. Execute writes only the flagged parts, and the type is written first so the other
	/// options are set on the trendline after its new type is in place.
	/// </summary>
	[SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
	internal class TrendlineOptionsCommand :
		ChartCommand
	{
		private ITrendline trendline;

		private TrendlineType trendlineType;
		private int order;
		private int period;
		private double forward;
		private double backward;
		private double intercept;
		private bool interceptIsAuto;
		private string name;
		private bool nameIsAuto;
		private bool displayEquation;
		private bool displayRSquared;

		/// <summary>
		/// Needs nine bits. It starts at None, and each setter ORs in one.
		/// </summary>
		private TrendlineChanges changes;

		internal TrendlineOptionsCommand(
			IChart chart,
			ITrendline trendline)
			: base(chart)
		{
			this.trendline = trendline;

			this.changes = TrendlineChanges.None;
		}

		#region Command

		[SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
		public override string DisplayText
		{
			get { return "Trendline Options"; }
		}

		public override CommandUndoSupport UndoSupport
		{
			get { return CommandUndoSupport.None; }
		}

		protected override bool Execute()
		{
			// The type goes through the implementation's SetType with false as the second
			// argument, not through a public property.
			if (this.HasTrendlineType())
				this.GetTrendlineHost().SetType(this.trendlineType, false);

			if (this.HasOrder())
				this.GetTrendline().Order = this.order;

			if (this.HasPeriod())
				this.GetTrendline().Period = this.period;

			if (this.HasForward())
				this.GetTrendline().Forward = this.forward;

			if (this.HasBackward())
				this.GetTrendline().Backward = this.backward;

			// With nameIsAuto true, only NameIsAuto = true is written and the stored name string
			// is ignored. With false, the string is written as the name.
			if (this.HasName())
			{
				if (this.nameIsAuto)
					this.GetTrendline().NameIsAuto = this.nameIsAuto;
				else
					this.GetTrendline().Name = this.name;
			}

			if (this.HasIntercept())
			{
				// Same either-or rule as the name: an auto intercept skips the stored number.
				if (this.interceptIsAuto)
					this.GetTrendline().InterceptIsAuto = this.interceptIsAuto;
				else
					this.GetTrendline().Intercept = this.intercept;
			}

			if (this.HasDisplayEquation())
				this.GetTrendline().DisplayEquation = this.displayEquation;

			if (this.HasDisplayRSquared())
				this.GetTrendline().DisplayRSquared = this.displayRSquared;

			return true;
		}

		#endregion

		/// <summary>
		/// Returns the trendline given at construction. All writes except the type go through it.
		/// </summary>
		internal ITrendline GetTrendline()
		{
			return trendline;
		}

		/// <summary>
		/// An explicit cast that throws InvalidCastException if the trendline is not a
		/// SeriesImpl.TrendlineImpl.
		/// </summary>
		internal SeriesImpl.TrendlineImpl GetTrendlineHost()
		{
			return (SeriesImpl.TrendlineImpl)this.GetTrendline();
		}

		/// <summary>
		/// Stores the backward projection and marks it. A repeat call overwrites the value.
		/// </summary>
		internal void SetBackward(
			double value)
		{
			this.backward = value;
			this.changes |= TrendlineChanges.Backward;
		}
		#region Private Methods

		private bool HasBackward()
		{
			return ((this.changes & TrendlineChanges.Backward) != 0);
		}

		#endregion
		internal void SetDisplayEquation(
			bool value)
		{
			this.displayEquation = value;
			this.changes |= TrendlineChanges.DisplayEquation;
		}
		#region Private Methods

		private bool HasDisplayEquation()
		{
			return ((this.changes & TrendlineChanges.DisplayEquation) != 0);
		}

		#endregion
		internal void SetDisplayRSquared(
			bool value)
		{
			this.displayRSquared = value;
			this.changes |= TrendlineChanges.DisplayRSquared;
		}
		#region Private Methods

		private bool HasDisplayRSquared()
		{
			return ((this.changes & TrendlineChanges.DisplayRSquared) != 0);
		}
		#endregion
		internal void SetForward(
			double value)
		{
			this.forward = value;
			this.changes |= TrendlineChanges.Forward;
		}
		#region Private Methods

		private bool HasForward()
		{
			return ((this.changes & TrendlineChanges.Forward) != 0);
		}
		#endregion
		/// <summary>
		/// Stores the order and marks it. Execute writes it right after the type.
		/// </summary>
		internal void SetOrder(
			int value)
		{
			this.order = value;
			this.changes |= TrendlineChanges.Order;
		}
		#region Private Methods

		private bool HasOrder()
		{
			return ((this.changes & TrendlineChanges.Order) != 0);
		}
		#endregion
		internal void SetPeriod(
			int value)
		{
			this.period = value;
			this.changes |= TrendlineChanges.Period;
		}
		#region Private Methods

		private bool HasPeriod()
		{
			return ((this.changes & TrendlineChanges.Period) != 0);
		}
		#endregion
		internal void SetTrendlineType(
			TrendlineType value)
		{
			this.trendlineType = value;
			this.changes |= TrendlineChanges.Type;
		}
		#region Private Methods

		private bool HasTrendlineType()
		{
			return ((this.changes & TrendlineChanges.Type) != 0);
		}
		#endregion

		/// <summary>
		/// Records an intercept and its auto choice under one bit. For example, (0, true) writes
		/// only InterceptIsAuto = true.
		/// </summary>
		internal void SetIntercept(
			double value,
			bool isAuto)
		{
			this.intercept = value;
			this.interceptIsAuto = isAuto;
			this.changes |= TrendlineChanges.Intercept;
		}
		#region Private Methods

		private bool HasIntercept()
		{
			return ((this.changes & TrendlineChanges.Intercept) != 0);
		}
		#endregion

		/// <summary>
		/// Records a name and its auto choice under one bit. For example, ("Fit", false) writes
		/// Name = "Fit".
		/// </summary>
		internal void SetName(
			string value,
			bool isAuto)
		{
			this.name = value;
			this.nameIsAuto = isAuto;
			this.changes |= TrendlineChanges.Name;
		}
		#region Private Methods

		private bool HasName()
		{
			return ((this.changes & TrendlineChanges.Name) != 0);
		}

		#endregion

		/// <summary>
		/// Nine single-bit flags from 0x1 to 0x100. All is 0xFFFF because the flags go past the low
		/// byte.
		/// </summary>
		private enum TrendlineChanges
		{
			None = 0x0,			//Nothing
			Type = 0x1,			//Type
			Order = 0x2,			//Order
			Period = 0x4,			//Period
			Forward = 0x8,			//Forward
			Backward = 0x10,			//Backward
			Intercept = 0x20,			//Intercept
			Name = 0x40,			//Name
			DisplayEquation = 0x80,			//DisplayEquation
			DisplayRSquared = 0x100,			//DisplayRSquared

			All = 0xFFFF
		}
	}
}
