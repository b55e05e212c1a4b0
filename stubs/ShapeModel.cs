// Stand-in for the workbook engine, which can't be had: what the shape commands change on shapes (plain in-memory
// objects): flips, placement, printing, aspect lock, AutoShape type, the position and size of a range, the drawing
// order, deleting, and the rich text of a shape's text frame (runs of text, each with its font).
using System;
using System.Collections.Generic;
using System.Linq;
using SpreadsheetGear;
using SpreadsheetGear.Shapes;

namespace SpreadsheetGear.Shapes
{
    public enum Placement { Move, MoveAndSize, FreeFloating }

    public partial interface IShape
    {
        bool HorizontalFlip { get; set; }
        bool VerticalFlip { get; set; }
    }

    public partial interface IShapeRange
    {
        AutoShapeType AutoShapeType { get; set; }
        Placement Placement { get; set; }
        bool PrintObject { get; set; }
        bool LockAspectRatio { get; set; }
        double Left { get; set; }
        double Top { get; set; }
        double Width { get; set; }
        double Height { get; set; }
        void Delete();
        void BringForward();
        void BringToFront();
        void SendBackward();
        void SendToBack();
    }

    public partial interface ITextFrame
    {
        bool LockText { get; set; }
        ICharacters GetCharacters(int start, int length);
    }
}

public sealed partial class ShapeImpl
{
    public bool HorizontalFlip { get; set; }
    public bool VerticalFlip { get; set; }
    internal AutoShapeType AutoShapeType;
    internal Placement Placement = Placement.MoveAndSize;
    internal bool PrintObject = true;
    internal bool LockAspectRatio;

    // The shapes the shape is ordered among: its group's, or its sheet's (back to front).
    internal List<ShapeImpl> Siblings => Parent != null ? Parent.Children : Owner.List;

    internal sealed class TextRun
    {
        internal string Text;
        internal PlainFont Font;
        internal TextRun(string text, PlainFont font) { Text = text; Font = font; }
    }

    // The frame's font is the font of its new text, and all its font while it has none.
    internal sealed partial class TextFrameImpl
    {
        internal bool LockText = true;

        internal string Text => string.Concat(Runs.Select(r => r.Text));

        // Splits the run that holds the character at 'at' so that a run starts there; gives that run's index.
        int SplitAt(int at)
        {
            int pos = 0;
            for (int i = 0; i < Runs.Count; pos += Runs[i++].Text.Length)
            {
                if (pos == at) return i;
                if (at > pos + Runs[i].Text.Length - 1) continue;
                Runs.Insert(i + 1, new TextRun(Runs[i].Text.Substring(at - pos), Runs[i].Font.Clone()));
                Runs[i].Text = Runs[i].Text.Substring(0, at - pos);
                return i + 1;
            }
            return Runs.Count;
        }

        // The runs of 'length' characters from 'start' (all from there when length is negative), split from the rest.
        List<TextRun> Slice(int start, int length, out int first)
        {
            first = SplitAt(start);
            int end = length < 0 ? Runs.Count : SplitAt(start + length);
            return Runs.GetRange(first, end - first);
        }

        internal IEnumerable<PlainFont> Fonts(int start, int length)
        {
            IEnumerable<PlainFont> fonts = Slice(start, length, out _).Select(r => r.Font);
            return start == 0 && length < 0 ? fonts.Append(Font) : fonts;
        }

        // The new text takes the font of the first character it replaces, else of the one before it.
        internal void Replace(int start, int length, string text)
        {
            List<TextRun> old = Slice(start, length, out int first);
            PlainFont font = old.Count > 0 ? old[0].Font : first > 0 ? Runs[first - 1].Font : Font;
            Runs.RemoveRange(first, old.Count);
            if (!string.IsNullOrEmpty(text)) Runs.Insert(first, new TextRun(text, font.Clone()));
            Changed?.Invoke(Text);
        }
    }
}

public sealed partial class ShapeRangeImpl
{
    // Sets each shape, in the given order, and tells of the change.
    void Set(Action<ShapeImpl> set, ShapeChangeKind kind, IEnumerable<ShapeImpl> order = null)
    {
        foreach (ShapeImpl s in (order ?? shapes).ToList()) set(s);
        ((StreamingWorkbook)Sheet.Workbook).IsModified = true;
        ((SheetImpl)Sheet).Raise(ChangeEventArgs.ForShapes(kind, new ShapeList(shapes.ToArray()), shapes[0].GetCellAnchor()));
    }

