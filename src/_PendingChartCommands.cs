// PLACEHOLDER: removed when ChartCommand.cs (issue 10) / ShapeRangeCommand.cs (issue 11) comes in.
using SpreadsheetGear;
using SpreadsheetGear.Charts;
using SpreadsheetGear.Commands;

internal abstract partial class ChartCommand : Command
{
	internal class ChartFontCommand : ChartCommand
	{
		internal ChartFontCommand(IChart chart, IFont font) { }
		public override string DisplayText => null;
		internal FontFormatting.FontChanges GetState() => null;
	}

	internal class ApplyStateCommand : ChartCommand
	{
		internal ApplyStateCommand(IChart chart, ChartElementRef formatter) { }
		public override string DisplayText => null;
		internal FormatAlignment.Settings Options => null;
	}

	internal class ApplyLabelCommand : ChartCommand
	{
		internal ApplyLabelCommand(IChart chart, ChartElementRef formatter) { }
		public override string DisplayText => null;
		internal NumberFormatting.Options Options => null;
	}

	internal class ChartFormatFillCommand : ChartCommand
	{
		internal ChartFormatFillCommand(IChart chart, IChartFormat chartFormat) { }
		public override string DisplayText => null;
		internal FillFormatting.FillChanges GetState() => null;
	}

	internal class ChartFormatLineCommand : ChartCommand
	{
		internal ChartFormatLineCommand(IChart chart, IChartFormat chartFormat) { }
		public override string DisplayText => null;
		internal LineFormatting.Options GetState() => null;
	}
}
