/*
 * Supplies border formatting for two kinds of target, the selected cell range and a conditional
 * format, and applies chosen border settings to a set of borders. Each target reads its borders
 * and permissions through the context's command manager and active validator at call time.
 * CreateCommand returns a command paired with its Settings. Settings keeps line style, weight and
 * color with a flag bit each, plus a separate set of positions. ApplyTo walks the chosen positions
 * and writes only the properties whose bits are set.
 */
using BorderColor = ColorValue;
using FormatCommands = RangeCommand;
using SelectionValidator = CommandState;
internal abstract partial class FormatBorders
{
  protected FormatBorders() { }

  internal abstract class Target
  {
    private WorkbookCloser context;

    internal Target( WorkbookCloser  context )
    {
      this.context = context;
    }

    /// <summary>
    /// Inside edges are unsupported by default. Only the range target turns them on, and only when
    /// the range has more than one row or column.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName] internal virtual bool SupportsInsideHorizontal() => false;
    [System.Runtime.CompilerServices.SpecialName] internal virtual bool SupportsInsideVertical() => false;
    [System.Runtime.CompilerServices.SpecialName] internal SpreadsheetGear.IColors GetColors() => GetValidator().Colors();
    [System.Runtime.CompilerServices.SpecialName] internal SelectionValidator GetValidator() => this.GetCommandManager().ActiveValidator;
    [System.Runtime.CompilerServices.SpecialName] internal abstract bool IsAvailable();
    [System.Runtime.CompilerServices.SpecialName] internal abstract SpreadsheetGear.IBorders GetBorders();
    [System.Runtime.CompilerServices.SpecialName] internal abstract bool CanEdit();

    [System.Runtime.CompilerServices.SpecialName] internal SpreadsheetGear.Commands.CommandManager GetCommandManager() => this.GetContext().GetCommandManager();

    internal abstract void CreateCommand( out SpreadsheetGear.Commands.Command  command , out FormatBorders.Settings  settings );
    [System.Runtime.CompilerServices.SpecialName] internal WorkbookCloser GetContext() => this.context;

    /// <summary>
    /// Edits the borders of one format condition rather than those of the cells. Inside edges stay
    /// unsupported because this target keeps the base defaults.
    /// </summary>
    internal class FormatConditionBorderTarget : FormatBorders.Target
    {
      private SpreadsheetGear.IFormatCondition formatCondition;

      internal FormatConditionBorderTarget( WorkbookCloser  context , SpreadsheetGear.IFormatCondition  formatCondition )
        : base( context )
      {
        this.formatCondition = formatCondition;
      }

      [System.Runtime.CompilerServices.SpecialName] internal override SpreadsheetGear.IBorders GetBorders() => this.formatCondition.Borders;
      /// <summary>
      /// A null condition makes the target unavailable. GetBorders and CreateCommand use the
      /// condition directly, so check IsAvailable before calling them.
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName] internal override bool IsAvailable() => this.formatCondition != null;
      [System.Runtime.CompilerServices.SpecialName] internal override bool CanEdit() => GetValidator().CanFormatCells();

      internal override void CreateCommand( out SpreadsheetGear.Commands.Command  command , out FormatBorders.Settings  settings )
      {
        // The command gets both the current selection and the condition, and its Logic object
        // serves as the returned settings.
        FormatCommands.FormatConditionBordersCommand bordersCommand = new FormatCommands.FormatConditionBordersCommand( this.GetRange() , this.formatCondition );

        command = bordersCommand;
        settings = bordersCommand.Logic;
      }

      [System.Runtime.CompilerServices.SpecialName] private SpreadsheetGear.IRange GetRange() => GetValidator().Selection();
    }

    internal class RangeBorderTarget : FormatBorders.Target
    {
      internal RangeBorderTarget( WorkbookCloser  context )
        : base( context )
      {
      }

      [System.Runtime.CompilerServices.SpecialName] internal override bool IsAvailable() => this.HasRange();
      [System.Runtime.CompilerServices.SpecialName] internal override SpreadsheetGear.IBorders GetBorders() => this.GetRange().Borders;
      [System.Runtime.CompilerServices.SpecialName] internal override bool CanEdit() => GetValidator().CanFormatCells();
      /// <summary>
      /// Example: a selection of 1 row by 3 columns has RowCount 1, so this returns false, while
      /// SupportsInsideVertical returns true for its 3 columns.
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName] internal override bool SupportsInsideHorizontal() => this.HasRange() && this.GetRange().RowCount > 1;
      [System.Runtime.CompilerServices.SpecialName] internal override bool SupportsInsideVertical() => this.HasRange() && this.GetRange().ColumnCount > 1;

      internal override void CreateCommand( out SpreadsheetGear.Commands.Command  command , out FormatBorders.Settings  settings )
      {
        FormatCommands.BordersCommand bordersCommand = new FormatCommands.BordersCommand( this.GetRange() );

        command = bordersCommand;
        settings = bordersCommand.Logic;
      }

