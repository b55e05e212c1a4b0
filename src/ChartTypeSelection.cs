/*
 * Describes where a chart type choice reads its current value and how it becomes a command, for
 * either a whole chart or a single series. Both concrete targets reach the workbook through the
 * context passed to their constructor. The command manager and its active validator are looked up
 * through that context on every call, not stored. The chart target reads and writes the chart the
 * validator reports. The series target walks from its series to the owning chart and passes both
 * to the command.
 */
using ChartCommands = ChartCommand;
using SelectionValidator = CommandState;
internal abstract class ChartTypeSelection
{
  protected ChartTypeSelection() { }

  internal abstract class Target
  {
    private WorkbookCloser context;

    internal Target( WorkbookCloser  context )
    {
      this.context = context;
    }

    [System.Runtime.CompilerServices.SpecialName] internal SelectionValidator GetValidator() => GetCommandManager().ActiveValidator;
    [System.Runtime.CompilerServices.SpecialName] internal abstract SpreadsheetGear.Charts.ChartType GetChartType();
    [System.Runtime.CompilerServices.SpecialName] internal SpreadsheetGear.Commands.CommandManager GetCommandManager() => this.GetContext().GetCommandManager();
    [System.Runtime.CompilerServices.SpecialName] internal abstract string GetDisplayName();
    internal abstract SpreadsheetGear.Commands.Command CreateCommand( SpreadsheetGear.Charts.ChartType  chartType );
    [System.Runtime.CompilerServices.SpecialName] internal WorkbookCloser GetContext() => this.context;

    internal class ChartTypeOfChartTarget : ChartTypeSelection.Target
    {
      internal ChartTypeOfChartTarget( WorkbookCloser  context )
        : base( context )
      {
      }

      /// <summary>
      /// With no chart reported by the validator it falls back to ChartType.Line instead of reading
      /// a chart, so a caller still gets a value to display.
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName] internal override SpreadsheetGear.Charts.ChartType GetChartType() => !( this.HasChart() ) ? SpreadsheetGear.Charts.ChartType.Line : GetChart().ChartType;
      [System.Runtime.CompilerServices.SpecialName] internal override string GetDisplayName() => "Chart type";
      internal override SpreadsheetGear.Commands.Command CreateCommand( SpreadsheetGear.Charts.ChartType  chartType ) => new ChartCommands.ChartTypeCommand( GetChart() , chartType );
      [System.Runtime.CompilerServices.SpecialName] private SpreadsheetGear.Charts.IChart GetChart() => GetValidator().Chart();
      [System.Runtime.CompilerServices.SpecialName] private bool HasChart() => GetValidator().HasChart();
    }

    internal class SeriesChartTypeTarget : ChartTypeSelection.Target
    {
      private SpreadsheetGear.Charts.ISeries series;

      internal SeriesChartTypeTarget( WorkbookCloser  context , SpreadsheetGear.Charts.ISeries  series )
        : base( context )
      {
        this.series = series;
      }

      /// <summary>
      /// Reads the type from the series itself, not from the chart the validator reports.
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName] internal override SpreadsheetGear.Charts.ChartType GetChartType() => this.series.ChartType;
      [System.Runtime.CompilerServices.SpecialName] internal override string GetDisplayName() => "Series chart type";

      internal override SpreadsheetGear.Commands.Command CreateCommand( SpreadsheetGear.Charts.ChartType  chartType )
      {
        // The command is built on the chart that owns the series, and SetSeries then attaches the
        // series so the command carries both.
        ChartCommands.ChartTypeCommand command = new ChartCommands.ChartTypeCommand( GetChart() , chartType );
        command.SetSeries( this.series );

        return command;
      }

      [System.Runtime.CompilerServices.SpecialName] private SpreadsheetGear.Charts.IChart GetChart() => GetChartGroup().Chart;
      [System.Runtime.CompilerServices.SpecialName] private SpreadsheetGear.Charts.IChartGroup GetChartGroup() => GetChartGroupImpl();
      [System.Runtime.CompilerServices.SpecialName] private ChartGroupImpl GetChartGroupImpl() => this.GetSeriesImpl().GetChartGroupImpl();
      /// <summary>
      /// The series must be a SeriesImpl, because the cast throws InvalidCastException for any
      /// other ISeries. The chain through GetChartGroupImpl is how the owning chart is found from
      /// the series alone.
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName] private SeriesImpl GetSeriesImpl() => ( SeriesImpl ) this.series;
    }
  }
}
