/*
 * Gathers line-format settings for a "Format Line" edit that can target either a chart element or
 * the selected shapes. A Source subclass, given the workbook context, decides whether its target
 * is present and editable. It reports the current line and its defaults, and builds the command
 * together with the Options object that command exposes. Options records the wanted visibility
 * plus a bit mask of which line properties to change. ApplyTo writes only those masked properties
 * onto an ILineFormat.
 */
using ChartCommands = ChartCommand;
using CommandValidator = CommandState;
internal abstract partial class LineFormatting {
    internal abstract partial class Source {
        private WorkbookCloser context;
        /// <summary>
        /// Each subclass answers four questions: is there a target, may it be edited, what command
        /// edits it, and what does its line look like now.
        /// </summary>
        internal abstract bool IsAvailable();
        internal abstract bool CanEdit();
        internal abstract void CreateCommand(out SpreadsheetGear.Commands.Command command, out LineFormatting.Options options);
        /// <summary>
        /// Besides the line, GetCurrent reports its default weight, whether automatic is allowed,
        /// whether visibility is known and whether arrowheads apply.
        /// </summary>
        internal abstract void GetCurrent(out SpreadsheetGear.Shapes.ILineFormat line, out double defaultWeight, out bool allowsAutomatic, out bool visibilityDefined, out bool hasArrowheads);
        internal Source(WorkbookCloser context) {
            this.context = context;
        }
        internal CommandValidator GetValidator() {
            return this.GetCommandManager().ActiveValidator;
        }
        internal virtual bool IsChart() {
            return false;
        }
        internal SpreadsheetGear.Commands.CommandManager GetCommandManager() {
            return GetContext().GetCommandManager();
        }
        internal WorkbookCloser GetContext() {
            return context;
        }
        internal partial class ChartLineFormatSource : LineFormatting.Source {
            /// <summary>
            /// Keeps the chart element reference. The second constructor first turns an element id
            /// into such a reference.
            /// </summary>
            internal ChartLineFormatSource(WorkbookCloser context, ChartElementRef element) : base(context) {
                this.element = element;
            }
            internal ChartLineFormatSource(WorkbookCloser context, ChartElementId elementId) : this(context, ChartElementRef.FromId(elementId)) {
            }
            internal override bool IsChart() {
                return true;
            }
            internal override bool IsAvailable() {
                return this.HasChartFormat();
            }
            internal override bool CanEdit() {
                // Editing needs both the validator's chart-format permission and a format for the
                // element on the active chart.
                return base.GetValidator().CanFormatChart() && this.IsAvailable();
            }
            internal override void CreateCommand(out SpreadsheetGear.Commands.Command command, out LineFormatting.Options options) {
                ChartCommands.ChartFormatLineCommand formatCommand = new ChartCommands.ChartFormatLineCommand(GetChart(), GetChartFormat());
                command = formatCommand;
                options = formatCommand.GetState();
            }
            internal override void GetCurrent(out SpreadsheetGear.Shapes.ILineFormat line, out double defaultWeight, out bool allowsAutomatic, out bool visibilityDefined, out bool hasArrowheads) {
                SpreadsheetGear.Charts.IChartFormat format = GetChartFormat();
                line = format.Line;
                bool allowsVisibility;
                // Line-specific formats give their own default weight and their automatic and
                // visibility rules. Any other chart format is cast to ChartFormatImpl for weight
                // and automatic, and always allows visibility.
                if (format is ChartFormatImpl.LineFormatImpl) {
                    ChartFormatImpl.LineFormatImpl lineFormat = (ChartFormatImpl.LineFormatImpl)format;
                    defaultWeight = lineFormat.GetDefaultLineWeight();
                    allowsAutomatic = lineFormat.AllowsAutomatic();
                    allowsVisibility = lineFormat.AllowsVisibility();
                } else {
                    ChartFormatImpl chartFormat = (ChartFormatImpl)format;
                    defaultWeight = chartFormat.GetDefaultLineWeight();
                    allowsAutomatic = chartFormat.AllowsAutomatic();
                    allowsVisibility = true;
                }
                // Chart lines never report arrowheads. Visibility counts as defined only when it
                // is allowed and the line has Visible defined.
                hasArrowheads = false;
                visibilityDefined = allowsVisibility && line.VisibleDefined;
            }
            private SpreadsheetGear.Charts.IChartFormat GetChartFormat() {
                // Without an active chart there is no format, and IsAvailable then reports false.
                if (!this.IsChartActive()) {
                    return null;
                }
                return element.GetFormat(GetChart());
            }
            private SpreadsheetGear.Charts.IChart GetChart() {
                return base.GetValidator().Chart();
            }
            private bool HasChartFormat() {
                return GetChartFormat() != null;
            }
            private bool IsChartActive() {
                return base.GetValidator().HasChart();
            }
        }
        internal class ShapeLineFormatSource : LineFormatting.Source {
            internal ShapeLineFormatSource(WorkbookCloser context) : base(context) {
            }
            internal override bool IsAvailable() {
                // Available only when shapes are selected and the selection kind has the Lined bit
                // set.
                return GetValidator().HasShapes() && (GetValidator().SelectionKind() & ShapeSelectionKind.Lined) != 0;
            }
            /// <summary>
            /// Shape editing depends only on the validator's permission to format shapes. The Lined
            /// check in IsAvailable is not repeated here.
            /// </summary>
            internal override bool CanEdit() {
                return GetValidator().CanFormatShapes();
            }
            internal override void CreateCommand(out SpreadsheetGear.Commands.Command command, out LineFormatting.Options options) {
                ShapeRangeCommand.FormatLineCommand formatCommand = new ShapeRangeCommand.FormatLineCommand(this.GetShapeRange());
                command = formatCommand;
                options = formatCommand.GetSettings();
            }
            internal override void GetCurrent(out SpreadsheetGear.Shapes.ILineFormat line, out double defaultWeight, out bool allowsAutomatic, out bool visibilityDefined, out bool hasArrowheads) {
                line = this.GetShapeRange().Line;
                // Shape lines use a fixed default weight of 2 and no automatic option. Arrowheads
                // apply only when the selected shape range is of type Line.
                defaultWeight = 2d;
                allowsAutomatic = false;
                visibilityDefined = line.VisibleDefined;
                hasArrowheads = this.GetShapeRange().ShapeType == SpreadsheetGear.Shapes.ShapeType.Line;
            }
            private SpreadsheetGear.Shapes.IShapeRange GetShapeRange() {
                return GetValidator().ShapeRange();
            }
        }
    }
    internal partial class Options {
        /// <summary>
        /// Unchanged until a Mark or SetLine call. ApplyTo acts only on Hidden and Custom.
        /// </summary>
        private LineVisibility visibility;
        /// <summary>
        /// Bit mask of LineChanges values. Only its set bits are written by ApplyTo.
        /// </summary>
        private LineChanges changes;
        private SpreadsheetGear.Shapes.LineDashStyle dashStyle;
        private double transparency;
        private double weight;
        private SpreadsheetGear.Shapes.ArrowheadStyle beginStyle;
        private SpreadsheetGear.Shapes.ArrowheadWidth beginWidth;
        private SpreadsheetGear.Shapes.ArrowheadLength beginLength;
        private SpreadsheetGear.Shapes.ArrowheadStyle endStyle;
        private SpreadsheetGear.Shapes.ArrowheadWidth endWidth;
        private SpreadsheetGear.Shapes.ArrowheadLength endLength;
        /// <summary>
        /// A new Options changes nothing: visibility stays Unchanged and no change bits are set.
        /// </summary>
        internal Options() {
            visibility = LineVisibility.Unchanged;
            changes = LineChanges.None;
        }
        internal string GetDisplayName() {
            return "Format Line";
        }
        internal bool IsVisible() {
            return visibility == LineVisibility.Visible;
        }
        internal void ApplyTo(SpreadsheetGear.Shapes.ILineFormat line) {
            // Hidden just turns the line off and ignores the mask. Custom turns it on, then writes
            // each property whose bit is set. Any other visibility value, Visible and Unchanged
            // included, leaves the line as it is.
            switch (visibility) {
            case LineVisibility.Hidden:
                line.Visible = false;
                return;
            case LineVisibility.Custom:
                line.Visible = true;
                // The fore color is cast to ColorAdapter so the stored color value can be set on
                // it.
                if (this.ChangesColor()) {
                    ((ColorAdapter)line.ForeColor).SetColor(color);
                }
                if (ChangesDashStyle()) {
                    line.DashStyle = dashStyle;
                }
                if (ChangesTransparency()) {
                    line.Transparency = transparency;
                }
                if (ChangesWeight()) {
                    line.Weight = weight;
                }
                if (ChangesBeginStyle()) {
                    line.BeginArrowheadStyle = beginStyle;
                }
                // One size bit writes both length and width, because an ArrowheadSize choice sets
                // the two together.
                if (ChangesBeginSize()) {
                    line.BeginArrowheadLength = beginLength;
                    line.BeginArrowheadWidth = beginWidth;
                }
                if (ChangesEndStyle()) {
                    line.EndArrowheadStyle = endStyle;
                }
                if (this.ChangesEndSize()) {
                    line.EndArrowheadLength = endLength;
                    line.EndArrowheadWidth = endWidth;
                }
                return;
            }
        }
        /// <summary>
        /// Both Mark methods clear the change mask. A later ApplyTo then writes no properties from
        /// SetLine or SetArrowheads, and Hidden still turns the line off.
        /// </summary>
        internal void MarkVisible() {
            visibility = LineVisibility.Visible;
            changes = LineChanges.None;
        }
        internal void MarkHidden() {
            visibility = LineVisibility.Hidden;
            changes = LineChanges.None;
        }
        /// <summary>
        /// Switches to Custom, and the mask given here decides which stored values ApplyTo uses.
        /// For example, Color|Weight writes only the fore color and the weight.
        /// </summary>
        internal void SetLine(LineChanges changes, ColorValue color, SpreadsheetGear.Shapes.LineDashStyle dashStyle, double transparency, double weight) {
            visibility = LineVisibility.Custom;
            this.changes = changes;
            this.color = color;
            this.dashStyle = dashStyle;
            this.transparency = transparency;
            this.weight = weight;
        }
        /// <summary>
        /// Only stores the arrowhead values and leaves visibility and the mask alone. They take
        /// effect only if SetLine's mask has the matching arrowhead bits and visibility is still
        /// Custom when ApplyTo runs.
        /// </summary>
        internal void SetArrowheads(SpreadsheetGear.Shapes.ArrowheadStyle beginStyle, ArrowheadSize beginSize, SpreadsheetGear.Shapes.ArrowheadStyle endStyle, ArrowheadSize endSize) {
            SpreadsheetGear.Shapes.ArrowheadWidth beginWidth;
            SpreadsheetGear.Shapes.ArrowheadLength beginLength;
            GetArrowheadSize(beginSize, out beginWidth, out beginLength);
            this.beginStyle = beginStyle;
            this.beginWidth = beginWidth;
            this.beginLength = beginLength;
            SpreadsheetGear.Shapes.ArrowheadWidth endWidth;
            SpreadsheetGear.Shapes.ArrowheadLength endLength;
            GetArrowheadSize(endSize, out endWidth, out endLength);
            this.endStyle = endStyle;
            this.endWidth = endWidth;
            this.endLength = endLength;
        }
        /// <summary>
        /// Splits one combined size choice into the separate width and length enums that
        /// ILineFormat expects.
        /// </summary>
        internal static void GetArrowheadSize(ArrowheadSize size, out SpreadsheetGear.Shapes.ArrowheadWidth width, out SpreadsheetGear.Shapes.ArrowheadLength length) {
            switch (size) {
            case ArrowheadSize.NarrowShort:
                width = SpreadsheetGear.Shapes.ArrowheadWidth.Narrow;
                length = SpreadsheetGear.Shapes.ArrowheadLength.Short;
                return;
            case ArrowheadSize.NarrowMedium:
                width = SpreadsheetGear.Shapes.ArrowheadWidth.Narrow;
                length = SpreadsheetGear.Shapes.ArrowheadLength.Medium;
                return;
            case ArrowheadSize.NarrowLong:
                width = SpreadsheetGear.Shapes.ArrowheadWidth.Narrow;
                length = SpreadsheetGear.Shapes.ArrowheadLength.Long;
                return;
            case ArrowheadSize.MediumShort:
                width = SpreadsheetGear.Shapes.ArrowheadWidth.Medium;
                length = SpreadsheetGear.Shapes.ArrowheadLength.Short;
                return;
            // Any size without its own case gets Medium width and Medium length.
            default:
                width = SpreadsheetGear.Shapes.ArrowheadWidth.Medium;
                length = SpreadsheetGear.Shapes.ArrowheadLength.Medium;
                return;
            case ArrowheadSize.MediumLong:
                width = SpreadsheetGear.Shapes.ArrowheadWidth.Medium;
                length = SpreadsheetGear.Shapes.ArrowheadLength.Long;
                return;
            case ArrowheadSize.WideShort:
                width = SpreadsheetGear.Shapes.ArrowheadWidth.Wide;
                length = SpreadsheetGear.Shapes.ArrowheadLength.Short;
                return;
            case ArrowheadSize.WideMedium:
                width = SpreadsheetGear.Shapes.ArrowheadWidth.Wide;
                length = SpreadsheetGear.Shapes.ArrowheadLength.Medium;
                return;
            case ArrowheadSize.WideLong:
                width = SpreadsheetGear.Shapes.ArrowheadWidth.Wide;
                length = SpreadsheetGear.Shapes.ArrowheadLength.Long;
                return;
            }
        }
        /// <summary>
        /// Each Changes helper tests one LineChanges bit of the mask that SetLine stored.
        /// </summary>
        private bool ChangesColor() {
            return (changes & LineChanges.Color) != 0;
        }
        private bool ChangesDashStyle() {
            return (changes & LineChanges.DashStyle) != 0;
        }
        private bool ChangesTransparency() {
            return (changes & LineChanges.Transparency) != 0;
        }
        private bool ChangesWeight() {
            return (changes & LineChanges.Weight) != 0;
        }
        private bool ChangesBeginStyle() {
            return (changes & LineChanges.BeginArrowheadStyle) != 0;
        }
        private bool ChangesBeginSize() {
            return (changes & LineChanges.BeginArrowheadSize) != 0;
        }
        private bool ChangesEndStyle() {
            return (changes & LineChanges.EndArrowheadStyle) != 0;
        }
        private bool ChangesEndSize() {
            return (changes & LineChanges.EndArrowheadSize) != 0;
        }
    }
}
