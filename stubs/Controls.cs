// Stand-in for the workbook engine, which can't be had: the control format of form controls (plain in-memory values).
using System;
using SpreadsheetGear.Shapes;

namespace SpreadsheetGear.Shapes
{
    public partial interface IShape
    {
        IControlFormat ControlFormat { get; }
    }

    public partial interface IControlFormat
    {
        string LinkedCell { get; set; }
        string ListFillRange { get; set; }
        int DropDownLines { get; set; }
        double Min { get; set; }
        double Max { get; set; }
        double SmallChange { get; set; }
        double LargeChange { get; set; }
    }
}

public sealed partial class ShapeImpl
{
    ControlShapeImpl control;

    // Only a form control has a control format.
    public IControlFormat ControlFormat => ShapeType == ShapeType.FormControl ? control ??= new ControlShapeImpl(this) : null;

    // A control's value stays within its bounds (ShapeEditing.cs).
    public sealed partial class ControlShapeImpl : IControlFormat
    {
        public string LinkedCell { get; set; }
        public string ListFillRange { get; set; }
        public int DropDownLines { get; set; } = 8;
        public double Min { get; set; }
        public double Max { get; set; } = 100;
        public double SmallChange { get; set; } = 1;
        public double LargeChange { get; set; } = 10;
    }
}
