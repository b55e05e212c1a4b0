// Stand-in for the workbook engine, which can't be had: the workbook's color palette and cell validation.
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

    public interface IValidation
    {
        string ErrorTitle { get; }
        string ErrorMessage { get; }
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

// A cell's data validation rule.
internal sealed class ValidationImpl : SpreadsheetGear.IValidation
{
    readonly IXLDataValidation rule;
    internal ValidationImpl(IXLDataValidation rule) { this.rule = rule; }
    public string ErrorTitle => rule.ErrorTitle ?? "";
    public string ErrorMessage => rule.ErrorMessage ?? "";
    public SpreadsheetGear.ValidationAlertStyle AlertStyle =>
        rule.ErrorStyle == XLErrorStyle.Warning ? SpreadsheetGear.ValidationAlertStyle.Warning :
        rule.ErrorStyle == XLErrorStyle.Information ? SpreadsheetGear.ValidationAlertStyle.Information : SpreadsheetGear.ValidationAlertStyle.Stop;
}

// A colour as the engine's formats take it: an ARGB value.
public readonly struct ColorValue
{
    readonly int argb;
    public ColorValue(int argb) { this.argb = argb; }
    public int ToArgb() => argb;
}
