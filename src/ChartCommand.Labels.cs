/*
 * Chart commands that confirm and then delete a series, or that apply orientation or number-format
 * options to a chart element through a formatter. Each apply command creates an empty options
 * object in its constructor, and callers fill it through Options before the command runs. Execute
 * then passes only the values that were set to the formatter, together with the chart from
 * GetChart. Both apply commands report no undo support and take their display text from their
 * options.
 */
using System.Threading.Tasks;
using SpreadsheetGear.Charts;
using SpreadsheetGear.Commands;
using ChartFormatter = ChartElementRef;
using ConfirmationButtons = WorkbookControllerBase.MessageButtons;
using ConfirmationResult = MessageResult;

internal abstract partial class ChartCommand : Command
{
    internal partial class DeleteSeriesCommand : ChartCommand
    {
        internal async Task<bool> ConfirmDeleteAsync(UiJob job)
        {
            // Shows the delete-series warning with OK and Cancel buttons and waits for the answer
            // through the job.
            ConfirmationResult answer = await AsyncBridge.Await(job, ShowConfirmationWithEventAsync(job, UiUtility.DeleteSeriesWarning, ConfirmationButtons.OKCancel));
            // Any answer other than OK, Cancel included, leaves the series untouched and returns
            // false.
            if (answer != ConfirmationResult.OK)
            {
                return false;
            }
            // DeleteSeries runs through the workbook set's RunAsync and is awaited, so true is
            // returned only after it has finished.
            await AsyncBridge.Await(job, WorkbookSet.RunAsync(job, DeleteSeries));
            return true;
        }
    }

    internal class ApplyStateCommand : ChartCommand
    {
        private readonly ChartFormatter formatter;
        /// <summary>
        /// This starts empty; if callers set no orientation through Options, Execute changes
        /// nothing.
        /// </summary>
        private readonly FormatAlignment.Settings options;

        internal ApplyStateCommand(IChart chart, ChartFormatter formatter) : base(chart)
        {
            this.formatter = formatter;
            this.options = new FormatAlignment.Settings();
        }

        public override string DisplayText
        {
            get
            {
                return Options.GetDisplayName();
            }
        }

        internal FormatAlignment.Settings Options
        {
            get
            {
                return options;
            }
        }

        public override CommandUndoSupport UndoSupport
        {
            get
            {
                return CommandUndoSupport.None;
            }
        }

        protected override bool Execute()
        {
            // With no orientation set, the chart is left as it is, but the command still reports
            // success.
            if (options.IsOrientationSet())
            {
                formatter.Apply(GetChart(), options.GetOrientation());
            }
            return true;
        }
    }

    internal class ApplyLabelCommand : ChartCommand
    {
        private readonly ChartFormatter formatter;
        private readonly NumberFormatting.Options options;

        internal ApplyLabelCommand(IChart chart, ChartFormatter formatter) : base(chart)
        {
            this.formatter = formatter;
            this.options = new NumberFormatting.Options();
        }

        public override string DisplayText
        {
            get
            {
                return Options.GetDisplayName();
            }
        }

        internal NumberFormatting.Options Options
        {
            get
            {
                return options;
            }
        }

        public override CommandUndoSupport UndoSupport
        {
            get
            {
                return CommandUndoSupport.None;
            }
        }

        protected override bool Execute()
        {
            // When no format code was set, null is passed to the formatter.
            string formatCode = Options.HasFormatCode() ? Options.GetFormatCode() : null;
            // Linking counts only when the flag is both present and true; an absent flag yields
            // false.
            bool linkedToSource = Options.HasLinkedToSource() && Options.IsLinkedToSource();
            formatter.Apply(GetChart(), formatCode, linkedToSource);
            return true;
        }
    }
}
