// Stand-in for the workbook engine, which can't be had: data validation of cells, over ClosedXML's rules.
using System;
using System.Globalization;
using System.Linq;
using ClosedXML.Excel;
using SpreadsheetGear;

namespace SpreadsheetGear
{
    public enum ValidationType { Any, WholeNumber, Decimal, List, Date, Time, TextLength, Custom }
    public enum ValidationOperator { Between, NotBetween, Equal, NotEqual, Greater, Less, GreaterOrEqual, LessOrEqual }

    public partial interface IRange
    {
        bool HasValidation { get; }
    }

    // The validation of a range's top-left cell; it exists whether or not the cell has a rule.
    public partial interface IValidation
    {
        ValidationType Type { get; }
        ValidationOperator Operator { get; }
        string Formula1 { get; }
        string Formula2 { get; }
        string InputTitle { get; set; }
        string InputMessage { get; set; }
        bool IgnoreBlank { get; set; }
        bool InCellDropdown { get; set; }
        bool ShowInputMessage { get; set; }
        bool ShowError { get; set; }
        bool Value { get; }
        void Add(ValidationType type, ValidationAlertStyle alertStyle, ValidationOperator validationOperator, string formula1, string formula2);
        void Delete();
    }
}

public partial class RangeAdapter
{
    public sealed partial class AreaCursor
    {
        public bool HasValidation => TopLeft.HasDataValidation;
    }
}

internal sealed class ValidationImpl : IValidation
{
    static readonly XLAllowedValues[] Types = { XLAllowedValues.AnyValue, XLAllowedValues.WholeNumber, XLAllowedValues.Decimal, XLAllowedValues.List, XLAllowedValues.Date, XLAllowedValues.Time, XLAllowedValues.TextLength, XLAllowedValues.Custom };
    static readonly XLOperator[] Operators = { XLOperator.Between, XLOperator.NotBetween, XLOperator.EqualTo, XLOperator.NotEqualTo, XLOperator.GreaterThan, XLOperator.LessThan, XLOperator.EqualOrGreaterThan, XLOperator.EqualOrLessThan };
    readonly RangeAdapter.AreaCursor range;

    internal ValidationImpl(RangeAdapter.AreaCursor range) { this.range = range; }

    IXLCell Cell => range.GetAdapter().XlCell(range.Row, range.Column);
    IXLDataValidation Rule => Cell.HasDataValidation ? Cell.GetDataValidation() : throw new InvalidOperationException("The cell has no validation.");
    void Change(Action<IXLDataValidation> change) { change(Rule); range.Touch(); }

    public ValidationType Type => (ValidationType)Array.IndexOf(Types, Rule.AllowedValues);
    public ValidationOperator Operator => (ValidationOperator)Array.IndexOf(Operators, Rule.Operator);
    public ValidationAlertStyle AlertStyle => Rule.ErrorStyle == XLErrorStyle.Warning ? ValidationAlertStyle.Warning : Rule.ErrorStyle == XLErrorStyle.Information ? ValidationAlertStyle.Information : ValidationAlertStyle.Stop;
    public string Formula1 => Rule.MinValue ?? "";
    public string Formula2 => Rule.MaxValue ?? "";
    public string ErrorTitle { get => Rule.ErrorTitle ?? ""; set => Change(r => r.ErrorTitle = value); }
    public string ErrorMessage { get => Rule.ErrorMessage ?? ""; set => Change(r => r.ErrorMessage = value); }
    public string InputTitle { get => Rule.InputTitle ?? ""; set => Change(r => r.InputTitle = value); }
    public string InputMessage { get => Rule.InputMessage ?? ""; set => Change(r => r.InputMessage = value); }
    public bool IgnoreBlank { get => Rule.IgnoreBlanks; set => Change(r => r.IgnoreBlanks = value); }
    public bool InCellDropdown { get => Rule.InCellDropdown; set => Change(r => r.InCellDropdown = value); }
    public bool ShowInputMessage { get => Rule.ShowInputMessage; set => Change(r => r.ShowInputMessage = value); }
    public bool ShowError { get => Rule.ShowErrorMessage; set => Change(r => r.ShowErrorMessage = value); }

