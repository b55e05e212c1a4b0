// Stand-in for the workbook engine, which can't be had: the criteria of a dynamic (date and average)
// AutoFilter.
namespace SpreadsheetGear
{
    public enum DynamicFilterCriteria
    {
        Today, Yesterday, Tomorrow, ThisWeek, LastWeek, NextWeek, ThisMonth, LastMonth, NextMonth,
        ThisQuarter, LastQuarter, NextQuarter, ThisYear, LastYear, NextYear, YearToDate,
        AllDatesInPeriodJanuary, AllDatesInPeriodFebruary, AllDatesInPeriodMarch, AllDatesInPeriodApril,
        AllDatesInPeriodMay, AllDatesInPeriodJune, AllDatesInPeriodJuly, AllDatesInPeriodAugust,
        AllDatesInPeriodSeptember, AllDatesInPeriodOctober, AllDatesInPeriodNovember, AllDatesInPeriodDecember,
        AllDatesInPeriodQuarter1, AllDatesInPeriodQuarter2, AllDatesInPeriodQuarter3, AllDatesInPeriodQuarter4,
        AboveAverage, BelowAverage
    }
}
