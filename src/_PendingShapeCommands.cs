// PLACEHOLDER: removed when ChartCommand.cs (issue 10) / ShapeRangeCommand.cs (issue 11) comes in.
using SpreadsheetGear.Commands;
using SpreadsheetGear.Shapes;

internal abstract class ShapeRangeCommand : Command
{
	internal class FormatFontCommand : ShapeRangeCommand
	{
		internal FormatFontCommand(IShapeRange shapes) { }
		public override string DisplayText => null;
		internal FontFormatting.FontChanges GetSettings() => null;
	}

	internal class FormatAlignmentCommand : ShapeRangeCommand
	{
		internal FormatAlignmentCommand(IShapeRange shapes) { }
		public override string DisplayText => null;
		internal FormatAlignment.Settings GetSettings() => null;
	}

	internal class FormatFillCommand : ShapeRangeCommand
	{
		internal FormatFillCommand(IShapeRange shapes) { }
		public override string DisplayText => null;
		internal FillFormatting.FillChanges GetSettings() => null;
	}

	internal class FormatLineCommand : ShapeRangeCommand
	{
		internal FormatLineCommand(IShapeRange shapes) { }
		public override string DisplayText => null;
		internal LineFormatting.Options GetSettings() => null;
	}
}
