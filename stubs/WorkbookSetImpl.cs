// Stand-in for the workbook engine, which can't be had: the workbook set (culture, lock, workbooks, running range state).
using System;
using System.Globalization;
using System.Threading.Tasks;
using SpreadsheetGear;

public partial class WorkbookSetImpl : IWorkbookSet
{
    readonly WorkbooksImpl workbooks;
    CultureInfo culture;
    internal readonly object SyncRoot = new object();
    internal bool Editing;
    internal int BatchDepth;
    internal RangeAdapter.AreaCursor.RangeState BatchState;
    internal RangeAdapter.AreaCursor.RangeState CurrentRangeState;
    bool disposed;

    public WorkbookSetImpl(CultureInfo culture)
    {
        this.culture = culture ?? CultureInfo.CurrentCulture;
        workbooks = new WorkbooksImpl(this);
    }

    public sealed class Factory
    {
        public IWorkbookSet Create(CultureInfo culture) => new WorkbookSetImpl(culture);
    }

    public sealed class CultureInfoAdapter
    {
        readonly CultureInfo culture;
        internal CultureInfoAdapter(CultureInfo culture) { this.culture = culture; }
        public char GetListSeparator() => string.IsNullOrEmpty(culture.TextInfo.ListSeparator) ? ',' : culture.TextInfo.ListSeparator[0];
    }

    public static Factory GetFactory() => new Factory();

    public IWorkbooks Workbooks => workbooks;
    public WorkbooksImpl GetWorkbooks() => workbooks;
    public CultureInfo Culture => culture;
    public CultureInfoAdapter GetCulture() => new CultureInfoAdapter(culture);
    public bool NeverRecalc { get; set; }
    internal bool IsDisposed => disposed;

    public void CopySettingsFrom(IWorkbookSet other)
    {
        culture = other.Culture;
    }

    public void _SetRangeState(RangeAdapter.AreaCursor.RangeState state)
    {
        CurrentRangeState = state;
    }

    public Task RunAsync(object job, Action action) => Run(action);

    public Task RunOrInvokeAsync(object job, Action action) => Run(action);

    public Task InvokeAsync(object job, Action action) => Run(action);

    public Task<T> InvokeAsync<T>(object job, Func<T> function)
    {
        T result = default(T);
        Task run = Run(() => result = function());
        return run.IsFaulted ? Task.FromException<T>(run.Exception.InnerException) : Task.FromResult(result);
    }

    Task Run(Action action)
    {
        try
        {
            lock (SyncRoot) action();
            return Task.CompletedTask;
        }
        catch (Exception ex)
        {
            return Task.FromException(ex);
        }
    }

    public void Dispose()
    {
        if (disposed) return;
        disposed = true;
        while (workbooks.Count > 0) workbooks[workbooks.Count - 1].Close();
    }
}

// Makes workbook sets in the current culture.
public sealed class WorkbookSetFactory
{
    static readonly WorkbookSetFactory instance = new WorkbookSetFactory();
    public static WorkbookSetFactory Instance() => instance;
    public IWorkbookSet CreateWorkbookSet() => new WorkbookSetImpl(CultureInfo.CurrentCulture);
}

namespace SpreadsheetGear
{
    public static class Factory
    {
        public static IWorkbookSet GetWorkbookSet() => new WorkbookSetImpl(CultureInfo.CurrentCulture);
        public static IWorkbookSet GetWorkbookSet(CultureInfo culture) => new WorkbookSetImpl(culture);
        public static IWorkbook GetWorkbook(CultureInfo culture) => GetWorkbookSet(culture).Workbooks.Add();
    }
}
