using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Commands;
using SpreadsheetGear.Shapes;

/// <summary>
/// One view of a workbook, as the controller's window manager creates it: its active sheet, its
/// cell or shape selection, and the host that connects its view to the controller.
/// </summary>
internal partial class CellFormat
{
    private readonly WorkbookCloser controller;
    private readonly IWorkbook workbook;
    private readonly ViewHost host;
    private readonly Thread ownerThread = Thread.CurrentThread;

    internal CellFormat(WorkbookCloser controller, IWorkbook workbook)
    {
        this.controller = controller;
        this.workbook = workbook;
        host = new ViewHost(this);
    }

    internal IWorkbookSet WorkbookSet { get { return workbook.WorkbookSet; } }

    internal IPlatformServices CommandManagerDelegate { get { return controller.Clipboard(); } }

    internal object GetHost() { return host; }

    internal IWorkbook Workbook() { return workbook; }

    internal ISheet ActiveSheet() { return workbook.ActiveSheet; }

    internal IWorksheet Worksheet() { return workbook.ActiveSheet as IWorksheet; }

    internal IChartSheet ChartSheet() { return workbook.ActiveSheet as IChartSheet; }

    internal IWorksheetWindowInfo WindowInfo() { return Worksheet()?.WindowInfo; }

    internal IChartSheetWindowInfo ChartSheetWindowInfo() { return ChartSheet()?.WindowInfo; }

    internal IShapeRange ShapeRange() { return RangeAdapter.WindowOf(ActiveSheet()).ShapeSelection; }

    internal IRange Selection() { return WindowInfo()?.RangeSelection; }

    internal IRange ActiveCell() { return WindowInfo()?.ActiveCell; }

    /// <summary>
    /// Selects shapes in place of cells, or goes back to the cells with null, in the active
    /// sheet's window, where IShape.Select and IRange.Select select as well.
    /// </summary>
    internal void SelectShapes(IShapeRange shapes)
    {
        RangeAdapter.WindowOf(ActiveSheet()).SetShapeSelection(Internals.Unwrap(shapes));
        controller.UpdateState();
    }

    /// <summary>
    /// Readies the window before the validator loads: nothing is left to drop, since the shape
    /// selection read is always the active sheet's own.
    /// </summary>
    internal void Prepare()
    {
    }

    /// <summary>
    /// Checks that the window is used from the thread that created it.
    /// </summary>
    internal void VerifyAccess()
    {
        if (Thread.CurrentThread != ownerThread)
            throw new InvalidOperationException("The window was used from another thread.");
    }

    // ---- The views: their controller, the queue of UI jobs, updates and paints.

    private readonly WindowController input = new WindowController();
    private readonly ExecutionState execution = new ExecutionState();
    private readonly ShapeCollection shapes = new ShapeCollection();
    private readonly DocumentState document = new DocumentState();
    private readonly Queue<Func<UiJob, Task>> jobs = new Queue<Func<UiJob, Task>>();
    private SheetCommandBase commands;
    private IRefreshable display;
    private bool updateQueued;

    /// <summary>
    /// Connects the host's controller of the window's views and the display that repaints them;
    /// both the controller and the window hear of every change to the workbook set.
    /// </summary>
    internal void Attach(SheetCommandBase commands, IRefreshable display)
    {
        this.commands = commands;
        this.display = display;
        WorkbookSetImpl set = (WorkbookSetImpl)WorkbookSet;
        set.Changed += commands.OnChanged;
        set.Changed += OnChanged;
        QueueUpdate();
    }

    internal SheetCommandBase GetSheetCommand() { return commands; }

    internal SheetView GetSheetView() { return commands.GetActiveTarget(); }

    internal WorkbookCloser GetCloser() { return controller; }

    internal WindowController GetController() { return input; }

    internal ViewHost GetActiveSheetInfo() { return host; }

    internal ShapeCollection GetShapes() { return shapes; }

    internal ExecutionState GetExecution() { return execution; }

    internal DocumentState GetDocument() { return document; }

    internal IColors GetPalette() { return workbook.Colors; }

