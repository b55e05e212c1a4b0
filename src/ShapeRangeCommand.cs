using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Base class for SpreadsheetGear shape command classes.
/// </summary>
internal abstract class ShapeRangeCommand : SpreadsheetGear.Commands.Command
{
    private SpreadsheetGear.Shapes.IShapeRange targetShapes;

    #region Constructor

    /// <summary>
    /// Create a new command for the given shapes.
    /// </summary>
    /// <param name="shapes">Shapes to be used with command.</param>
    internal ShapeRangeCommand(SpreadsheetGear.Shapes.IShapeRange shapes)
        : base(shapes.Sheet.Workbook)
    {
        this.targetShapes = shapes;
    }

    #endregion

    #region Protected Properties

    /// <summary>
    /// Get the ActiveValidator for the command
    /// </summary>
    [global::System.Runtime.CompilerServices.SpecialName]
    protected CommandState GetValidator()
    {
        // The validator is looked up on each call rather than stored, so it always reflects
        // whichever validator is active at that moment.
        return CommandManager.ActiveValidator;
    }

    /// <summary>
    /// Get the shapes associated with this command.
    /// </summary>
    [global::System.Runtime.CompilerServices.SpecialName]
    protected SpreadsheetGear.Shapes.IShapeRange GetShapes()
    {
        return this.targetShapes;
    }
    #endregion

    #region ClearShapesCommand class

    /// <summary>
    /// Deletes the whole shape range in one call.
    /// </summary>
    internal class ClearShapesCommand : ShapeRangeCommand
    {
        #region Constructor

        internal ClearShapesCommand(SpreadsheetGear.Shapes.IShapeRange shapes)
            : base(shapes)
        {
        }

        #endregion

        #region Command overrides

        /// <summary>
        /// Display name for command. Used for Undo/Redo menuitems.
        /// </summary>
        public override string DisplayText
        {
            get { return "Clear"; }
        }

        /// <summary>
        /// Undo support for command. Specify Ignore for commands that
        /// handle their own Undo data or whose execution does not alter data
        /// that necessitates the ExecutionStarting and ExecutionCompleted events.
        /// </summary>
        public override SpreadsheetGear.Commands.CommandUndoSupport UndoSupport
        {
            // None means the framework records undo data around execution, unlike the Ignore
            // commands on single shapes.
            get { return SpreadsheetGear.Commands.CommandUndoSupport.None; }
        }

        #endregion

        protected override bool Execute()
        {
            this.DeleteShapes();
            return true;
        }

        private void DeleteShapes()
        {
            base.GetShapes().Delete();
        }


    }
    #endregion

    #region DuplicateShapesCommand class

    internal class DuplicateShapesCommand : ShapeRangeCommand
    {
        #region Constructor

        internal DuplicateShapesCommand(SpreadsheetGear.Shapes.IShapeRange shapes)
            : base(shapes)
        {
        }

        #endregion

        #region Command overrides

        /// <summary>
        /// Display name for command. Used for Undo/Redo menuitems.
        /// </summary>
        public override string DisplayText
        {
            get { return "Duplicate"; }
        }

        /// <summary>
        /// Undo support for command. Specify Ignore for commands that
        /// handle their own Undo data or whose execution does not alter data
        /// that necessitates the ExecutionStarting and ExecutionCompleted events.
        /// </summary>
        public override SpreadsheetGear.Commands.CommandUndoSupport UndoSupport
        {
            get { return SpreadsheetGear.Commands.CommandUndoSupport.None; }
        }

        protected override bool Execute()
        {
            return true;
        }

        #endregion
    }
    #endregion

    #region FormatAlignmentCommand class

    internal class FormatAlignmentCommand : ShapeRangeCommand
    {
        #region Constructor

        internal FormatAlignmentCommand(SpreadsheetGear.Shapes.IShapeRange shapes)
            : base(shapes)
        {
            // The settings object starts fresh for each command, and callers fill it in through
            // GetSettings before execution.
            this.alignmentSettings = new FormatAlignment.Settings();
        }

        #endregion

        #region Command overrides

        /// <summary>
        /// Display name for command. Used for Undo/Redo menuitems.
        /// </summary>
        public override string DisplayText
        {
            // The undo/redo label comes from the settings, so it can differ depending on which
            // alignment values were chosen.
            get { return this.GetSettings().GetDisplayName(); }
        }

        /// <summary>
        /// Alignment settings applied by the command.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        internal FormatAlignment.Settings GetSettings()
        {
            return this.alignmentSettings;
        }

