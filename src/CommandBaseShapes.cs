/*
 * Wraps shape insertion on a worksheet's shape collection in workbook commands. The abstract base
 * binds a command to one IShapes and to the workbook of that collection's sheet. Each nested class
 * stores a shape kind, position and size when it is constructed, then adds the shape to that
 * collection in Execute and keeps the result in NewShape, which stays null until Execute has run.
 * The chart command also validates its data range, picks the series direction from the range's
 * shape and sets landscape page orientation. The picture command falls back to the picture's own
 * size when no positive width and height are given.
 */
using System;
using SpreadsheetGear;
using SpreadsheetGear.Shapes;
using SpreadsheetGear.Drawing;
using SpreadsheetGear.Commands;
using SpreadsheetGear.Charts;


/// <summary>
/// Base for commands that act on one IShapes; the workbook handed to Command is reached through
/// Shapes.Sheet.Workbook, so a null Shapes throws before any command state is set.
/// </summary>
internal abstract class CommandBaseShapes : Command
{
    //---------------------------------------------------------------------------------------
    //Constructor:
    internal CommandBaseShapes(IShapes Shapes)
        : base(Shapes.Sheet.Workbook)
    {
        m_Shapes = Shapes;
    }
    //---------------------------------------------------------------------------------------
    protected IShapes Shapes
    {
        get 
        { 
            return m_Shapes;
        }
    }

    //---------------------------------------------------------------------------------------
    //privates:
    IShapes m_Shapes;


    /// <summary>
    /// Adds one AutoShape of the stored type; the four stored numbers go unchanged to
    /// IShapes.AddShape as left, top, width and height.
    /// </summary>
    internal class InsertAutoShape : CommandBaseShapes
    {
        //---------------------------------------------------------------------------------------
        //Constructor:
        internal InsertAutoShape(IShapes Shapes, AutoShapeType shapeType, double left, double top, double width, double height)
            : base(Shapes)
        {
            m_shapeType = shapeType;
            m_left = left;
            m_top = top;
            m_width = width;
            m_height = height;
        }

        public override string DisplayText
        {
            get
            {
                return "Insert AutoShape";
            }
        }
        //---------------------------------------------------------------------------------------
        internal IShape NewShape
        {
            get
            {
                return m_newShape;
            }
        }
        //---------------------------------------------------------------------------------------
        //Overrides
        public override CommandUndoSupport UndoSupport
        {
            get
            {
                // Every insertion command in this file reports CommandUndoSupport.None.
                return CommandUndoSupport.None;
            }
        }
        //---------------------------------------------------------------------------------------
        protected override bool Execute()
        {
            // The returned shape is kept so the caller can read it through NewShape once the
            // command has executed.
            m_newShape = this.Shapes.AddShape(m_shapeType, m_left, m_top, m_width, m_height);
            return true;

        }
        //---------------------------------------------------------------------------------------
        //privates:
        IShape m_newShape;
        AutoShapeType m_shapeType;
        double m_left;
        double m_top;
        double m_width;
        double m_height;

    }

    /// <summary>
    /// Adds an embedded chart over a data range, then sets its type, source data and page
    /// orientation in that order on the chart the new shape holds.
    /// </summary>
    internal class CommandInsertChart : CommandBaseShapes
    {
        //---------------------------------------------------------------------------------------
        //Constructor:
        internal CommandInsertChart(IShapes Shapes, IRange dataSource, ChartType ct, double left,
            double top, double width, double height)
            : base(Shapes)
        {
            m_dataSource = dataSource;
            m_chartType = ct;
            m_left = left;
            m_top = top;
            m_width = width;
            m_height = height;
        }