    internal void Redraw()
    {
        display?.Refresh();
    }

    /// <summary>
    /// The scroll bars, headers and grid of the window are laid out again.
    /// </summary>
    internal void UpdateLayout()
    {
        commands.GetOptions().Set(ScrollFlags.All);
        commands.GetOptions().Set(HeaderFlags.All);
        commands.GetOptions().Set(GridFlags.All);
        Redraw();
    }

    /// <summary>
    /// Ends the edit under way; false when it could not be ended.
    /// </summary>
    internal Task<bool> ConfirmAsync(UiJob job, CancellationToken cancellationToken)
    {
        if (controller.Editor().IsEditing())
            controller.CommitEdit(controller.Editor());
        return Task.FromResult(!controller.Editor().IsEditing());
    }

    internal void RequestUpdate(PixelRect viewport, UpdateReason reason, UpdateKind kind)
    {
        QueueUpdate();
    }

    internal void Post(Func<UiJob, Task> job)
    {
        jobs.Enqueue(job);
    }

    /// <summary>
    /// Runs the queued jobs, each in a UI job of this window, until none is left.
    /// </summary>
    internal async Task RunJobsAsync()
    {
        while (jobs.Count > 0)
            await jobs.Dequeue()(new UiJob(false, this, controller));
    }

    private void QueueUpdate()
    {
        if (updateQueued)
            return;
        updateQueued = true;
        Post(UpdateAsync);
    }

    /// <summary>
    /// Shows the active sheet in the view that fits it when the target is to be resolved again.
    /// </summary>
    private Task UpdateAsync(UiJob job)
    {
        updateQueued = false;
        if (commands.GetOptions().Has(InvalidateFlags.Target))
            commands.Commit();
        Redraw();
        return Task.CompletedTask;
    }

    private void OnChanged(object sender, ChangeEventArgs e)
    {
        if (e.GetKind() == ChangeKind.Window && e.GetWindowChangeKind() == WindowChangeKind.SheetActivated && e.GetWindow().Worksheet.Workbook == workbook)
        {
            commands.GetOptions().Set(InvalidateFlags.Target);
            QueueUpdate();
        }
    }

    /// <summary>
    /// Paints the active view on the host's canvas: laid out first, then phase by phase; what was
    /// invalidated is then painted.
    /// </summary>
    internal async Task DrawAsync(UiJob job, Canvas canvas)
    {
        SheetView view = commands.GetActiveTarget();
        view.Layout(new RenderArgs(canvas, DrawPhase.Background));
        foreach (DrawPhase phase in new[] { DrawPhase.Background, DrawPhase.Content, DrawPhase.Overlay })
            await view.DrawAsync(job, new RenderArgs(canvas, phase), true);
        // The scroll bars are brought up to date with the paint when they wait for it.
        view.HitTester()?.RefreshIfNeeded();
        commands.GetOptions().Painted();
    }

    // ---- The pointer: the host's pointer interaction, its jobs, and the editing panel it drags.

    private GridInteraction interaction;
    private GridSelection editingPanel;

    /// <summary>
    /// Connects the host's pointer interaction; the editing panel needs it.
    /// </summary>
    internal void Attach(GridInteraction interaction)
    {
        this.interaction = interaction;
    }

    internal GridInteraction GetInteraction() { return interaction; }

    internal GridSelection GetEditingPanel()
    {
        return editingPanel ??= new EditingPanel(this);
    }

    internal bool IsMouseCaptured { get { return input.GetInputState().IsCaptured(); } }

    /// <summary>
    /// Runs pointer work of a kind in a new job (scope) of the window and returns what it returns;
    /// everything runs on the calling thread, so it runs at once.
    /// </summary>
    internal T RunJob<T>(UiJob.PointerKind kind, Func<UiJob, T> work)
    {
        return work(new ActionScope(this));
    }

    /// <summary>
    /// Whether the pointer is a finger: the selection's targets grow and it shows touch handles.
    /// </summary>
    internal bool IsTouchMode()
    {
        return interaction != null && interaction.Mode() == InteractionMode.Touch;
    }