        /// <summary>
        /// Undo support for command. Specify Ignore for commands that
        /// handle their own Undo data or whose execution does not alter data
        /// that necessitates the ExecutionStarting and ExecutionCompleted events.
        /// </summary>
        public override SpreadsheetGear.Commands.CommandUndoSupport UndoSupport
        {
            get { return SpreadsheetGear.Commands.CommandUndoSupport.None; }
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        protected override bool Execute()
        {
            // Each text frame property is written only when the caller marked it as set, so
            // alignment values the user did not touch keep their current values on every shape.
            if (this.GetSettings().IsHorizontalAlignmentSet())
            {
                this.GetShapes().TextFrame.HorizontalAlignment = this.GetSettings().GetHorizontalAlignment();
            }
            if (this.GetSettings().IsVerticalAlignmentSet())
            {
                this.GetShapes().TextFrame.VerticalAlignment = this.GetSettings().GetVerticalAlignment();
            }
            if (this.GetSettings().IsOrientationSet())
            {
                // The stored orientation value is converted before it is assigned to the text
                // frame's Orientation.
                this.GetShapes().TextFrame.Orientation = OrientationConverter.FromDegrees(this.GetSettings().GetOrientation());
            }
            if (this.GetSettings().IsShrinkToFitSet())
            {
                // The shrink-to-fit choice is written to AutoSize on the range's text frame.
                this.GetShapes().TextFrame.AutoSize = this.GetSettings().GetShrinkToFit();
            }
            return true;
        }

        #endregion

        #region Private

        private FormatAlignment.Settings alignmentSettings;

        #endregion
    }
    #endregion

    #region FormatAutoShapeCommand class

    /// <summary>
    /// Changes the AutoShape type of every shape in the range, but only once SetAutoShapeType has
    /// been called.
    /// </summary>
    internal class FormatAutoShapeCommand : ShapeRangeCommand
    {


        #region Constructor

        internal FormatAutoShapeCommand(SpreadsheetGear.Shapes.IShapeRange shapes)
            : base(shapes)
        {
            // No flag is set at first, so a command that is executed without a chosen type leaves
            // the shapes unchanged.
            this.flags = AutoShapeFlags.None;
        }

        #endregion

        #region Command overrides

        /// <summary>
        /// Display name for command. Used for Undo/Redo menuitems.
        /// </summary>
        public override string DisplayText
        {
            get { return "Format AutoShape"; }
        }

