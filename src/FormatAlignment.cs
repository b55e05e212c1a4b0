/*
 * Decides which alignment options can be shown and edited for the current selection, and reads
 * each option's present value. It covers three kinds of selection: a chart text element, a cell
 * range and a shape range. Each target reaches the selection on demand through the context's
 * command manager and active validator, so its answers follow whatever is selected when it is
 * called. The base class answers "not supported" and gives centered defaults, and each target
 * overrides only what its selection has. CreateCommand hands back a command together with a
 * Settings object that records which options were set, using one flag bit per option.
 */
using ChartTextElement = ChartElementId;
using ChartTextState = ChartElementRef;
using FormatCommands = RangeCommand;
using SelectionValidator = CommandState;
using ShapeCapabilities = ShapeSelectionKind;
internal abstract partial class FormatAlignment
{
  protected FormatAlignment() { }

  internal abstract partial class Target
  {
    /// <summary>
    /// The context is the only stored state; the command manager and validator are looked up
    /// through it on every call.
    /// </summary>
    private WorkbookCloser context;

    internal Target( WorkbookCloser  context )
    {
      this.context = context;
    }
    
    [System.Runtime.CompilerServices.SpecialName] internal abstract bool IsAvailable();
    [System.Runtime.CompilerServices.SpecialName] internal abstract bool CanEdit();
    [System.Runtime.CompilerServices.SpecialName] internal abstract int GetOrientation();
    [System.Runtime.CompilerServices.SpecialName] internal abstract bool IsOrientationDefined();
    /// <summary>
    /// Implementations return the command and the Settings object it exposes as a pair, so values
    /// set on those settings travel with that command. No target here executes the command itself.
    /// </summary>
    internal abstract void CreateCommand( out SpreadsheetGear.Commands.Command  command , out FormatAlignment.Settings  settings );

    /// <summary>
    /// The virtual members default to false, or to Center for the alignments. A target that leaves
    /// an option alone therefore reports it as unsupported and not defined.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName] internal virtual bool SupportsTextAlignment() { return false; }
    [System.Runtime.CompilerServices.SpecialName] internal virtual bool GetAutoSize() { return false; }
    [System.Runtime.CompilerServices.SpecialName] internal virtual bool IsAutoSizeDefined() { return false; }
    [System.Runtime.CompilerServices.SpecialName] internal SelectionValidator GetValidator() => GetCommandManager().ActiveValidator;

    [System.Runtime.CompilerServices.SpecialName] internal SpreadsheetGear.Commands.CommandManager GetCommandManager() => GetContext().GetCommandManager();
    [System.Runtime.CompilerServices.SpecialName] internal virtual SpreadsheetGear.HAlign GetHorizontalAlignment() { return SpreadsheetGear.HAlign.Center; }
    
    [System.Runtime.CompilerServices.SpecialName] internal virtual bool IsHorizontalAlignmentDefined() { return false; }
    /// <summary>
    /// Text targets get UiUtility.TextHorizontalAlignments by default; only the range target widens
    /// this to UiUtility.HorizontalAlignments.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName] internal virtual SpreadsheetGear.HAlign[] GetAllowedHorizontalAlignments() => UiUtility.TextHorizontalAlignments;
    [System.Runtime.CompilerServices.SpecialName] internal virtual bool SupportsAutoSize() { return false; }
    [System.Runtime.CompilerServices.SpecialName] internal virtual bool GetMergeCells() { return false; }
    [System.Runtime.CompilerServices.SpecialName] internal virtual bool IsMergeCellsDefined() { return false; }
    [System.Runtime.CompilerServices.SpecialName] internal virtual bool SupportsMergeCells() { return false; }
    [System.Runtime.CompilerServices.SpecialName] internal virtual bool SupportsRotation() { return false; }
    [System.Runtime.CompilerServices.SpecialName] internal virtual bool SupportsOrientation() { return false; }
    [System.Runtime.CompilerServices.SpecialName] internal WorkbookCloser GetContext() => this.context;