    // ---- The scroll bars: the facade that hands the host's bar calls to the active view's layout.

    private ScrollLayoutHost scrollLayout;

    internal ScrollLayoutHost GetScrollLayout()
    {
        return scrollLayout ??= new ScrollLayoutHost(this);
    }

    // ---- The window's menus: the handlers of a kind of job, the active object, commands.

    private readonly List<KeyValuePair<UiJob.Kind, Func<UiJob, Task>>> jobHandlers = new List<KeyValuePair<UiJob.Kind, Func<UiJob, Task>>>();

    /// <summary>
    /// The handler runs after the work of each job of its kind that WorkbookCloser.RunJob runs for
    /// the window.
    /// </summary>
    internal Task RegisterJobHandler(UiJob.Kind kind, Func<UiJob, Task> handler)
    {
        jobHandlers.Add(new KeyValuePair<UiJob.Kind, Func<UiJob, Task>>(kind, handler));
        return Task.CompletedTask;
    }

    internal async Task RunJobHandlersAsync(UiJob job, UiJob.Kind kind)
    {
        foreach (KeyValuePair<UiJob.Kind, Func<UiJob, Task>> entry in jobHandlers.ToArray())
            if (entry.Key == kind)
                await entry.Value(job);
    }

    /// <summary>
    /// The selected shapes, or else the selected cells.
    /// </summary>
    internal object GetActiveObject() { return (object)ShapeRange() ?? Selection(); }

    internal Task<bool> ExecuteCommand(UiJob job, SpreadsheetGear.Commands.Command command) { return controller.GetCommandManager().ExecuteAsync(job, command); }

    internal bool IsEditing() { return controller.Editor().IsEditing(); }

    // ---- The keyboard: the host's key events go to the key handler of the active view, which
    // gives the one of its mode (cells, selected shapes, a view without cells).

    internal async Task OnKeyDownAsync(UiJob job, KeyInput args)
    {
        Client handler = await GetSheetView().GetKeyHandlerAsync(job);
        if (handler != null)
            await handler.OnKeyDownAsync(job, args);
    }

    internal async Task OnKeyUpAsync(UiJob job, KeyInput args)
    {
        Client handler = await GetSheetView().GetKeyHandlerAsync(job);
        if (handler != null)
            await handler.OnKeyUpAsync(job, args);
    }

    internal async Task OnTextInputAsync(UiJob job, TextInput args)
    {
        Client handler = await GetSheetView().GetKeyHandlerAsync(job);
        if (handler != null)
            await handler.OnTextInputAsync(job, args);
    }

    /// <summary>
    /// Set by the host: whether the keys run the clipboard and undo commands, and open the chart
    /// and shape explorers.
    /// </summary>
    internal bool AllowEditCommands { get; set; } = true;

    internal bool AllowChartExplorer { get; set; } = true;

    internal bool AllowShapeExplorer { get; set; } = true;

    /// <summary>
    /// The clipboard commands act on the cells, or on the edit box's text while it is edited.
    /// </summary>
    internal Task<bool> CutAsync(UiJob job) { return IsEditing() ? InBox(box => box.Cut()) : ExecuteCommand(job, new CommandRange.Cut(Selection())); }

    internal Task<bool> CopyAsync(UiJob job) { return IsEditing() ? InBox(box => box.Copy()) : ExecuteCommand(job, new CommandRange.Copy(Selection())); }

    internal Task<bool> PasteAsync(UiJob job) { return IsEditing() ? InBox(box => box.Paste()) : ExecuteCommand(job, new CommandRange.Paste(Selection())); }

    /// <summary>
    /// Activates the next visible sheet in tab order, or the previous one; at either end the active
    /// sheet stays.
    /// </summary>
    internal Task MoveSheetAsync(UiJob job, bool next)
    {
        ISheets sheets = workbook.Sheets;
        int index = 0;
        while (index < sheets.Count && sheets[index] != ActiveSheet())
            index++;
        for (index += next ? 1 : -1; index >= 0 && index < sheets.Count; index += next ? 1 : -1)
        {
            if (sheets[index].Visible == SheetVisibility.Visible)
            {
                sheets[index].Select();
                break;
            }
        }
        return Task.CompletedTask;
    }