    public void Add(ValidationType type, ValidationAlertStyle alertStyle, ValidationOperator validationOperator, string formula1, string formula2)
    {
        if (range.HasValidation) throw new InvalidOperationException("The cells already have validation.");
        IXLDataValidation rule = null;
        foreach (CellRange a in range.Areas)
        {
            if (rule == null) rule = range.GetAdapter().XlRange(a).CreateDataValidation();
            else rule.AddRange(range.GetAdapter().XlRange(a));
        }
        rule.AllowedValues = Types[(int)type];
        rule.Operator = Operators[(int)validationOperator];
        rule.ErrorStyle = alertStyle == ValidationAlertStyle.Warning ? XLErrorStyle.Warning : alertStyle == ValidationAlertStyle.Information ? XLErrorStyle.Information : XLErrorStyle.Stop;
        rule.MinValue = formula1 ?? "";
        rule.MaxValue = formula2 ?? "";
        range.Touch();
    }

    public void Delete()
    {
        foreach (CellRange a in range.Areas) range.GetAdapter().XlRange(a).Clear(XLClearOptions.DataValidation);
        range.Touch();
    }

    // Whether the top-left cell's value keeps the rule (always, without one).
    public bool Value
    {
        get
        {
            if (!Cell.HasDataValidation) return true;
            IXLDataValidation rule = Rule;
            XLCellValue v = Cell.Value;
            if (v.IsBlank) return rule.IgnoreBlanks;
            switch (rule.AllowedValues)
            {
                case XLAllowedValues.AnyValue: return true;
                case XLAllowedValues.Custom: return Evaluate(rule.MinValue) is bool ok && ok;
                case XLAllowedValues.List:
                    string text = Cell.GetFormattedString();
                    object list = Evaluate(rule.MinValue);
                    return list is string items
                        ? items.Split(',').Any(i => string.Equals(i.Trim(), text, StringComparison.OrdinalIgnoreCase))
                        : list is object[] values && values.Any(i => string.Equals(Convert.ToString(i, CultureInfo.InvariantCulture), text, StringComparison.OrdinalIgnoreCase));
            }
            double number;
            if (rule.AllowedValues == XLAllowedValues.TextLength) number = Cell.GetFormattedString().Length;
            else if (v.IsNumber || v.IsDateTime || v.IsTimeSpan) number = (double)CellValues.ToObject(v);
            else return false;
            if (rule.AllowedValues == XLAllowedValues.WholeNumber && number != Math.Floor(number)) return false;
            double low = Number(rule.MinValue), high = Number(rule.MaxValue);
            switch (rule.Operator)
            {
                case XLOperator.Between: return number >= low && number <= high;
                case XLOperator.NotBetween: return number < low || number > high;
                case XLOperator.EqualTo: return number == low;
                case XLOperator.NotEqualTo: return number != low;
                case XLOperator.GreaterThan: return number > low;
                case XLOperator.LessThan: return number < low;
                case XLOperator.EqualOrGreaterThan: return number >= low;
                default: return number <= low;
            }
        }
    }

    double Number(string formula) => Convert.ToDouble(Evaluate(formula) ?? 0.0, CultureInfo.InvariantCulture);

    // A constant is read as it is; "=..." is worked out on the cell's sheet (a range gives its values).
    object Evaluate(string formula)
    {
        if (string.IsNullOrEmpty(formula)) return null;
        if (!formula.StartsWith("=")) return double.TryParse(formula, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : formula.Trim('"');
        string expression = formula.Substring(1);
        IRange cells = range.Worksheet.EvaluateRange(expression);
        if (cells is RangeAdapter.AreaCursor area)
            return area.GetAdapter().XlRange(area.Areas[0]).Cells(false).Select(c => CellValues.ToObject(c.Value)).ToArray();
        return CellValues.ToObject(range.GetAdapter().Xl.Evaluate(expression, Cell.Address.ToString()));
    }
}
