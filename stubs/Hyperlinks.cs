// Stand-in for the workbook engine, which can't be had: hyperlink details and the cells a link covers, comments cleared,
// shown and hidden, and rich text runs of a cell, over ClosedXML.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ClosedXML.Excel;
using SpreadsheetGear;

namespace SpreadsheetGear
{
    public partial interface IRange
    {
        void ClearComments();
        void ShowComments(bool visible);
        ICharacters GetCharacters(int start, int length);
    }

    public partial interface IHyperlinks
    {
        IHyperlink Add(IRange anchor, string address, string subAddress, string screenTip, string textToDisplay);
    }

    public partial interface IHyperlink
    {
        string SubAddress { get; }
        string EmailSubject { get; }
        string ScreenTip { get; }
        string TextToDisplay { get; }
        void Delete();
    }

    // Some characters of a cell's text, with their font.
    public interface ICharacters
    {
        IFont Font { get; }
        string Text { get; set; }
        void Delete();
    }
}

public partial class RangeAdapter
{
    public sealed partial class AreaCursor
    {
        public void ClearComments()
        {
            foreach (IXLRange r in XlAreas) r.Clear(XLClearOptions.Comments);
            Touch();
        }

        // Shows or hides the shapes of the comments in the range's cells.
        public void ShowComments(bool visible)
        {
            foreach (IXLRange r in XlAreas)
                foreach (IXLCell c in r.CellsUsed(XLCellsUsedOptions.Comments)) sheet.CommentShape(c.GetComment()).Visible = visible;
        }

        public ICharacters GetCharacters(int start, int length) => new Characters(this, start, length);

        // Writing text at the start begins the cell's rich text anew; writing it at the end adds a run.
        sealed class Characters : ICharacters
        {
            readonly AreaCursor range;
            readonly int start, length;
            IXLRichString run;

            internal Characters(AreaCursor range, int start, int length) { this.range = range; this.start = start; this.length = length; }

            IEnumerable<IXLRichString> Runs()
            {
                if (run != null) { yield return run; yield break; }
                int at = 0;
                foreach (IXLRichString r in range.TopLeft.GetRichText())
                {
                    if (at < start + length && at + r.Text.Length > start) yield return r;
                    at += r.Text.Length;
                }
            }

            public IFont Font => new XlFont(() => Runs().Cast<IXLFontBase>(), range);

            public string Text
            {
                get => range.TopLeft.GetFormattedString().Substring(start, length);
                set
                {
                    IXLRichText rich = range.TopLeft.GetRichText();
                    if (start == 0) rich.ClearText();
                    else if (rich.Length != start) throw new ArgumentOutOfRangeException(nameof(start), "Text can only be written at the end of the cell's text.");
                    run = rich.AddText(value);
                    range.Touch();
                }
            }

            // The rest of the text keeps the cell's font.
            public void Delete()
            {
                range.TopLeft.Value = range.TopLeft.GetFormattedString().Remove(start, length);
                range.Touch();
            }
        }

        sealed partial class HyperlinksImpl
        {
            // A web or file address (with its place after '#'), or only a place in the workbook; the link is kept on the
            // anchor's first cell and covers the anchor's first area.
            public IHyperlink Add(IRange anchor, string address, string subAddress, string screenTip, string textToDisplay)
            {
                var cursor = (AreaCursor)anchor;
                XLHyperlink link = string.IsNullOrEmpty(address)
                    ? new XLHyperlink(subAddress ?? "", screenTip)
                    : new XLHyperlink(new Uri(string.IsNullOrEmpty(subAddress) ? address : address + "#" + subAddress, UriKind.RelativeOrAbsolute), screenTip);
                IXLCell cell = cursor.TopLeft;
                cell.SetHyperlink(LinkSpans.Set(link, cursor.First));
                if (textToDisplay != null) cell.Value = textToDisplay;
                else if (cell.IsEmpty()) cell.Value = string.IsNullOrEmpty(address) ? subAddress : address;
                cursor.Touch();
                return new HyperlinkImpl(cursor.sheet, cursor.TopLeft);
            }
        }

        sealed partial class HyperlinkImpl
        {
            XLHyperlink Link => cell.GetHyperlink();
            public string SubAddress => Link.IsExternal ? Link.ExternalAddress.IsAbsoluteUri && Link.ExternalAddress.Fragment.Length > 1 ? Link.ExternalAddress.Fragment.Substring(1) : "" : Link.InternalAddress;
            public string ScreenTip => Link.Tooltip ?? "";
            public string TextToDisplay => cell.GetFormattedString();

            public string EmailSubject
            {
                get
                {
                    string address = Address ?? "";
                    int at = address.IndexOf("?subject=", StringComparison.OrdinalIgnoreCase);
                    return address.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase) && at >= 0 ? Uri.UnescapeDataString(address.Substring(at + 9)) : "";
                }
            }

            public void Delete()
            {
                Link.Delete();
                sheet.Book.IsModified = true;
            }
        }
    }
}

// ClosedXML keeps a link on one cell; the stand-in keeps beside it how many rows and columns from that cell the link
// covers, and a copy of the link (for undo or paste) covers as many.
internal static class LinkSpans
{
    static readonly ConditionalWeakTable<XLHyperlink, Tuple<int, int>> spans = new ConditionalWeakTable<XLHyperlink, Tuple<int, int>>();

    internal static XLHyperlink Set(XLHyperlink link, CellRange area)
    {
        spans.AddOrUpdate(link, Tuple.Create(area.RowCount, area.ColumnCount));
        return link;
    }

    internal static XLHyperlink Copy(XLHyperlink from, XLHyperlink to)
    {
        if (spans.TryGetValue(from, out Tuple<int, int> span)) spans.AddOrUpdate(to, span);
        return to;
    }

    // The cells the link on this cell covers, 0-based.
    internal static CellRange Area(IXLCell cell)
    {
        int row = cell.Address.RowNumber - 1, column = cell.Address.ColumnNumber - 1;
        Tuple<int, int> span = spans.TryGetValue(cell.GetHyperlink(), out Tuple<int, int> kept) ? kept : Tuple.Create(1, 1);
        return new CellRange(row, column, row + span.Item1 - 1, column + span.Item2 - 1);
    }
}
