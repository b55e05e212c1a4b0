/// <summary>
/// What a column's filter values hold, counted when the AutoFilter menu scanned them, for the filter dialogs.
/// </summary>
internal sealed class ValueStatistics
{
    internal ValueStatistics(int dates, int times, int numbers, int texts, bool blanks)
    {
        Dates = dates;
        Times = times;
        Numbers = numbers;
        Texts = texts;
        Blanks = blanks;
    }

    internal int Dates { get; }

    internal int Times { get; }

    internal int Numbers { get; }

    internal int Texts { get; }

    internal bool Blanks { get; }
}
