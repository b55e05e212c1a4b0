/*
 * Gathers number-format settings for a "Format Number Format" edit. The target can be a chart
 * element's labels, one format condition, or the selected cells. Each Source subclass, given the
 * workbook context, reports whether its target exists and may be edited. It also reads the current
 * format code and flags, and builds a command together with the Options object that command
 * exposes. Options stores a format code and a linked-to-source flag, plus bits that record which
 * of the two were set.
 */
using CommandValidator = CommandState;
using RangeCommands = RangeCommand;
internal abstract partial class NumberFormatting {
    internal abstract partial class Source {
        private WorkbookCloser context;
        internal abstract bool IsAvailable();
        internal abstract bool CanEdit();
        /// <summary>
        /// Hands back the command and its Options together, so the caller edits the Options the
        /// command exposes before running it.
        /// </summary>
        internal abstract void CreateCommand(out SpreadsheetGear.Commands.Command command, out NumberFormatting.Options options);
        /// <summary>
        /// Reports the current format code and whether it is linked to its source and defined. Only
        /// the chart source can report a link.
        /// </summary>
        internal abstract void GetCurrent(out string formatCode, out bool linkedToSource, out bool formatDefined);
        internal Source(WorkbookCloser context) {
            this.context = context;
        }
        internal CommandValidator GetValidator() {
            return this.GetCommandManager().ActiveValidator;
        }
        internal SpreadsheetGear.Commands.CommandManager GetCommandManager() {
            return GetContext().GetCommandManager();
        }
        internal virtual bool IsChart() {
            return false;
        }
        internal WorkbookCloser GetContext() {
            return context;
        }
        internal partial class ChartNumberFormatSource : NumberFormatting.Source {
            internal ChartNumberFormatSource(WorkbookCloser context, ChartElementRef element) : base(context) {
                this.element = element;
            }
            internal ChartNumberFormatSource(WorkbookCloser context, ChartElementId elementId) : this(context, ChartElementRef.FromId(elementId)) {
            }
            /// <summary>
            /// Available only when GetCurrent yields a non-null format code for the element on the
            /// active chart.
            /// </summary>
            internal override bool IsAvailable() {
                return this.HasFormat();
            }
            internal override bool CanEdit() {
                // Like the chart line source, editing needs both chart-format permission and an
                // available element.
                return base.GetValidator().CanFormatChart() && this.IsAvailable();
            }
            internal override bool IsChart() {
                return true;
            }
            internal override void CreateCommand(out SpreadsheetGear.Commands.Command command, out NumberFormatting.Options options) {
                ChartCommand.ApplyLabelCommand labelCommand = new ChartCommand.ApplyLabelCommand(GetChart(), element);
                command = labelCommand;
                options = labelCommand.Options;
            }
            internal override void GetCurrent(out string formatCode, out bool linkedToSource, out bool formatDefined) {
                // With no active chart, all outputs are null or false, so HasFormat reports false.
                if (this.IsChartActive()) {
                    element.GetNumberFormat(GetChart(), out formatCode, out linkedToSource, out formatDefined);
                    return;
                }
                formatCode = null;
                linkedToSource = false;
                formatDefined = false;
            }
            private SpreadsheetGear.Charts.IChart GetChart() {
                return base.GetValidator().Chart();
            }
            private bool IsChartActive() {
                return base.GetValidator().HasChart();
            }
            private bool HasFormat() {
                string formatCode;
                bool linkedToSource, formatDefined;
                this.GetCurrent(out formatCode, out linkedToSource, out formatDefined);
                // Only the format code decides availability. The link and defined flags are read
                // and then ignored.
                return formatCode != null;
            }
        }
        internal class ConditionNumberFormatSource : NumberFormatting.Source {
            private SpreadsheetGear.IFormatCondition condition;
            internal ConditionNumberFormatSource(WorkbookCloser context, SpreadsheetGear.IFormatCondition condition) : base(context) {
                this.condition = condition;
            }
            internal override bool IsAvailable() {
                // Available only when a condition was passed in. Editing depends solely on
                // permission to format cells.
                return condition != null;
            }
            internal override bool CanEdit() {
                return GetValidator().CanFormatCells();
            }
            internal override void CreateCommand(out SpreadsheetGear.Commands.Command command, out NumberFormatting.Options options) {
                RangeCommands.FormatFormatConditionNumberFormat formatCommand = new RangeCommands.FormatFormatConditionNumberFormat(this.GetRange(), condition);
                command = formatCommand;
                options = formatCommand.Logic;
            }
            internal override void GetCurrent(out string formatCode, out bool linkedToSource, out bool formatDefined) {
                formatCode = condition.NumberFormat;
                linkedToSource = false;
                // A condition's format counts as defined exactly when its NumberFormat is not
                // null.
                formatDefined = formatCode != null;
            }
            private SpreadsheetGear.IRange GetRange() {
                return GetValidator().Selection();
            }
        }
        internal class RangeNumberFormatSource : NumberFormatting.Source {
            internal RangeNumberFormatSource(WorkbookCloser context) : base(context) {
            }
            internal override bool IsAvailable() {
                return GetValidator().HasSelection();
            }
            internal override bool CanEdit() {
                return GetValidator().CanFormatCells();
            }
            internal override void CreateCommand(out SpreadsheetGear.Commands.Command command, out NumberFormatting.Options options) {
                RangeCommands.FormatNumberFormat formatCommand = new RangeCommands.FormatNumberFormat(this.GetRange());
                command = formatCommand;
                options = formatCommand.Logic;
            }
            internal override void GetCurrent(out string formatCode, out bool linkedToSource, out bool formatDefined) {
                formatCode = this.GetRange().NumberFormat;
                linkedToSource = false;
                // The selection's own NumberFormatDefined flag is used, not a null test on its
                // format code.
                formatDefined = this.GetRange().NumberFormatDefined;
            }
            private SpreadsheetGear.IRange GetRange() {
                return GetValidator().Selection();
            }
        }
    }
    internal class Options {
        private string formatCode;
        private bool linkedToSource;
        /// <summary>
        /// Records which setters have run, so a command can tell a value left unset from one set to
        /// its default.
        /// </summary>
        private NumberFormatting.Options.NumberFormatFlags flags;
        internal Options() {
            flags = NumberFormatting.Options.NumberFormatFlags.None;
        }
        internal string GetDisplayName() {
            return "Format Number Format";
        }
        internal string GetFormatCode() {
            return formatCode;
        }
        internal void SetFormatCode(string value) {
            // A null or empty code is stored as "General". The format code bit is set either way.
            if (value == null || value.Length == 0) {
                value = "General";
            }
            formatCode = value;
            flags |= NumberFormatting.Options.NumberFormatFlags.FormatCode;
        }
        internal bool IsLinkedToSource() {
            return linkedToSource;
        }
        internal void SetLinkedToSource(bool value) {
            linkedToSource = value;
            // Setting false still sets the bit, so an explicit false stays apart from never set.
            flags |= NumberFormatting.Options.NumberFormatFlags.LinkedToSource;
        }
        /// <summary>
        /// These tests read only the bits, never the stored values.
        /// </summary>
        internal bool HasFormatCode() {
            return (flags & NumberFormatting.Options.NumberFormatFlags.FormatCode) != 0;
        }
        internal bool HasLinkedToSource() {
            return (flags & NumberFormatting.Options.NumberFormatFlags.LinkedToSource) != 0;
        }
        /// <summary>
        /// Bit flags that are combined with OR, one per settable option.
        /// </summary>
        private enum NumberFormatFlags {
            None = 0,
            FormatCode = 1,
            LinkedToSource = 2,
        }
    }
}