        /// <summary>
        /// Undo support for command. Specify Ignore for commands that
        /// handle their own Undo data or whose execution does not alter data
        /// that necessitates the ExecutionStarting and ExecutionCompleted events.
        /// </summary>
        public override SpreadsheetGear.Commands.CommandUndoSupport UndoSupport
        {
            get { return SpreadsheetGear.Commands.CommandUndoSupport.None; }
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        protected override bool Execute()
        {
            // Without the flag the autoShapeType field still holds its default value, and the flag
            // is what keeps that default from being written to the shapes.
            if (this.HasAutoShapeType())
            {
                this.GetShapes().AutoShapeType = this.autoShapeType;
            }

            return true;
        }
        #endregion

        #region Private
        [global::System.Runtime.CompilerServices.SpecialName]
        internal void SetAutoShapeType(SpreadsheetGear.Shapes.AutoShapeType value)
        {
            this.autoShapeType = value;
            // Setting the flag with OR keeps any other flags. Calling the setter again only
            // replaces the stored value.
            this.flags |= AutoShapeFlags.ShapeType;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        private bool HasAutoShapeType()
        {
            return (this.flags & AutoShapeFlags.ShapeType) != AutoShapeFlags.None;
        }

        private SpreadsheetGear.Shapes.AutoShapeType autoShapeType;

        private AutoShapeFlags flags;

        #endregion

        #region AutoShapeFlags

        [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32", Justification = "<Pending>")]
        private enum AutoShapeFlags : int
        {
            /// <summary>
            /// The shape type has not been set
            /// </summary>
            None = 0x0,

            /// <summary>
            /// The shape type has been set
            /// </summary>
            ShapeType = 0x1,

            /// <summary>
            /// All covers bits 0 to 7, a wider range than the flags that are defined.
            /// </summary>
            All = 255

        }
        #endregion


    }
    #endregion

    #region FormatControlCommand class

    [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "<Pending>")]
    internal class FormatControlCommand : ShapeRangeCommand
    {


        #region Constructor

        internal FormatControlCommand(SpreadsheetGear.Shapes.IShapeRange shapes)
            : base(shapes)
        {
            this.flags = ControlFlags.None;
        }

        #endregion

        #region Command overrides

        /// <summary>
        /// Display name for command. Used for Undo/Redo menuitems.
        /// </summary>
        public override string DisplayText
        {
            get { return "Format Control"; }
        }

        /// <summary>
        /// Undo support for command. Specify Ignore for commands that
        /// handle their own Undo data or whose execution does not alter data
        /// that necessitates the ExecutionStarting and ExecutionCompleted events.
        /// </summary>
        public override SpreadsheetGear.Commands.CommandUndoSupport UndoSupport
        {
            get { return SpreadsheetGear.Commands.CommandUndoSupport.None; }
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        protected override bool Execute()
        {
            // Control settings are applied through each shape's own ControlFormat, one shape at a
            // time, rather than on the whole range at once.
            for (int i = 0; i < this.GetShapes().Count; i++)
            {
                SpreadsheetGear.Shapes.IControlFormat controlFormat = this.GetShapes()[i].ControlFormat;
                // Every property is guarded by its flag, so an unset field such as min, which
                // would hold 0, never overwrites a shape's existing value.
                if (this.HasLinkedCell())
                {
                    controlFormat.LinkedCell = this.linkedCell;
                }

                if (this.HasListFillRange())
                {
                    controlFormat.ListFillRange = this.listFillRange;
                }

                if (this.HasDropDownLines())
                {
                    controlFormat.DropDownLines = this.dropDownLines;
                }

                // Min, Max, SmallChange, LargeChange and Value are written in this order with no
                // checks on their values here, so any rule on how they relate is left to
                // ControlFormat.
                if (this.HasMin())
                {
                    controlFormat.Min = this.min;
                }

                if (this.HasMax())
                {
                    controlFormat.Max = this.max;
                }

                if (this.HasSmallChange())
                {
                    controlFormat.SmallChange = this.smallChange;
                }

                if (this.HasLargeChange())
                {
                    controlFormat.LargeChange = this.largeChange;
                }

                if (this.HasValue())
                {
                    // Value is written after Min and Max, so a new value is assigned only once any
                    // new bounds are already in place.
                    controlFormat.Value = this.controlValue;
                }
            }
            return true;
        }

        #endregion

        #region Private
        [global::System.Runtime.CompilerServices.SpecialName]
        internal void SetDropDownLines(int value)
        {
            // Each setter stores its value and ORs in its own bit. The bits are independent, so
            // setters can be called in any order and any number of times.
            this.dropDownLines = value;
            this.flags |= ControlFlags.DropDownLines;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        internal void SetLinkedCell(string value)
        {
            this.linkedCell = value;
            this.flags |= ControlFlags.LinkedCell;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        internal void SetListFillRange(string value)
        {
            this.listFillRange = value;
            this.flags |= ControlFlags.ListFillRange;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        internal void SetMin(double value)
        {
            this.min = value;
            this.flags |= ControlFlags.Min;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        internal void SetMax(double value)
        {
            this.max = value;
            this.flags |= ControlFlags.Max;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        internal void SetSmallChange(double value)
        {
            this.smallChange = value;
            this.flags |= ControlFlags.SmallChange;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        internal void SetLargeChange(double value)
        {
            this.largeChange = value;
            this.flags |= ControlFlags.LargeChange;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        internal void SetValue(double value)
        {
            this.controlValue = value;
            this.flags |= ControlFlags.Value;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        private bool HasDropDownLines()
        {
            return (this.flags & ControlFlags.DropDownLines) != ControlFlags.None;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        private bool HasLinkedCell()
        {
            return (this.flags & ControlFlags.LinkedCell) != ControlFlags.None;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        private bool HasListFillRange()
        {
            return (this.flags & ControlFlags.ListFillRange) != ControlFlags.None;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        private bool HasMin()
        {
            return (this.flags & ControlFlags.Min) != ControlFlags.None;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        private bool HasMax()
        {
            return (this.flags & ControlFlags.Max) != ControlFlags.None;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        private bool HasSmallChange()
        {
            return (this.flags & ControlFlags.SmallChange) != ControlFlags.None;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        private bool HasLargeChange()
        {
            return (this.flags & ControlFlags.LargeChange) != ControlFlags.None;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        private bool HasValue()
        {
            return (this.flags & ControlFlags.Value) != ControlFlags.None;
        }

        private string linkedCell;

        private string listFillRange;

        private int dropDownLines;

        private double min;

        private double max;

        private double smallChange;

        private double largeChange;

        private double controlValue;

        private ControlFlags flags;

        #endregion

        #region ControlFormatFlags

        [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32", Justification = "<Pending>")]
        private enum ControlFlags : int
        {
            None = 0x0,

            LinkedCell = 0x1,

            ListFillRange = 0x2,

            DropDownLines = 0x4,

            Min = 0x8,

            Max = 0x10,

            SmallChange = 0x20,

            LargeChange = 0x40,

            Value = 0x80,

            All = 255

        }
        #endregion


    }
    #endregion

    #region FormatFillCommand class

    /// <summary>
    /// Applies fill settings to the range's Fill. Which parts are changed is decided by the
    /// settings object.
    /// </summary>
    internal class FormatFillCommand : ShapeRangeCommand
    {
        #region Constructor

        internal FormatFillCommand(SpreadsheetGear.Shapes.IShapeRange shapes)
            : base(shapes)
        {
            this.fillSettings = new FillFormatting.FillChanges();
        }

        #endregion

        #region Command overrides

        /// <summary>
        /// Display name for command. Used for Undo/Redo menuitems.
        /// </summary>
        public override string DisplayText
        {
            // The undo/redo label comes from the fill settings' description.
            get { return this.GetSettings().Description(); }
        }

        /// <summary>
        /// Fill settings applied by the command.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        internal FillFormatting.FillChanges GetSettings()
        {
            return this.fillSettings;
        }

        /// <summary>
        /// Undo support for command. Specify Ignore for commands that
        /// handle their own Undo data or whose execution does not alter data
        /// that necessitates the ExecutionStarting and ExecutionCompleted events.
        /// </summary>
        public override SpreadsheetGear.Commands.CommandUndoSupport UndoSupport
        {
            get { return SpreadsheetGear.Commands.CommandUndoSupport.None; }
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        protected override bool Execute()
        {
            // The settings object writes its values onto the range's fill object.
            this.GetSettings().ApplyTo(this.GetShapes().Fill);
            return true;
        }

        #endregion

        #region Private
        private FillFormatting.FillChanges fillSettings;

        #endregion
    }
    #endregion

    #region FormatFontCommand class

    internal class FormatFontCommand : ShapeRangeCommand
    {
        #region Constructor

        internal FormatFontCommand(SpreadsheetGear.Shapes.IShapeRange shapes)
            : base(shapes)
        {
            // Applies font settings to the font of all characters in the range's text frame.
            this.fontSettings = new FontFormatting.FontChanges();
        }

        #endregion

        #region Command overrides

        /// <summary>
        /// Display name for command. Used for Undo/Redo menuitems.
        /// </summary>
        public override string DisplayText
        {
            get { return this.GetSettings().Description(); }
        }

        /// <summary>
        /// Font settings applied by the command.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        internal FontFormatting.FontChanges GetSettings()
        {
            return this.fontSettings;
        }

        /// <summary>
        /// Undo support for command. Specify Ignore for commands that
        /// handle their own Undo data or whose execution does not alter data
        /// that necessitates the ExecutionStarting and ExecutionCompleted events.
        /// </summary>
        public override SpreadsheetGear.Commands.CommandUndoSupport UndoSupport
        {
            get { return SpreadsheetGear.Commands.CommandUndoSupport.None; }
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        protected override bool Execute()
        {
            // The font is reached through TextFrame.Characters, so the settings cover the whole
            // text of each shape in the range.
            this.GetSettings().ApplyTo(this.GetShapes().TextFrame.Characters.Font);
            return true;
        }

        #endregion

        #region Private
        private FontFormatting.FontChanges fontSettings;

        #endregion
    }
    #endregion

    #region FormatLineCommand class

    internal class FormatLineCommand : ShapeRangeCommand
    {
        #region Constructor

        internal FormatLineCommand(SpreadsheetGear.Shapes.IShapeRange shapes)
            : base(shapes)
        {
            // Applies line settings to the range's Line through its settings object.
            this.lineSettings = new LineFormatting.Options();
        }

        #endregion

        #region Command overrides

        /// <summary>
        /// Display name for command. Used for Undo/Redo menuitems.
        /// </summary>
        public override string DisplayText
        {
            get { return this.GetSettings().GetDisplayName(); }
        }

        /// <summary>
        /// Line settings applied by the command.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        internal LineFormatting.Options GetSettings()
        {
            return this.lineSettings;
        }

        /// <summary>
        /// Undo support for command. Specify Ignore for commands that
        /// handle their own Undo data or whose execution does not alter data
        /// that necessitates the ExecutionStarting and ExecutionCompleted events.
        /// </summary>
        public override SpreadsheetGear.Commands.CommandUndoSupport UndoSupport
        {
            get { return SpreadsheetGear.Commands.CommandUndoSupport.None; }
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        protected override bool Execute()
        {
            this.GetSettings().ApplyTo(this.GetShapes().Line);
            return true;
        }

        #endregion

        #region Private
        private LineFormatting.Options lineSettings;

        #endregion
    }
    #endregion

    #region FormatShapeCommand class

    /// <summary>
    /// Sets placement and print-object options on the range. Only the values marked as set are
    /// written.
    /// </summary>
    internal class FormatShapeCommand : ShapeRangeCommand
    {
        #region Constructor

        internal FormatShapeCommand(SpreadsheetGear.Shapes.IShapeRange shapes)
            : base(shapes)
        {
            this.flags = PlacementFlags.None;
        }

        #endregion

        #region Command overrides

        /// <summary>
        /// Display name for command. Used for Undo/Redo menuitems.
        /// </summary>
        public override string DisplayText
        {
            get { return "Format Shape"; }
        }

        /// <summary>
        /// Undo support for command. Specify Ignore for commands that
        /// handle their own Undo data or whose execution does not alter data
        /// that necessitates the ExecutionStarting and ExecutionCompleted events.
        /// </summary>
        public override SpreadsheetGear.Commands.CommandUndoSupport UndoSupport
        {
            get { return SpreadsheetGear.Commands.CommandUndoSupport.None; }
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        protected override bool Execute()
        {
            // Placement and PrintObject are independent, each guarded by its own flag, so either
            // one can change without the other.
            if (this.HasPlacement())
            {
                this.GetShapes().Placement = this.placement;
            }
            if (this.HasPrintObject())
            {
                this.GetShapes().PrintObject = this.printObject;
            }

            return true;
        }
        #endregion

        #region Private
        [global::System.Runtime.CompilerServices.SpecialName]
        internal void SetPlacement(SpreadsheetGear.Shapes.Placement value)
        {
            this.placement = value;
            this.flags |= PlacementFlags.Placement;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        internal void SetPrintObject(bool value)
        {
            this.printObject = value;
            this.flags |= PlacementFlags.PrintObject;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        private bool HasPlacement()
        {
            return (this.flags & PlacementFlags.Placement) != PlacementFlags.None;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        private bool HasPrintObject()
        {
            return (this.flags & PlacementFlags.PrintObject) != PlacementFlags.None;
        }

        private SpreadsheetGear.Shapes.Placement placement;

        private bool printObject;

        private PlacementFlags flags;

        #endregion

        #region ShapeFlags

        [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32", Justification = "<Pending>")]
        private enum PlacementFlags : int
        {
            None = 0x0,

            Placement = 0x1,

            PrintObject = 0x2,

            All = 255

        }
        #endregion


    }
    #endregion

    #region FormatProtectionCommand class

    /// <summary>
    /// Sets the shape lock and text lock on the range. Only the values marked as set are written.
    /// </summary>
    internal class FormatProtectionCommand : ShapeRangeCommand
    {


        #region Constructor

        internal FormatProtectionCommand(SpreadsheetGear.Shapes.IShapeRange shapes)
            : base(shapes)
        {
            this.flags = ProtectionFlags.None;
        }

        #endregion

        #region Command overrides

        /// <summary>
        /// Display name for command. Used for Undo/Redo menuitems.
        /// </summary>
        public override string DisplayText
        {
            get { return "Format Protection"; }
        }

        /// <summary>
        /// Undo support for command. Specify Ignore for commands that
        /// handle their own Undo data or whose execution does not alter data
        /// that necessitates the ExecutionStarting and ExecutionCompleted events.
        /// </summary>
        public override SpreadsheetGear.Commands.CommandUndoSupport UndoSupport
        {
            get { return SpreadsheetGear.Commands.CommandUndoSupport.None; }
        }
        /// <summary>
        /// Execute the command.
        /// </summary>
        protected override bool Execute()
        {
            if (this.HasLocked())
            {
                this.GetShapes().Locked = this.locked;
            }

            // LockText is set through the text frame, while Locked is set on the range itself.
            if (this.HasLockText())
            {
                this.GetShapes().TextFrame.LockText = this.lockText;
            }

            return true;
        }

        #endregion

        #region Private
        [global::System.Runtime.CompilerServices.SpecialName]
        internal void SetLocked(bool value)
        {
            this.locked = value;
            this.flags |= ProtectionFlags.Locked;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        internal void SetLockText(bool value)
        {
            this.lockText = value;
            this.flags |= ProtectionFlags.LockText;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        private bool HasLocked()
        {
            return (this.flags & ProtectionFlags.Locked) != ProtectionFlags.None;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        private bool HasLockText()
        {
            return (this.flags & ProtectionFlags.LockText) != ProtectionFlags.None;
        }

        private bool locked;

        private bool lockText;

        private ProtectionFlags flags;

        #endregion

        #region ShapeProtectionFlags

        [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32", Justification = "<Pending>")]
        private enum ProtectionFlags : int
        {
            None = 0x0,

            Locked = 0x1,

            LockText = 0x2,

            All = 255

        }
        #endregion


    }
    #endregion


    #region FormatSizeCommand class

    /// <summary>
    /// Applies flip, aspect-ratio lock, position, size and crop to the range. Only values marked as
    /// set are written, in a fixed order.
    /// </summary>
    internal class FormatSizeCommand : ShapeRangeCommand
    {
        #region Constructor

        internal FormatSizeCommand(SpreadsheetGear.Shapes.IShapeRange shapes)
            : base(shapes)
        {
            this.sizeFlags = SizeFlags.None;
        }

        #endregion

        #region Command overrides

        /// <summary>
        /// Display name for command. Used for Undo/Redo menuitems.
        /// </summary>
        public override string DisplayText
        {
            get { return "Format Size"; }
        }

        /// <summary>
        /// Undo support for command. Specify Ignore for commands that
        /// handle their own Undo data or whose execution does not alter data
        /// that necessitates the ExecutionStarting and ExecutionCompleted events.
        /// </summary>
        public override SpreadsheetGear.Commands.CommandUndoSupport UndoSupport
        {
            get { return SpreadsheetGear.Commands.CommandUndoSupport.None; }
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        protected override bool Execute()
        {
            // Flips are set one shape at a time rather than on the range as a whole.
            if (this.HasHorizontalFlip())
            {
                for (int i = 0; i < this.GetShapes().Count; i++)
                {
                    this.GetShapes()[i].HorizontalFlip = this.horizontalFlip;
                }
            }

            if (this.HasVerticalFlip())
            {
                for (int i = 0; i < this.GetShapes().Count; i++)
                {
                    this.GetShapes()[i].VerticalFlip = this.verticalFlip;
                }
            }

            // The aspect-ratio lock is applied before Left, Top, Width and Height, so any new lock
            // state is in place when the size is written.
            if (this.HasLockAspectRatio())
            {
                this.GetShapes().LockAspectRatio = this.lockAspectRatio;
            }

            // Left and Top are written before Width and Height, so the position is set first and
            // the size changes follow from it.
            if (this.HasLeft())
            {
                this.GetShapes().Left = this.left;
            }

            if (this.HasTop())
            {
                this.GetShapes().Top = this.top;
            }

            if (this.HasWidth())
            {
                this.GetShapes().Width = this.width;
            }

            if (this.HasHeight())
            {
                this.GetShapes().Height = this.height;
            }
            // Crop values are applied only when the range holds exactly one shape and that shape
            // has a picture format. In all other cases the crop flags have no effect.
            if (this.GetShapes().Count == 1)
            {
                SpreadsheetGear.Shapes.IPictureFormat pf = this.GetShapes()[0].PictureFormat;
                // A shape without a picture format skips every crop setting and leaves the rest of
                // the command unaffected.
                if (pf != null)
                {
                    if (this.HasCropTop())
                    {
                        pf.CropTop = this.cropTop;
                    }

                    if (this.HasCropBottom())
                    {
                        pf.CropBottom = this.cropBottom;
                    }

                    if (this.HasCropLeft())
                    {
                        pf.CropLeft = this.cropLeft;
                    }

                    if (this.HasCropRight())
                    {
                        pf.CropRight = this.cropRight;
                    }

                    // This flag calls a method on the concrete picture-format type, so the cast
                    // requires the picture format to be that implementation.
                    if (this.HasUnusedFlag())
                    {
                        ((ShapeHelpers.PictureFormatImpl)pf).Reset();
                    }
                }
            }
            return true;
        }
        #endregion

        #region Private
        [global::System.Runtime.CompilerServices.SpecialName]
        internal void SetHorizontalFlip(bool value)
        {
            this.horizontalFlip = value;
            this.sizeFlags |= SizeFlags.HorizontalFlip;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        internal void SetVerticalFlip(bool value)
        {
            this.verticalFlip = value;
            this.sizeFlags |= SizeFlags.VerticalFlip;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        internal void SetHeight(double value)
        {
            this.height = value;
            this.sizeFlags |= SizeFlags.Height;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        internal void SetLeft(double value)
        {
            this.left = value;
            this.sizeFlags |= SizeFlags.Left;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        internal void SetLockAspectRatio(bool value)
        {
            this.lockAspectRatio = value;
            this.sizeFlags |= SizeFlags.LockAspectRatio;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        internal void SetTop(double value)
        {
            this.top = value;
            this.sizeFlags |= SizeFlags.Top;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        internal void SetWidth(double value)
        {
            this.width = value;
            this.sizeFlags |= SizeFlags.Width;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        private bool HasHorizontalFlip()
        {
            return (this.sizeFlags & SizeFlags.HorizontalFlip) != SizeFlags.None;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        private bool HasVerticalFlip()
        {
            return (this.sizeFlags & SizeFlags.VerticalFlip) != SizeFlags.None;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        private bool HasHeight()
        {
            return (this.sizeFlags & SizeFlags.Height) != SizeFlags.None;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        private bool HasLeft()
        {
            return (this.sizeFlags & SizeFlags.Left) != SizeFlags.None;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        private bool HasLockAspectRatio()
        {
            return (this.sizeFlags & SizeFlags.LockAspectRatio) != SizeFlags.None;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        private bool HasTop()
        {
            return (this.sizeFlags & SizeFlags.Top) != SizeFlags.None;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        private bool HasWidth()
        {
            return (this.sizeFlags & SizeFlags.Width) != SizeFlags.None;
        }

        /// <summary>
        /// The crop setters follow the same store-value-and-set-bit pattern as the size setters.
        /// Their values are used only under the single-picture rule in Execute.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        internal void SetCropTop(double value)
        {
            this.cropTop = value;
            this.sizeFlags |= SizeFlags.CropTop;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        private bool HasCropTop()
        {
            return (this.sizeFlags & SizeFlags.CropTop) != SizeFlags.None;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        internal void SetCropBottom(double value)
        {
            this.cropBottom = value;
            this.sizeFlags |= SizeFlags.CropBottom;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        private bool HasCropBottom()
        {
            return (this.sizeFlags & SizeFlags.CropBottom) != SizeFlags.None;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        internal void SetCropLeft(double value)
        {
            this.cropLeft = value;
            this.sizeFlags |= SizeFlags.CropLeft;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        private bool HasCropLeft()
        {
            return (this.sizeFlags & SizeFlags.CropLeft) != SizeFlags.None;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        internal void SetCropRight(double value)
        {
            this.cropRight = value;
            this.sizeFlags |= SizeFlags.CropRight;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        private bool HasCropRight()
        {
            return (this.sizeFlags & SizeFlags.CropRight) != SizeFlags.None;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        internal void SetUnusedFlag(bool value)
        {
            this.unusedFlag = value;
            this.sizeFlags |= SizeFlags.Unused;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        private bool HasUnusedFlag()
        {
            return (this.sizeFlags & SizeFlags.Unused) != SizeFlags.None;
        }

        private double left;

        private double top;

        private double width;

        private double height;

        private double cropTop;

        private double cropBottom;

        private double cropLeft;

        private double cropRight;

        private bool unusedFlag;

        private bool horizontalFlip;

        private bool verticalFlip;

        private bool lockAspectRatio;

        private SizeFlags sizeFlags;

        #endregion

        #region SizeFlags

        [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32", Justification = "<Pending>")]
        private enum SizeFlags : int
        {
            None = 0x00000,

            HorizontalFlip = 0x00001,

            VerticalFlip = 0x00002,

            LockAspectRatio = 0x00004,

            Left = 0x00008,

            Top = 0x00010,

            Width = 0x00020,

            Height = 0x00040,

            CropLeft = 0x00080,

            CropTop = 0x00100,

            CropRight = 0x00200,

            CropBottom = 0x00400,

            Unused = 0x00800,

            All = 0x0FFFF

        }
        #endregion


    }
    #endregion

    #region GroupShapesCommand class

    /// <summary>
    /// Groups the shapes of the range. The group that is created is kept so callers can read it
    /// through GetGroup.
    /// </summary>
    internal class GroupShapesCommand : ShapeRangeCommand
    {
        #region Constructor

        internal GroupShapesCommand(SpreadsheetGear.Shapes.IShapeRange shapes)
            : base(shapes)
        {
        }

        #endregion

        #region Command overrides

        /// <summary>
        /// Display name for command. Used for Undo/Redo menuitems.
        /// </summary>
        public override string DisplayText
        {
            get { return "Group"; }
        }

        /// <summary>
        /// Undo support for command. Specify Ignore for commands that
        /// handle their own Undo data or whose execution does not alter data
        /// that necessitates the ExecutionStarting and ExecutionCompleted events.
        /// </summary>
        public override SpreadsheetGear.Commands.CommandUndoSupport UndoSupport
        {
            get { return SpreadsheetGear.Commands.CommandUndoSupport.None; }
        }

        /// <summary>
        /// The group created by the command.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        internal SpreadsheetGear.Shapes.IShape GetGroup()
        {
            // This returns null until the group has been created.
            return this.group;
        }

        protected override bool Execute()
        {
            this.GroupShapes();
            return true;
        }

        private SpreadsheetGear.Shapes.IShape GroupShapes()
        {
            // The new group is stored and returned in the same step, so GetGroup then gives the
            // same shape that this call returned.
            return this.group = this.GetShapes().Group();
        }

        #endregion

        #region Private

        private SpreadsheetGear.Shapes.IShape group;

        #endregion


    }
    #endregion

    #region UngroupShapesCommand class

    /// <summary>
    /// Ungroups the range. The shapes that result are kept so callers can read them through
    /// GetUngrouped.
    /// </summary>
    internal class ShapeRangeLookupCommand : ShapeRangeCommand
    {
        #region Constructor

        internal ShapeRangeLookupCommand(SpreadsheetGear.Shapes.IShapeRange shapes)
            : base(shapes)
        {
        }

        #endregion

        #region Command overrides

        /// <summary>
        /// Display name for command. Used for Undo/Redo menuitems.
        /// </summary>
        public override string DisplayText
        {
            get { return "Ungroup"; }
        }

        /// <summary>
        /// Undo support for command. Specify Ignore for commands that
        /// handle their own Undo data or whose execution does not alter data
        /// that necessitates the ExecutionStarting and ExecutionCompleted events.
        /// </summary>
        public override SpreadsheetGear.Commands.CommandUndoSupport UndoSupport
        {
            get { return SpreadsheetGear.Commands.CommandUndoSupport.None; }
        }

        /// <summary>
        /// The shapes produced by ungrouping.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        internal SpreadsheetGear.Shapes.IShapeRange GetUngrouped()
        {
            // This returns null until the ungrouping has happened.
            return this.ungrouped;
        }

        protected override bool Execute()
        {
            this.UngroupShapes();
            return true;
        }

        private SpreadsheetGear.Shapes.IShapeRange UngroupShapes()
        {
            return this.ungrouped = this.GetShapes().Ungroup();
        }

        #endregion

        #region Private

        private SpreadsheetGear.Shapes.IShapeRange ungrouped;

        #endregion


    }
    #endregion

    #region ShapeZOrderCommand class

    /// <summary>
    /// Moves the range one step forward in the drawing order, as its Bring Forward label shows.
    /// </summary>
    internal class ApplyShapeActionCommand : ShapeRangeCommand
    {
        #region Constructor

        internal ApplyShapeActionCommand(SpreadsheetGear.Shapes.IShapeRange shapes)
            : base(shapes)
        {
        }

        #endregion

        #region Command overrides

        /// <summary>
        /// Display name for command. Used for Undo/Redo menuitems.
        /// </summary>
        public override string DisplayText
        {
            get { return "Bring Forward"; }
        }

        /// <summary>
        /// Undo support for command. Specify Ignore for commands that
        /// handle their own Undo data or whose execution does not alter data
        /// that necessitates the ExecutionStarting and ExecutionCompleted events.
        /// </summary>
        public override SpreadsheetGear.Commands.CommandUndoSupport UndoSupport
        {
            get { return SpreadsheetGear.Commands.CommandUndoSupport.None; }
        }

        #endregion


        protected override bool Execute()
        {
            this.BringShapesForward();
            return true;
        }

        private void BringShapesForward()
        {
            this.GetShapes().BringForward();
        }
    }
    #endregion

    #region BringToFrontCommand class

    /// <summary>
    /// Moves the range to the front of the drawing order.
    /// </summary>
    internal class BringToFrontCommand : ShapeRangeCommand
    {
        #region Constructor

        internal BringToFrontCommand(SpreadsheetGear.Shapes.IShapeRange shapes)
            : base(shapes)
        {
        }

        #endregion

        #region Command overrides

        /// <summary>
        /// Display name for command. Used for Undo/Redo menuitems.
        /// </summary>
        public override string DisplayText
        {
            get { return "Bring to Front"; }
        }

        /// <summary>
        /// Undo support for command. Specify Ignore for commands that
        /// handle their own Undo data or whose execution does not alter data
        /// that necessitates the ExecutionStarting and ExecutionCompleted events.
        /// </summary>
        public override SpreadsheetGear.Commands.CommandUndoSupport UndoSupport
        {
            get { return SpreadsheetGear.Commands.CommandUndoSupport.None; }
        }

        #endregion


        protected override bool Execute()
        {
            this.BringShapesToFront();
            return true;
        }

        private void BringShapesToFront()
        {
            this.GetShapes().BringToFront();
        }
    }
    #endregion

    #region SendBackwardCommand class

    /// <summary>
    /// Moves the range one step back in the drawing order.
    /// </summary>
    internal class SendBackwardCommand : ShapeRangeCommand
    {
        #region Constructor

        internal SendBackwardCommand(SpreadsheetGear.Shapes.IShapeRange shapes)
            : base(shapes)
        {
        }

        #endregion

        #region Command overrides

        /// <summary>
        /// Display name for command. Used for Undo/Redo menuitems.
        /// </summary>
        public override string DisplayText
        {
            get { return "Send Backward"; }
        }

        /// <summary>
        /// Undo support for command. Specify Ignore for commands that
        /// handle their own Undo data or whose execution does not alter data
        /// that necessitates the ExecutionStarting and ExecutionCompleted events.
        /// </summary>
        public override SpreadsheetGear.Commands.CommandUndoSupport UndoSupport
        {
            get { return SpreadsheetGear.Commands.CommandUndoSupport.None; }
        }
        #endregion


        protected override bool Execute()
        {
            this.SendShapesBackward();
            return true;
        }

        private void SendShapesBackward()
        {
            this.GetShapes().SendBackward();
        }
    }
    #endregion

    #region SendToBackCommand class

    /// <summary>
    /// Moves the range to the back of the drawing order.
    /// </summary>
    internal class SendToBackCommand : ShapeRangeCommand
    {
        #region Constructor

        internal SendToBackCommand(SpreadsheetGear.Shapes.IShapeRange shapes)
            : base(shapes)
        {
        }

        #endregion

        #region Command overrides

        /// <summary>
        /// Display name for command. Used for Undo/Redo menuitems.
        /// </summary>
        public override string DisplayText
        {
            get { return "Send to Back"; }
        }

        /// <summary>
        /// Undo support for command. Specify Ignore for commands that
        /// handle their own Undo data or whose execution does not alter data
        /// that necessitates the ExecutionStarting and ExecutionCompleted events.
        /// </summary>
        public override SpreadsheetGear.Commands.CommandUndoSupport UndoSupport
        {
            get { return SpreadsheetGear.Commands.CommandUndoSupport.None; }
        }

        #endregion


        protected override bool Execute()
        {
            this.SendShapesToBack();
            return true;
        }

        private void SendShapesToBack()
        {
            this.GetShapes().SendToBack();
        }
    }
    #endregion

}