        public override string DisplayText
        {
            get
            {
                return "Insert Chart";
            }
        }
        //---------------------------------------------------------------------------------------
        //overrides
        public override CommandUndoSupport UndoSupport
        {
            get
            {
                return CommandUndoSupport.None;
            }
        }
        //---------------------------------------------------------------------------------------
        internal IChart GetChart()
        {
            // Only usable after Execute; before it NewShape is null and reading Chart throws
            // NullReferenceException.
            return this.NewShape.Chart;
        }
        //---------------------------------------------------------------------------------------
        internal IShape NewShape
        {
            get
            {
                return m_newChart;
            }
        }
        //---------------------------------------------------------------------------------------
        protected override bool Execute()
        {
            // Validation runs before AddChart, so if it throws, no chart shape has been added to
            // the sheet yet.
            RangeValidator.ValidateDataSource(m_dataSource);
            this.m_newChart = this.Shapes.AddChart(m_left, m_top, m_width, m_height);
            IChart chart = this.m_newChart.Chart;
            chart.ChartType = m_chartType;
            // Series follow the longer side of the range: 10 rows by 3 columns gives
            // RowCol.Columns, while 3 by 3 or 2 by 5 gives RowCol.Rows, since a tie is not "more
            // rows".
            chart.SetSourceData(m_dataSource, m_dataSource.RowCount > m_dataSource.ColumnCount ? SpreadsheetGear.Charts.RowCol.Columns : SpreadsheetGear.Charts.RowCol.Rows);
            // Only the chart's own page setup is changed; the worksheet's page setup is left as it
            // is.
            chart.PageSetup.Orientation = SpreadsheetGear.PageOrientation.Landscape;
            return true;
        }
        //---------------------------------------------------------------------------------------
        //privates:
        IShape m_newChart;
        IRange m_dataSource;
        ChartType m_chartType;
        double m_left;
        double m_top;
        double m_width;
        double m_height;
    }

    /// <summary>
    /// Adds one form control of the stored type through IShapes.AddFormControl, with the stored box
    /// passed unchanged.
    /// </summary>
    internal class CommandInsertControl : CommandBaseShapes
    {
        //---------------------------------------------------------------------------------------
        //Constructor:
        internal CommandInsertControl(IShapes Shapes, FormControlType controlType, double left,
            double top, double width, double height)
            : base(Shapes)
        {
            m_controlType = controlType;
            m_left = left;
            m_top = top;
            m_width = width;
            m_height = height;
        }

        public override string DisplayText
        {
            get
            {
                return "Insert Control";
            }
        }
        //---------------------------------------------------------------------------------------
        internal IShape NewShape
        {
            get
            {
                return m_newControl;
            }
        }
        //---------------------------------------------------------------------------------------
        //overrides
        public override CommandUndoSupport UndoSupport
        {
            get
            {
                return CommandUndoSupport.None;
            }
        }
        //---------------------------------------------------------------------------------------
        protected override bool Execute()
        {
            m_newControl = this.Shapes.AddFormControl(m_controlType, m_left, m_top, m_width, m_height);
            return true;
        }
        //---------------------------------------------------------------------------------------
        //privates:
        IShape m_newControl;
        FormControlType m_controlType;
        double m_left;
        double m_top;
        double m_width;
        double m_height;

    }

    /// <summary>
    /// Unlike the other commands here, the four numbers are not a box size: AddLine takes them as
    /// the line's begin point (left, top) and end point (right, bottom), so a line may run in any
    /// direction.
    /// </summary>
    internal class CommandInsertLine : CommandBaseShapes
    {
        //---------------------------------------------------------------------------------------
        //Constructor:
        internal CommandInsertLine(IShapes Shapes, double left, double top, double right, double bottom)
            : base(Shapes)
        {
            m_left = left;
            m_top = top;
            m_right = right;
            m_bottom = bottom;
        }


        //Overrides:
        public override string DisplayText
        {
            get
            {
                return "Insert Line";
            }
        }
        //---------------------------------------------------------------------------------------
        internal IShape NewShape
        {
            get
            {
                return m_newLine;
            }
        }
        //---------------------------------------------------------------------------------------
        public override CommandUndoSupport UndoSupport
        {
            get
            {
                return CommandUndoSupport.None;
            }
        }
        //---------------------------------------------------------------------------------------
        protected override bool Execute()
        {
            m_newLine = this.Shapes.AddLine(m_left, m_top, m_right, m_bottom);
            return true;
        }
        //---------------------------------------------------------------------------------------
        //privates
        IShape m_newLine;
        double m_left;
        double m_top;
        double m_right;
        double m_bottom;

    }