    [System.Runtime.CompilerServices.SpecialName] internal virtual SpreadsheetGear.VAlign GetVerticalAlignment() { return SpreadsheetGear.VAlign.Center; }
    [System.Runtime.CompilerServices.SpecialName] internal virtual bool IsVerticalAlignmentDefined() { return false; }
    /// <summary>
    /// Not virtual, so every target offers the same vertical choices from
    /// UiUtility.VerticalAlignments.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName] internal SpreadsheetGear.VAlign[] GetAllowedVerticalAlignments() => UiUtility.VerticalAlignments;
    [System.Runtime.CompilerServices.SpecialName] internal virtual bool GetWrapText() { return false; }
    [System.Runtime.CompilerServices.SpecialName] internal virtual bool IsWrapTextDefined() { return false; }
    [System.Runtime.CompilerServices.SpecialName] internal virtual bool SupportsWrapText() { return false; }

    internal partial class ChartAlignmentTarget : FormatAlignment.Target
    {
      /// <summary>
      /// chartState identifies the chart text element the target reads from and writes to, and it
      /// is handed unchanged to the chart's ApplyStateCommand.
      /// </summary>
      internal ChartAlignmentTarget( WorkbookCloser  context , ChartTextState  chartState )
        : base( context )
      {
        this.chartState = chartState;
      }

      /// <summary>
      /// Turns an element id into a state with ChartTextState.FromId and delegates to the other
      /// constructor.
      /// </summary>
      internal ChartAlignmentTarget( WorkbookCloser  context , ChartTextElement  element )
        : this( context , ChartTextState.FromId( element ) )
      {
      }

      /// <summary>
      /// Available only when a chart is selected and the chart state reports an orientation for it,
      /// since HasOrientation returns TryGetOrientation's result.
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName] internal override bool IsAvailable() => this.HasOrientation();

      /// <summary>
      /// Unlike the range and shape targets, editing here also requires availability. A chart that
      /// may be edited but whose element has no orientation still reports false.
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName] internal override bool CanEdit() => this.GetValidator().CanEditChart() && this.IsAvailable();