    /// <summary>
    /// The window is closed once the controller no longer holds it.
    /// </summary>
    internal bool IsClosed() { return AsyncBridge.Block(controller.GetWindowAsync(null, workbook, false)) != this; }

    // ---- The shape selection session: the selected shapes as the key handlers change them.

    internal IShapeRange GetSelection(UiJob job) { return ShapeRange(); }

    /// <summary>
    /// Changes the shape selection; the one action there is, Clear, gives the window back its
    /// cells.
    /// </summary>
    internal Task SelectAsync(UiJob job, IShapeRange selection, int x, int y, SelectionAction action, SelectionTarget target, RefreshArea flags)
    {
        if (selection == ShapeRange())
            SelectShapes(null);
        return Task.CompletedTask;
    }

    /// <summary>
    /// The view shows the selection as it now is.
    /// </summary>
    internal Task UpdateAsync(UiJob job, IShapeRange selection)
    {
        commands.GetOptions().Set(InvalidateFlags.Selection);
        Redraw();
        return Task.CompletedTask;
    }

    /// <summary>
    /// The selection controller of the worksheet shown, none for other sheets.
    /// </summary>
    internal ShapeSelectionController GetShapeController() { return commands.GetSheetTarget()?.GetShapeController(); }

    /// <summary>
    /// The shapes a drag moved are drawn again, unless the area is none.
    /// </summary>
    internal void InvalidateShapes(RefreshArea area)
    {
        if (area == RefreshArea.None)
            return;
        GetSheetView().InvalidateLayers(SheetEventArgs.None, OverlayFlags.Shapes, ChartParts.None);
        Redraw();
    }

    /// <summary>
    /// The device the shapes of the view shown are drawn and measured on.
    /// </summary>
    internal RenderDevice GetRenderer() { return new RenderDevice(GetSheetView()); }

    internal DeviceScale GetMetrics() { return GetRenderer().GetTextMetrics(); }

    /// <summary>
    /// Moves the selected shapes by the given numbers of points.
    /// </summary>
    internal void MoveShapes(int left, int top)
    {
        IShapeRange shapeSelection = ShapeRange();
        for (int index = 0; index < shapeSelection.Count; index++)
        {
            shapeSelection[index].Left += left;
            shapeSelection[index].Top += top;
        }
    }

    // ---- The pointer's trackers: whether cells may be dragged, the edit they end, the runner of
    // the views' jobs, and the manipulation (pan and zoom) that runs in the window.

    /// <summary>
    /// Set by the host: whether the fill handle and the selection's border may be dragged.
    /// </summary>
    internal bool AllowDragFill { get; set; } = true;

    internal bool AllowCellDrag { get; set; } = true;

    private SheetJobRunner runner;
    private ViewAxisController axes;

    internal SheetJobRunner GetRunner() { return runner ??= new SheetJobRunner(this); }

    internal ViewAxisController GetAxisController() { return axes ??= new ViewAxisController(this); }

    /// <summary>
    /// The edit cannot be ended while a manipulation runs in the window.
    /// </summary>
    internal bool IsLocked() { return execution.IsRunning(); }

    internal Task<bool> TryEndEditAsync(UiJob job) { return ConfirmAsync(job, CancellationToken.None); }

    /// <summary>
    /// A manipulation starts or runs (it runs in the window until it ends), or has ended.
    /// </summary>
    internal void OnStateChanged(HandlerState state)
    {
        if (state == HandlerState.Starting || state == HandlerState.Running)
            execution.Start();
        else
            execution.Reset();
    }

    internal Task RefreshAsync(UiJob job) { return controller.UpdateWindowAsync(job, this); }

    /// <summary>
    /// The views are drawn again after a manipulation; laid out again when it began to move along
    /// an axis.
    /// </summary>
    internal void Invalidate(bool relayout)
    {
        commands.GetOptions().Set(relayout ? InvalidateFlags.Layout | InvalidateFlags.Scroll : InvalidateFlags.Scroll);
        Redraw();
    }
}
