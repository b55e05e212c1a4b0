// Stand-in for the workbook engine, which can't be had: the workbook's color palette and the validation alert styles.
using System.Linq;
using ClosedXML.Excel;

namespace SpreadsheetGear
{
    public interface IColors
    {
        int Count { get; }
        int this[int index] { get; set; }
    }

    public enum ValidationAlertStyle { Stop, Warning, Information }

    public partial interface IValidation
    {
        string ErrorTitle { get; set; }
        string ErrorMessage { get; set; }
        ValidationAlertStyle AlertStyle { get; }
    }
}

// The 56 palette colors (ClosedXML's indexed colors 8..63) as ARGB, each changeable per workbook.
internal sealed class ColorsImpl : SpreadsheetGear.IColors
{
    readonly int[] colors = Enumerable.Range(8, 56).Select(i => XLColor.FromIndex(i).Color.ToArgb()).ToArray();
    public int Count => colors.Length;
    public int this[int index] { get => colors[index]; set => colors[index] = value; }
}