      /// <summary>
      /// Each call repeats the full lookup through TryGetOrientation and discards the defined flag;
      /// with no chart selected it yields 0.
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName] internal override int GetOrientation()
      {
        int orientation;
        bool defined;
        this.TryGetOrientation( out orientation , out defined );

        return orientation;
      }

      /// <summary>
      /// Same lookup as GetOrientation but keeps only the defined flag, which is false whenever no
      /// chart is selected.
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName] internal override bool IsOrientationDefined()
      {
        int orientation;
        bool defined;
        this.TryGetOrientation( out orientation , out defined );

        return defined;
      }

      /// <summary>
      /// Rotation and orientation are claimed unconditionally, while IsAvailable covers the case of
      /// no chart or no orientation.
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName] internal override bool SupportsRotation() => true;
      [System.Runtime.CompilerServices.SpecialName] internal override bool SupportsOrientation() => true;

      /// <summary>
      /// The command is built on the chart the validator currently reports, and its Options object
      /// doubles as the returned settings.
      /// </summary>
      internal override void CreateCommand( out SpreadsheetGear.Commands.Command  command , out FormatAlignment.Settings settings )
      {
        ChartCommand.ApplyStateCommand applyCommand = new ChartCommand.ApplyStateCommand( GetChart() , chartState );
        
        command = applyCommand;
        settings = applyCommand.Options;
      }

      [System.Runtime.CompilerServices.SpecialName] private SpreadsheetGear.Charts.IChart GetChart() => GetValidator().Chart();
      [System.Runtime.CompilerServices.SpecialName] private bool IsChartSelected() => GetValidator().HasChart();
      /// <summary>
      /// Ignores both out values and keeps only whether the chart state found an orientation.
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName] private bool HasOrientation()
      {
        int orientation;
        bool defined;

        return this.TryGetOrientation( out orientation , out defined );
      }

      /// <summary>
      /// Both out values are assigned on every path, as C# requires: the chart state fills them
      /// when a chart is selected, and otherwise they are zeroed. The return value says whether the
      /// element has an orientation at all, which is separate from whether that orientation is
      /// defined.
      /// </summary>
      private bool TryGetOrientation( out int  orientation , out bool  defined )
      {
        if ( this.IsChartSelected() )
          return this.chartState.TryGetOrientation( GetChart() , out orientation , out defined );

        orientation = 0;
        defined = false;

        return false;
      }
    }

    /// <summary>
    /// Maps each alignment option onto the current cell selection. It supports every option the
    /// base class lists except auto size, which stays false.
    /// </summary>
    internal class RangeAlignmentTarget : FormatAlignment.Target
    {
      internal RangeAlignmentTarget( WorkbookCloser  context )
        : base( context )
      {
      }

      [System.Runtime.CompilerServices.SpecialName] internal override bool SupportsTextAlignment() => true;
      /// <summary>
      /// Available whenever there is a selection; editing is governed separately by CanFormatCells,
      /// not by availability.
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName] internal override bool IsAvailable() => GetValidator().HasSelection();
      [System.Runtime.CompilerServices.SpecialName] internal override bool CanEdit() => GetValidator().CanFormatCells();

      /// <summary>
      /// Each value getter has a matching *Defined getter read from the same range. A caller checks
      /// it before treating the value as one shared setting for all selected cells.
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName] internal override SpreadsheetGear.HAlign GetHorizontalAlignment() => this.GetRange().HorizontalAlignment;
      [System.Runtime.CompilerServices.SpecialName] internal override bool IsHorizontalAlignmentDefined() => this.GetRange().HorizontalAlignmentDefined;
      [System.Runtime.CompilerServices.SpecialName] internal override SpreadsheetGear.HAlign[] GetAllowedHorizontalAlignments() => UiUtility.HorizontalAlignments;
      [System.Runtime.CompilerServices.SpecialName] internal override bool GetMergeCells() => this.GetRange().MergeCells;
      [System.Runtime.CompilerServices.SpecialName] internal override bool IsMergeCellsDefined() => this.GetRange().MergeCellsDefined;
      [System.Runtime.CompilerServices.SpecialName] internal override bool SupportsMergeCells() => true;
      /// <summary>
      /// The range's Orientation is returned as is, whereas the shape target converts its text
      /// frame orientation with OrientationConverter.ToDegrees.
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName] internal override int GetOrientation() => this.GetRange().Orientation;
      [System.Runtime.CompilerServices.SpecialName] internal override bool IsOrientationDefined() => this.GetRange().OrientationDefined;
      [System.Runtime.CompilerServices.SpecialName] internal override bool SupportsOrientation() => true;
      [System.Runtime.CompilerServices.SpecialName] internal override bool SupportsRotation() => true;
      [System.Runtime.CompilerServices.SpecialName] internal override SpreadsheetGear.VAlign GetVerticalAlignment() => this.GetRange().VerticalAlignment;
      [System.Runtime.CompilerServices.SpecialName] internal override bool IsVerticalAlignmentDefined() => this.GetRange().VerticalAlignmentDefined;
      [System.Runtime.CompilerServices.SpecialName] internal override bool GetWrapText() => this.GetRange().WrapText;
      [System.Runtime.CompilerServices.SpecialName] internal override bool IsWrapTextDefined() => this.GetRange().WrapTextDefined;
      [System.Runtime.CompilerServices.SpecialName] internal override bool SupportsWrapText() => true;      
      internal override void CreateCommand( out SpreadsheetGear.Commands.Command  command , out FormatAlignment.Settings settings )
      {
        // The command wraps the current selection range, and its Logic object is what the caller
        // fills in.
        FormatCommands.AlignmentCommand alignmentCommand = new FormatCommands.AlignmentCommand( this.GetRange() );

        command = alignmentCommand;
        settings = alignmentCommand.Logic;
      }

      [System.Runtime.CompilerServices.SpecialName] private SpreadsheetGear.IRange GetRange() => GetValidator().Selection();
    }

    /// <summary>
    /// Works on the selected shape range's text frame. Merge, wrap text and rotation are not
    /// overridden here, so they keep the base value of false.
    /// </summary>
    internal class ShapeAlignmentTarget : FormatAlignment.Target
    {
      internal ShapeAlignmentTarget( WorkbookCloser  context )
        : base( context )
      {
      }

      [System.Runtime.CompilerServices.SpecialName] internal override bool SupportsTextAlignment() => true;
      [System.Runtime.CompilerServices.SpecialName] internal override bool GetAutoSize() => this.GetShapes().TextFrame.AutoSize;
      [System.Runtime.CompilerServices.SpecialName] internal override bool IsAutoSizeDefined() => this.GetShapes().TextFrame.AutoSizeDefined;
      /// <summary>
      /// Auto size applies only when shapes are selected and the range's ShapeType is TextBox. The
      /// &amp;&amp; short-circuit means GetShapes is not read when HasShapes is false.
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName] internal override bool SupportsAutoSize() => this.HasShapes() && this.GetShapes().ShapeType == SpreadsheetGear.Shapes.ShapeType.TextBox;
      /// <summary>
      /// Needs both selected shapes and the Text bit in the validator's selection kind. The bitwise
      /// test passes whenever Text is among the set bits, whatever other kind bits are also set.
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName] internal override bool IsAvailable() => GetValidator().HasShapes() && ( this.GetValidator().SelectionKind() & ShapeCapabilities.Text ) != 0;
      [System.Runtime.CompilerServices.SpecialName] internal override bool CanEdit() => GetValidator().CanEditShapes();
      [System.Runtime.CompilerServices.SpecialName] internal override SpreadsheetGear.HAlign GetHorizontalAlignment() => this.GetShapes().TextFrame.HorizontalAlignment;
      [System.Runtime.CompilerServices.SpecialName] internal override bool IsHorizontalAlignmentDefined() => this.GetShapes().TextFrame.HorizontalAlignmentDefined;
      /// <summary>
      /// The text frame orientation goes through OrientationConverter.ToDegrees, so this target's
      /// value is in degrees.
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName] internal override int GetOrientation() => OrientationConverter.ToDegrees( this.GetShapes().TextFrame.Orientation );
      [System.Runtime.CompilerServices.SpecialName] internal override bool IsOrientationDefined() => this.GetShapes().TextFrame.OrientationDefined;

      /// <summary>
      /// Orientation is offered for TextBox and DiagramText shapes only. Other shapes with text
      /// still get alignment but report no orientation support.
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName] internal override bool SupportsOrientation()
      {
        return 
          this.HasShapes() &&
          ( ( this.GetShapes().ShapeType == SpreadsheetGear.Shapes.ShapeType.TextBox ) || 
            ( this.GetShapes().ShapeType == SpreadsheetGear.Shapes.ShapeType.DiagramText ) );
      }

      [System.Runtime.CompilerServices.SpecialName] internal override SpreadsheetGear.VAlign GetVerticalAlignment() => this.GetShapes().TextFrame.VerticalAlignment;
      [System.Runtime.CompilerServices.SpecialName] internal override bool IsVerticalAlignmentDefined() => this.GetShapes().TextFrame.VerticalAlignmentDefined;

      /// <summary>
      /// The command wraps the current shape range, and GetSettings supplies the settings returned
      /// with it.
      /// </summary>
      internal override void CreateCommand( out SpreadsheetGear.Commands.Command  command , out FormatAlignment.Settings settings )
      {
        ShapeRangeCommand.FormatAlignmentCommand shapeCommand = new ShapeRangeCommand.FormatAlignmentCommand( this.GetShapes() );

        command = shapeCommand;
        settings = shapeCommand.GetSettings();
      }

      [System.Runtime.CompilerServices.SpecialName] private bool HasShapes() => GetValidator().HasShapes();
      [System.Runtime.CompilerServices.SpecialName] private SpreadsheetGear.Shapes.IShapeRange GetShapes() => GetValidator().ShapeRange();
    }
  }

  /// <summary>
  /// Records requested alignment values along with one flag bit per option. A caller can thus tell
  /// a value that was set, even to false or zero, from one left at its default.
  /// </summary>
  internal class Settings
  {
    [System.Runtime.CompilerServices.SpecialName] internal bool GetShrinkToFit() => this.shrinkToFit;

    /// <summary>
    /// Every setter follows this pattern: store the value and OR in its bit. Bits accumulate and
    /// nothing here clears them once set.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName] internal void SetShrinkToFit( bool  value )
    {
      this.shrinkToFit = value;
      this.flags |= FormatAlignment.Settings.AlignmentFlags.ShrinkToFit;
    }

    /// <summary>
    /// Tests a single bit, so the other options' bits do not affect the result.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName] internal bool IsShrinkToFitSet() => ( this.flags & FormatAlignment.Settings.AlignmentFlags.ShrinkToFit ) != 0;
    [System.Runtime.CompilerServices.SpecialName] internal string GetDisplayName() => "Format Alignment";
    [System.Runtime.CompilerServices.SpecialName] internal SpreadsheetGear.HAlign GetHorizontalAlignment() => this.horizontalAlignment;

    [System.Runtime.CompilerServices.SpecialName] internal void SetHorizontalAlignment( SpreadsheetGear.HAlign value )
    {
      this.horizontalAlignment = value;
      this.flags |= FormatAlignment.Settings.AlignmentFlags.HorizontalAlignment;
    }

    [System.Runtime.CompilerServices.SpecialName] internal bool IsHorizontalAlignmentSet() => ( this.flags & FormatAlignment.Settings.AlignmentFlags.HorizontalAlignment ) != 0;
    [System.Runtime.CompilerServices.SpecialName] internal SpreadsheetGear.VAlign GetVerticalAlignment() => this.verticalAlignment;

    [System.Runtime.CompilerServices.SpecialName] internal void SetVerticalAlignment( SpreadsheetGear.VAlign  value )
    {
      this.verticalAlignment = value;
      this.flags |= FormatAlignment.Settings.AlignmentFlags.VerticalAlignment;
    }

    [System.Runtime.CompilerServices.SpecialName] internal bool IsVerticalAlignmentSet() => ( this.flags & FormatAlignment.Settings.AlignmentFlags.VerticalAlignment ) != 0;
    [System.Runtime.CompilerServices.SpecialName] internal bool GetMerge() => this.merge;

    [System.Runtime.CompilerServices.SpecialName] internal void SetMerge( bool  value )
    {
      this.merge = value;
      this.flags |= FormatAlignment.Settings.AlignmentFlags.Merge;
    }

    /// <summary>
    /// Example: after SetMerge(false) the flags hold Merge (8), so IsMergeSet returns true while
    /// GetMerge returns false. With no call, both return false.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName] internal bool IsMergeSet() => ( this.flags & FormatAlignment.Settings.AlignmentFlags.Merge ) != 0;
    [System.Runtime.CompilerServices.SpecialName] internal int GetOrientation() => this.orientation;

    [System.Runtime.CompilerServices.SpecialName] internal void SetOrientation( int  value )
    {
      this.orientation = value;
      this.flags |= FormatAlignment.Settings.AlignmentFlags.Orientation;
    }

    [System.Runtime.CompilerServices.SpecialName] internal bool IsOrientationSet() => ( this.flags & FormatAlignment.Settings.AlignmentFlags.Orientation ) != 0;
    [System.Runtime.CompilerServices.SpecialName] internal bool GetWrapText() => this.wrapText;

    [System.Runtime.CompilerServices.SpecialName] internal void SetWrapText( bool  value )
    {
      this.wrapText = value;
      this.flags |= FormatAlignment.Settings.AlignmentFlags.WrapText;
    }

    [System.Runtime.CompilerServices.SpecialName] internal bool IsWrapTextSet() => ( this.flags & FormatAlignment.Settings.AlignmentFlags.WrapText ) != 0;
    /// <summary>
    /// Starts with no bits set, so every Is*Set method returns false until its setter runs.
    /// </summary>
    internal Settings() => this.flags = FormatAlignment.Settings.AlignmentFlags.None;
    private SpreadsheetGear.HAlign horizontalAlignment;
    private SpreadsheetGear.VAlign verticalAlignment;
    private bool wrapText;
    private bool merge;
    private bool shrinkToFit;
    private int orientation;
    private FormatAlignment.Settings.AlignmentFlags flags;

    /// <summary>
    /// Each option occupies its own power-of-two bit so several can be combined. For example,
    /// setting horizontal alignment and wrap text gives 1 | 4 = 5.
    /// </summary>
    private enum AlignmentFlags
      : int
    {
      None = 0,
      HorizontalAlignment = 1,
      VerticalAlignment = 2,
      WrapText = 4,
      Merge = 8,
      Orientation = 16, // 0x00000010
      ShrinkToFit = 32, // 0x00000020
      All = 65535, // 0x0000FFFF
    }
  }
}