    /// <summary>
    /// Adds a picture read from a file, either at its own size or stretched to a given box,
    /// depending on Scale.
    /// </summary>
    internal class CommandInsertPicture : CommandBaseShapes
    {
        //---------------------------------------------------------------------------------------
        //constructor
        internal CommandInsertPicture(IShapes Shapes, string filename, double left, double top) :
            this(Shapes, filename, left, top, 0, 0)
        { }

        /// <summary>
        /// The shorter overload passes 0 for width and height, which makes Scale true, so the
        /// picture is placed at left and top with its own size.
        /// </summary>
        internal CommandInsertPicture(IShapes Shapes, string filename, double left, double top, double width,
            double height)
            : base(Shapes)
        {
            m_filename = filename;
            m_left = left;
            m_top = top;
            m_width = width;
            m_height = height;
        }

        public override string DisplayText
        {
            get
            {
                return "Insert Picture";
            }
        }
        //---------------------------------------------------------------------------------------
        internal IShape NewShape
        {
            get
            {
                return m_newPicture;
            }
        }
        //---------------------------------------------------------------------------------------
        //Overrides
        public override CommandUndoSupport UndoSupport
        {
            get
            {
                return CommandUndoSupport.None;
            }
        }
        //---------------------------------------------------------------------------------------
        protected override bool Execute()
        {
            try
            {
                // With width 100 and height 0, Scale is true and the three-argument AddPicture is
                // used, so the 100 is ignored; only when both are positive is the size passed.
                if (Scale)
                    m_newPicture = this.Shapes.AddPicture(m_filename, m_left, m_top);
                else
                    m_newPicture = this.Shapes.AddPicture(m_filename, m_left, m_top, m_width, m_height);

            }
            catch (OutOfMemoryException)
            {
                // An OutOfMemoryException from AddPicture is reported to the caller as an invalid
                // image format; other exceptions pass through unchanged.
                throw new Exception("The file does not have a valid image format.");
            }
            return true;
        }
        //---------------------------------------------------------------------------------------
        //privates:
        IShape m_newPicture;
        string m_filename;
        double m_left;
        double m_top;
        double m_width;
        double m_height;

        bool Scale
        {
            get
            {
                // Zero or negative in either dimension counts as "no size given".
                return m_width <= 0 || m_height <= 0;
            }
        }
    }

    /// <summary>
    /// Adds a text box with the stored box passed unchanged to IShapes.AddTextBox; the box starts
    /// with no text set by this command.
    /// </summary>
    internal class CommandInsertTextBox : CommandBaseShapes
    {
        //---------------------------------------------------------------------------------------
        //constructor
        internal CommandInsertTextBox(IShapes Shapes, double left, double top, double width,
            double height)
            : base(Shapes)
        {
            m_left = left;
            m_top = top;
            m_width = width;
            m_height = height;
        }

        public override string DisplayText
        {
            get
            {
                return "Insert TextBox";
            }
        }
        //---------------------------------------------------------------------------------------
        internal IShape NewShape
        {
            get
            {
                return m_newTextBox;
            }
        }
        //---------------------------------------------------------------------------------------
        //overrides
        public override CommandUndoSupport UndoSupport
        {
            get
            {
                return CommandUndoSupport.None;
            }
        }
        //---------------------------------------------------------------------------------------
        protected override bool Execute()
        {
            // The new text box is kept so a caller can fill in its text through NewShape after
            // Execute.
            m_newTextBox = this.Shapes.AddTextBox(m_left, m_top, m_width, m_height);
            return true;
        }
        //---------------------------------------------------------------------------------------
        //privates
        IShape m_newTextBox;
        double m_left;
        double m_top;
        double m_width;
        double m_height;

    }
}
