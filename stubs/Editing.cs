// Stand-in for the workbook engine, which can't be had: what cell and shape text editing asks of it. The reference
// parser (A1 references, whose dollar signs it keeps; R1C1 text is not parsed here), whether a cell holds a formula,
// the merge area, the window's formula display, a shape's fill, line and runs of text, and the shape of a cell's
// comment, whose text is the comment's (plain in-memory objects over ClosedXML).
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ClosedXML.Excel;
using SpreadsheetGear;
using SpreadsheetGear.Shapes;

namespace SpreadsheetGear
{
    public readonly partial struct Color
    {
        public byte A => (byte)((uint)argb >> 24);
    }

    public partial interface IRange
    {
        IRange MergeArea { get; }
        int IndentLevel { get; }
    }

    public partial interface IWorksheet
    {
        IWorkbookSet WorkbookSet { get; }
    }

    public partial interface IComment
    {
        // The comment as a shape of the Comment type; its text is the comment's.
        IShape Shape { get; }
    }
}

namespace SpreadsheetGear.Shapes
{
    public partial interface IShape
    {
        IFillFormat Fill { get; }
        ILineFormat Line { get; }
    }
}

// A cell of a parsed reference, with the dollar signs of its row and its column.
public sealed class CellReference
{
    public CellReference(bool rowIsAbsolute, bool columnIsAbsolute)
    {
        RowIsAbsolute = rowIsAbsolute;
        ColumnIsAbsolute = columnIsAbsolute;
    }

    public bool RowIsAbsolute { get; }
    public bool ColumnIsAbsolute { get; }
}

// A block of a sheet's cells as a reference names it, or as a selection gives it (then its cells are relative).
public sealed class SheetRange
{
    public SheetRange(CellRange area, CellReference reference)
    {
        Area = area;
        Reference = reference;
    }

    public SheetRange(CellRange area) : this(area, new CellReference(false, false)) { }

    public CellRange Area { get; }

    // The first cell of the block.
    public CellReference Reference { get; }
}

// The text a reference is parsed from.
public sealed class RangeParseInfo
{
    public RangeParseInfo(string text) { Text = text; }
    public string Text { get; }
}

// Parses one reference to a block of cells: "A1", "$A$1" or, where a range is allowed, "A1:$B$2".
public sealed class SheetRangeParser
{
    static readonly Regex FirstCell = new Regex(@"^(\$?)[A-Za-z]{1,3}(\$?)\d", RegexOptions.CultureInvariant);
    readonly WorkbookSetImpl.CultureInfoAdapter convention;
    readonly RangeParseInfo info;

    public SheetRangeParser(WorkbookSetImpl.CultureInfoAdapter convention, RangeParseInfo info)
    {
        this.convention = convention;
        this.info = info;
    }

    // row and column are the cell that relative R1C1 references count from; only A1 text is parsed, and a union
    // (areas joined by the list separator) is no single block.
    public bool TryParse(int row, int column, out SheetRange range, ReferenceStyle style, bool allowRange, bool allowNames)
    {
        range = null;
        string text = info.Text.Trim();
        if (style != ReferenceStyle.A1 || text.IndexOf(convention.GetListSeparator()) >= 0 || (!allowRange && text.Contains(':')))
            return false;
        CellRange area = References.ParseArea(text);
        Match first = FirstCell.Match(text);
        if (area == null || !first.Success)
            return false;
        range = new SheetRange(area, new CellReference(first.Groups[2].Value == "$", first.Groups[1].Value == "$"));
        return true;
    }
}

public partial class WorkbookSetImpl
{
    // How references are written in the set: its list separator joins the areas of a union.
    public CultureInfoAdapter RangeConvention => GetCulture();
}

public sealed partial class CellRange
{
    public int Row => GetRow1();
    public int Column => GetColumn1();
    public void SetFirstRow(int row) => Set(row, GetColumn1(), GetRow2(), GetColumn2());
    public void SetLastRow(int row) => Set(GetRow1(), GetColumn1(), row, GetColumn2());
    public void SetFirstColumn(int column) => Set(GetRow1(), column, GetRow2(), GetColumn2());
    public void SetLastColumn(int column) => Set(GetRow1(), GetColumn1(), GetRow2(), column);
}

public partial class RangeAdapter
{
    public sealed partial class AreaCursor
    {
        // The merged block that holds the first cell, or that cell alone.
        public IRange MergeArea => sheet.Cursor(ToArea(TopLeft.MergedRange() ?? TopLeft.AsRange()));

        public int IndentLevel => TopLeft.Style.Alignment.Indent;

        sealed partial class CommentImpl
        {
            readonly RangeAdapter sheet;
            internal CommentImpl(RangeAdapter sheet, IXLComment comment) : this(comment) { this.sheet = sheet; }
            public IShape Shape => sheet.CommentShape(comment);
        }
    }

    public IWorkbookSet WorkbookSet => Set;

    readonly Dictionary<IXLComment, ShapeImpl> commentShapes = new Dictionary<IXLComment, ShapeImpl>();

    // One shape for each comment, outside the sheet's own shapes; what is written to its text is written to the comment.
    internal ShapeImpl CommentShape(IXLComment comment)
    {
        if (!commentShapes.TryGetValue(comment, out ShapeImpl shape))
        {
            shape = new ShapeImpl((ShapesImpl)Shapes, "Comment " + (commentShapes.Count + 1));
            shape.Text.Runs.Add(new ShapeImpl.TextRun(comment.Text, shape.Text.Font.Clone()));
            shape.Text.Changed = text =>
            {
                comment.ClearText();
                if (text.Length > 0) comment.AddText(text);
                ((StreamingWorkbook)Workbook).IsModified = true;
            };
            commentShapes[comment] = shape;
        }
        return shape;
    }

    public partial class WorksheetWindowInfo
    {
        public bool DisplayFormulas { get; set; }
    }
}

public sealed partial class ShapeImpl
{
    public IFillFormat Fill => new ShapeRangeImpl(new[] { this }).Fill;
    public ILineFormat Line => new ShapeRangeImpl(new[] { this }).Line;

    internal sealed partial class TextFrameImpl
    {
        // Told the whole text after each change, where the text is kept elsewhere as well.
        internal System.Action<string> Changed;
    }
}

// The characters of a shape's text as runs, each with its font.
internal sealed partial class ShapeCharacters
{
    internal RichRun.RichText GetRuns() => new RichRun.RichText(shapes[0].Text.Runs.Select(r => new RichRun
    {
        Text = r.Text, Name = r.Font.Name, Size = r.Font.Size, Bold = r.Font.Bold, Italic = r.Font.Italic,
        Strikethrough = r.Font.Strikethrough, Underline = r.Font.Underline, Color = r.Font.Color,
    }));
}