    public AutoShapeType AutoShapeType { get => shapes[0].AutoShapeType; set => Set(s => s.AutoShapeType = value, ShapeChangeKind.Formatted); }
    public Placement Placement { get => shapes[0].Placement; set => Set(s => s.Placement = value, ShapeChangeKind.Anchored); }
    public bool PrintObject { get => shapes[0].PrintObject; set => Set(s => s.PrintObject = value, ShapeChangeKind.Formatted); }
    public bool LockAspectRatio { get => shapes[0].LockAspectRatio; set => Set(s => s.LockAspectRatio = value, ShapeChangeKind.Formatted); }
    public double Left { get => shapes[0].Left; set => Set(s => s.Left = value, ShapeChangeKind.Moved); }
    public double Top { get => shapes[0].Top; set => Set(s => s.Top = value, ShapeChangeKind.Moved); }

    // With the aspect ratio locked, the other side keeps its proportion.
    public double Width
    {
        get => shapes[0].Width;
        set => Set(s => { if (s.LockAspectRatio && s.Width > 0) s.Height *= value / s.Width; s.Width = value; }, ShapeChangeKind.Resized);
    }

    public double Height
    {
        get => shapes[0].Height;
        set => Set(s => { if (s.LockAspectRatio && s.Height > 0) s.Width *= value / s.Height; s.Height = value; }, ShapeChangeKind.Resized);
    }

    public void Delete() => Set(s => s.Siblings.Remove(s), ShapeChangeKind.Removed);

    // Forward, the frontmost shape steps first, each past the next shape that is not in the range; backward, the
    // backmost first.
    public void BringForward() => Step(1);
    public void SendBackward() => Step(-1);

    void Step(int by) => Set(s =>
    {
        List<ShapeImpl> list = s.Siblings;
        int at = list.IndexOf(s), to = at + by;
        if (to < 0 || to >= list.Count || shapes.Contains(list[to])) return;
        list[at] = list[to];
        list[to] = s;
    }, ShapeChangeKind.Ordered, shapes.OrderByDescending(s => by * s.Siblings.IndexOf(s)));

    public void BringToFront() => Set(s => { s.Siblings.Remove(s); s.Siblings.Add(s); }, ShapeChangeKind.Ordered, shapes.OrderBy(s => s.Siblings.IndexOf(s)));
    public void SendToBack() => Set(s => { s.Siblings.Remove(s); s.Siblings.Insert(0, s); }, ShapeChangeKind.Ordered, shapes.OrderByDescending(s => s.Siblings.IndexOf(s)));
}

internal sealed partial class TextFrameRange
{
    public bool LockText { get => First.LockText; set { foreach (ShapeImpl s in shapes) s.Text.LockText = value; } }
    public ICharacters GetCharacters(int start, int length) => new ShapeCharacters(shapes, start, length);
}

// Characters of the text of shapes (all from start when length is negative): read from the first shape, written to all.
internal sealed partial class ShapeCharacters : ICharacters
{
    readonly List<ShapeImpl> shapes;
    readonly int start, length;

    internal ShapeCharacters(List<ShapeImpl> shapes, int start, int length) { this.shapes = shapes; this.start = start; this.length = length; }

    public IFont Font => new RunFont(() => shapes.SelectMany(s => s.Text.Fonts(start, length)).ToList());

    public string Text
    {
        get => length < 0 ? shapes[0].Text.Text.Substring(start) : shapes[0].Text.Text.Substring(start, length);
        set { foreach (ShapeImpl s in shapes) s.Text.Replace(start, length, value); }
    }

    public void Delete() => Text = null;
}

// The fonts of runs of text, found anew at each use: read from the first, written to all.
internal sealed class RunFont : FontImplBase, IFont
{
    readonly Func<List<PlainFont>> fonts;

    internal RunFont(Func<List<PlainFont>> fonts) { this.fonts = fonts; }

    PlainFont First => fonts()[0];
    void Set(Action<PlainFont> set) => fonts().ForEach(set);

    public bool Bold { get => First.Bold; set => Set(f => f.Bold = value); }
    public bool Italic { get => First.Italic; set => Set(f => f.Italic = value); }
    public double Size { get => First.Size; set => Set(f => f.Size = value); }
    public string Name { get => First.Name; set => Set(f => f.Name = value); }
    public bool Strikethrough { get => First.Strikethrough; set => Set(f => f.Strikethrough = value); }
    public bool Superscript { get => First.Superscript; set => Set(f => f.Superscript = value); }
    public bool Subscript { get => First.Subscript; set => Set(f => f.Subscript = value); }
    public UnderlineStyle Underline { get => First.Underline; set => Set(f => f.Underline = value); }
    public int Color { get => First.Color; set => Set(f => f.Color = value); }
}