      [System.Runtime.CompilerServices.SpecialName] private bool HasRange() => GetValidator().HasSelection();
      [System.Runtime.CompilerServices.SpecialName] private SpreadsheetGear.IRange GetRange() => GetValidator().Selection();
    }
  }

  internal partial class Settings
  {
    [System.Runtime.CompilerServices.SpecialName] internal string GetDisplayName() => "Format Borders";

    /// <summary>
    /// Each position bit selects one edge, applied in the order bottom, left, right, top, inside
    /// horizontal, inside vertical. Edges whose bit is clear are left untouched, and with no
    /// position bits nothing changes.
    /// </summary>
    internal void ApplyTo( SpreadsheetGear.IBorders borders )
    {
      if ( ( this.positions & BorderPositions.Bottom ) != 0 )
        this.ApplyTo( borders[ SpreadsheetGear.BordersIndex.EdgeBottom ] );

      if ( ( this.positions & BorderPositions.Left ) != 0 )
        this.ApplyTo( borders[ SpreadsheetGear.BordersIndex.EdgeLeft ] );

      if ( ( this.positions & BorderPositions.Right ) != 0 )
        this.ApplyTo( borders[ SpreadsheetGear.BordersIndex.EdgeRight ] );

      if ( ( this.positions & BorderPositions.Top ) != 0 )
        this.ApplyTo( borders[ SpreadsheetGear.BordersIndex.EdgeTop ] );

      if ( ( this.positions & BorderPositions.InsideHorizontal ) != 0 )
        this.ApplyTo( borders[ SpreadsheetGear.BordersIndex.InsideHorizontal ] );

      if ( ( this.positions & BorderPositions.InsideVertical ) != 0 )
        this.ApplyTo( borders[ SpreadsheetGear.BordersIndex.InsideVertical ] );
    }

    /// <summary>
    /// The border must be a BorderImpl, since the cast throws InvalidCastException otherwise. The
    /// concrete type is needed for SetColor with the stored color value.
    /// </summary>
    internal void ApplyTo( SpreadsheetGear.IBorder  border ) => this.ApplyTo( ( BorderImpl ) border );

    /// <summary>
    /// Line style is applied first, and choosing None ends the method so weight and color are not
    /// written. Example: settings with LineStyle None and a weight set clear the edge's line style
    /// but leave its weight as it was.
    /// </summary>
    internal void ApplyTo( BorderImpl  border )
    {
      if ( this.IsLineStyleSet() )
      {
        ( ( SpreadsheetGear.IBorder ) border ).LineStyle = this.lineStyle;

        if ( this.lineStyle == SpreadsheetGear.LineStyle.None )
          return;
      }

      if ( this.IsWeightSet() )
        ( ( SpreadsheetGear.IBorder ) border ).Weight = this.weight;

      // Color is written through BorderImpl.SetColor with the stored value rather than through a
      // property of IBorder.
      if ( this.IsColorSet() )
        border.SetColor( this.color );
    }

    /// <summary>
    /// Each setter records its value and ORs in its bit; nothing here clears a bit once set.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName] internal void SetColor( BorderColor  value )
    {
      this.color = value;
      this.flags |= FormatBorders.Settings.BorderFlags.Color;
    }

    [System.Runtime.CompilerServices.SpecialName] internal void SetLineStyle( SpreadsheetGear.LineStyle  value )
    {
      this.lineStyle = value;
      this.flags |= FormatBorders.Settings.BorderFlags.LineStyle;
    }

    [System.Runtime.CompilerServices.SpecialName] internal void SetWeight( SpreadsheetGear.BorderWeight  value )
    {
      this.weight = value;
      this.flags |= FormatBorders.Settings.BorderFlags.Weight;
    }

    [System.Runtime.CompilerServices.SpecialName] private bool IsColorSet() => ( this.flags & FormatBorders.Settings.BorderFlags.Color ) != 0;
    [System.Runtime.CompilerServices.SpecialName] private bool IsLineStyleSet() => ( this.flags & FormatBorders.Settings.BorderFlags.LineStyle ) != 0;
    [System.Runtime.CompilerServices.SpecialName] private bool IsWeightSet() => ( this.flags & FormatBorders.Settings.BorderFlags.Weight ) != 0;
    [System.Runtime.CompilerServices.SpecialName] internal BorderPositions GetPositions() => this.positions;

    /// <summary>
    /// Positions are kept apart from flags, so setting them marks no bit. If never set, positions
    /// holds 0 and ApplyTo(IBorders) touches no edge.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName] internal void SetPositions( BorderPositions  value ) => this.positions = value;
    /// <summary>
    /// No property bits start set, so ApplyTo writes nothing to an edge until at least one setter
    /// has run.
    /// </summary>
    internal Settings() => this.flags = FormatBorders.Settings.BorderFlags.None;
    private SpreadsheetGear.LineStyle lineStyle;
    private SpreadsheetGear.BorderWeight weight;
    private BorderPositions positions;
    private FormatBorders.Settings.BorderFlags flags;

    /// <summary>
    /// One bit per property, so any mix can be tracked. For example, setting line style and weight
    /// gives 2 | 4 = 6.
    /// </summary>
    private enum BorderFlags : int
    {
      None = 0,
      Color = 1,
      LineStyle = 2,
      Weight = 4,
      All = 255, // 0x000000FF
    }
  }
}
