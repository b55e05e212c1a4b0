// Stand-in for the workbook engine, which can't be had: the page setup of a chart (plain in-memory values).
using SpreadsheetGear;
using SpreadsheetGear.Charts;

namespace SpreadsheetGear
{
    public enum PageOrientation { Portrait, Landscape }

    public interface IPageSetup
    {
        PageOrientation Orientation { get; set; }
    }
}

namespace SpreadsheetGear.Charts
{
    public partial interface IChart
    {
        IPageSetup PageSetup { get; }
    }
}

public sealed class PageSetupImpl : IPageSetup
{
    public PageOrientation Orientation { get; set; }
}

public partial class ChartImpl
{
    public IPageSetup PageSetup { get; } = new PageSetupImpl();
}
