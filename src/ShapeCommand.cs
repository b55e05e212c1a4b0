using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Base class for SpreadsheetGear shape command classes.
/// </summary>
[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "<Pending>")]
internal abstract class ShapeCommand : SpreadsheetGear.Commands.Command
{
    /// <summary>
    /// The single shape that every nested command of this class acts on, fixed at construction.
    /// </summary>
    private SpreadsheetGear.Shapes.IShape shape;

    #region Constructor

    /// <summary>
    /// Create a new command for the given shape.
    /// </summary>
    /// <param name="shape">Shape to be used with command.</param>
    internal ShapeCommand(SpreadsheetGear.Shapes.IShape shape)
        : base(shape.Sheet.Workbook)
    {
        this.shape = shape;
    }

    #endregion

    #region Protected Properties

    /// <summary>
    /// Get the shape associated with this command.
    /// </summary>
    [global::System.Runtime.CompilerServices.SpecialName]
    protected SpreadsheetGear.Shapes.IShape GetShape()
    {
        return shape;
    }

    #endregion

    #region SetShapeTextCommand<LinkData> class
    /// <summary>
    /// SetTextCommand command class for changing text using one event
    /// for one undo/redo command</summary>
    internal class ShapeTextCommand : ShapeCommand
    {

        #region Constructor

        /// <summary>
        /// The text format argument is stored but Execute reads only the shape text and its runs.
        /// </summary>
        internal ShapeTextCommand(SpreadsheetGear.Shapes.IShape shape, EditSession shapeText, ChangeKind textFormat)
            : base(shape)
        {
            this.shapeText = shapeText;
            this.textFormat = textFormat;
        }

        #endregion

        #region Command overrides

        /// <summary>
        /// Display name for command. Used for Undo/Redo menuitems.
        /// </summary>
        public override string DisplayText
        {
            get
            {
                return "Shape Entry";
            }
        }

        /// <summary>
        /// Undo support for command. Specify Ignore for commands that
        /// handle their own Undo data or whose execution does not alter data
        /// that necessitates the ExecutionStarting and ExecutionCompleted events.
        /// </summary>
        public override SpreadsheetGear.Commands.CommandUndoSupport UndoSupport
        {
            // Ignore means the command framework does not record undo data around this command,
            // and any undo handling has to happen elsewhere.
            get { return SpreadsheetGear.Commands.CommandUndoSupport.Ignore; }
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        protected override bool Execute()
        {
            // Runs are read before the plain text is written so that each run can be placed at a
            // running character offset once the frame holds the full text.
            RichRun.RichText runs = this.GetShapeText().Runs();
            string text = this.GetShapeText().Text();
            // A null or empty text clears the frame's characters rather than setting an empty
            // string, so no stale text remains after the edit.
            if ((text != null ? text.Length : 0) > 0)
            {
                this.GetTextFrame().Characters.Text = text;
            }
            else
            {
                this.GetTextFrame().Characters.Delete();
            }

            // Character offset of the next run within the frame. It moves forward only by the
            // length of each non-empty run, so for runs "ab", "", "cde" the ranges are (0,2) and
            // (2,3).
            int start = 0;
            for (int i = 0; i < runs.RichRunCount; i++)
            {
                RichRun textData = runs.GetRichRun(i);
                string ttext = textData.Text;
                int len = (ttext == null) ? 0 : ttext.Length;

                // Empty or null runs are skipped without advancing the offset, which keeps later
                // runs aligned with the text written above.
                if (len > 0)
                {
                    // The font is taken from the same character range before the run text is
                    // written, so the formatting lands on exactly the characters of this run.
                    SpreadsheetGear.ICharacters c = this.GetTextFrame().GetCharacters(start, len);
                    SpreadsheetGear.IFont f = c.Font;
                    c.Text = ttext;

                    f.Bold = textData.Bold;
                    f.Italic = textData.Italic;
                    f.Name = textData.Name;
                    f.Size = textData.Size;
                    f.Strikethrough = textData.Strikethrough;
                    f.Underline = textData.Underline;
                    f.Color = textData.Color;

                    // The offset advances only after a run is written, so a run's length must
                    // match its slice of the full text or later runs will be formatted at shifted
                    // positions.
                    start += len;
                }
            }
            return true;
        }

        #endregion

        [global::System.Runtime.CompilerServices.SpecialName]
        private SpreadsheetGear.Shapes.ITextFrame GetTextFrame()
        {
            return base.GetShape().TextFrame;
        }

        [global::System.Runtime.CompilerServices.SpecialName]
        private EditSession GetShapeText()
        {
            return this.shapeText;
        }

        #region Private

        private EditSession shapeText;
        private ChangeKind textFormat;

        #endregion

    }
    #endregion

    #region RenameCommand class

    /// <summary>
    /// Renames one shape. The name is applied as given, with no check here for empty or duplicate
    /// names.
    /// </summary>
    internal class RenameShapeCommand : ShapeCommand
    {
        #region Constructor

        internal RenameShapeCommand(SpreadsheetGear.Shapes.IShape shape, string newName)
            : base(shape)
        {
            this.newName = newName;
        }

        #endregion

        #region Command overrides

        /// <summary>
        /// Display name for command. Used for Undo/Redo menuitems.
        /// </summary>
        public override string DisplayText
        {
            get { return "Rename Shape"; }
        }

        /// <summary>
        /// Undo support for command. Specify Ignore for commands that
        /// handle their own Undo data or whose execution does not alter data
        /// that necessitates the ExecutionStarting and ExecutionCompleted events.
        /// </summary>
        public override SpreadsheetGear.Commands.CommandUndoSupport UndoSupport
        {
            // Ignore means the framework records no undo data for the rename.
            get { return SpreadsheetGear.Commands.CommandUndoSupport.Ignore; }
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        protected override bool Execute()
        {
            GetShape().Name = newName;
            return true;
        }

        #endregion

        #region Private

        private string newName;

        #endregion
    }
    #endregion
}
