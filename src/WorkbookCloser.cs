/*
 * Handles closing, opening and window management for workbooks. CloseConfirmationFlow asks whether
 * to save a workbook, then runs the close command through the command service. The window methods
 * add, activate, attach or detach windows and their view hosts. ReleaseLockAsync drains the
 * pending edit queue under a lock, with ProcessEditAsync doing each edit. The open methods go
 * through the command service or the workbook collection, with a password prompt when the file
 * needs one. Most awaited calls are wrapped in AsyncBridge.Run with the same UiJob.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using SpreadsheetGear;
using ValidatorContext = CommandState;

internal sealed partial class WorkbookCloser : WorkbookControllerBase
{
    /////////////////////////////////////////////////////////////////////////
    // Asks the user how to proceed with a workbook before closing it and
    // then runs the close command.
    /////////////////////////////////////////////////////////////////////////
    private sealed class CloseConfirmationFlow
    {
        /// <summary>
        /// Must be set before RunAsync is called, because every branch of RunAsync starts by
        /// calling into it.
        /// </summary>
        public WorkbookCloser Owner;
        public IWorkbook Workbook;

        /// <summary>
        /// Returns true when the workbook ends up closed or was already gone, and false when the
        /// user cancels, a save fails or the close command fails. If the workbook is no longer in
        /// the owner's collection, it returns true without prompting or closing. If the owner does
        /// not prompt on close, it goes straight to the close command.
        /// </summary>
        internal async Task<bool> RunAsync(UiJob job)
        {
            bool proceed = true;
            if (!Owner.GetWorkbooks().Contains(Workbook))
                return proceed;
            if (Owner.PromptsOnClose())
            {
                if (Owner.OwnsWorkbookSet())
                {
                    // When the owner holds the workbook set, an unmodified workbook closes with no
                    // prompt at all.
                    if (Workbook.IsModified)
                    {
                        string message = "Do you want to save the changes to " + Workbook.FullName + "?";
                        MessageResult answer = await AsyncBridge.Run<MessageResult>(job, Owner.ShowMessageAsync(job, message, MessageButtons.YesNoCancel));
                        // Answering No leaves proceed true, so the workbook closes without saving.
                        // If the save returns false, the close is skipped.
                        if (answer == MessageResult.Cancel)
                            proceed = false;
                        else if (answer == MessageResult.Yes)
                            proceed = await AsyncBridge.Run<bool>(job, Owner.SaveWorkbookAsync(job, Workbook, false, false));
                    }
                }
                else if (Workbook.IsModified)
                {
                    // A modified workbook outside an owned set gets the removal warning and the
                    // save question in one Yes/No/Cancel prompt.
                    string message = UiUtility.RemoveWorkbookWarning + "\r\nDo you want to save the changes to " + Workbook.FullName + "?";
                    MessageResult answer = await AsyncBridge.Run<MessageResult>(job, Owner.ShowMessageAsync(job, message, MessageButtons.YesNoCancel));
                    if (answer == MessageResult.Cancel)
                        proceed = false;
                    else if (answer == MessageResult.Yes)
                        proceed = await AsyncBridge.Run<bool>(job, Owner.SaveWorkbookAsync(job, Workbook, false, false));
                }
                else
                {
                    // An unmodified workbook outside an owned set only needs the warning
                    // confirmed. Any answer other than Ok stops the close.
                    MessageResult answer = await AsyncBridge.Run<MessageResult>(job, Owner.ShowMessageAsync(job, UiUtility.RemoveWorkbookWarning, MessageButtons.OkCancel));
                    proceed = answer == MessageResult.Ok;
                }
            }
            // Reached only if no earlier step set proceed to false. The command's own result then
            // becomes the method's result.
            if (proceed)
                proceed = await Owner.GetCommandService().ExecuteAsync(job, new WorkbookCommands.CloseWorkbook(Workbook));
            return proceed;
        }
    }

    /////////////////////////////////////////////////////////////////////////
    // Creates a window for the workbook and attaches it.
    /////////////////////////////////////////////////////////////////////////
    internal async Task<WorkbookWindow> ApplyResultAsync(UiJob job, IWorkbook workbook, bool activate)
    {
        // The tracker is reset before the new window exists, so Track calls made later start from
        // a clean state.
        if (HasTracker())
            GetTracker().Reset();
        CellFormat created = await AsyncBridge.Run<CellFormat>(job, GetWindowManager().CreateWindowAsync(job, workbook));
        // If the window manager returns null, the cast keeps it null, nothing is attached and null
        // is returned to the caller.
        WorkbookWindow window = (WorkbookWindow)created;
        if (window != null)
            await AsyncBridge.Run(job, AttachWindowAsync(job, window, activate));
        return window;
    }

    /////////////////////////////////////////////////////////////////////////
    // Activates the window and brings it up to date.
    /////////////////////////////////////////////////////////////////////////
    internal async Task RefreshAsync(UiJob job, WorkbookWindow window, bool track)
    {
        // Activation comes before the update, so the update works on the window that is now
        // active. The window is tracked only when the caller asks for it and a tracker exists.
        await AsyncBridge.Run(job, GetWindowManager().ActivateWindowAsync(job, window));
        await AsyncBridge.Run(job, UpdateWindowAsync(job, window));
        if (track && HasTracker())
            GetTracker().Track(window);
    }

    /////////////////////////////////////////////////////////////////////////
    // Adds the window and connects its host to this instance.
    /////////////////////////////////////////////////////////////////////////
    internal async Task ProcessSheetAsync(UiJob job, CellFormat window)
    {
        // The window is registered with the manager first. Only a host that is a ViewHost is then
        // attached to this instance.
        await AsyncBridge.Run(job, GetWindowManager().AddWindowAsync(job, window));
        ViewHost host = window.GetHost() as ViewHost;
        if (host != null)
            await AsyncBridge.Run(job, host.AttachAsync(job, this, false, false));
    }

    /////////////////////////////////////////////////////////////////////////
    // Works off the pending edits until none are left.
    /////////////////////////////////////////////////////////////////////////
    internal async Task ReleaseLockAsync(UiJob job, bool refill, bool repeat)
    {
        // savedDepth holds the depth from before this call. The finally block restores it, so an
        // exception thrown during processing cannot leave the depth raised.
        int savedDepth = processingDepth++;
        try
        {
            while (true)
            {
                PendingEdit edit;
                lock (this)
                {
                    // Taking the next edit, refilling and clearing IsBusy all happen under one
                    // lock. This way, an edit added by another thread cannot fall between the
                    // empty check and the busy flag being cleared.
                    edit = pendingEdits.TakeNext();
                    if (edit == null)
                    {
                        // A refill only helps when RefillPendingEdits reports true. IsBusy is
                        // cleared only when the queue stays empty and HasPendingWork reports
                        // nothing.
                        if (refill && RefillPendingEdits())
                            edit = pendingEdits.TakeNext();
                        if (edit == null && !HasPendingWork())
                            IsBusy = false;
                    }
                }
                if (edit != null)
                {
                    await AsyncBridge.Run(job, ProcessEditAsync(job, edit));
                    continue;
                }
                // With the queue empty, the loop ends unless a refresh was requested or the caller
                // asked it to repeat.
                if (!(refreshRequested | repeat))
                    break;
                // The depth is lowered while IdleEdit runs and raised again afterwards.
                // ShouldRepeat then decides whether another pass runs after the queue is drained
                // again.
                processingDepth--;
                await AsyncBridge.Run(job, ProcessEditAsync(job, IdleEdit));
                processingDepth++;
                repeat = ShouldRepeat(refill);
            }
        }
        finally
        {
            processingDepth = savedDepth;
        }
    }

    /////////////////////////////////////////////////////////////////////////
    // Closes everything while the job is held in modal state.
    /////////////////////////////////////////////////////////////////////////
    internal async Task CloseSafelyAsync(UiJob job)
    {
        // The job enters modal state before anything is closed. The finally block exits that state
        // even if CloseAllAsync throws.
        await AsyncBridge.Run(job, job.EnterAsync(UiJob.Kind.Modal));
        try
        {
            await CloseAllAsync(job, true, false);
        }
        finally
        {
            await AsyncBridge.Run(job, job.ExitAsync());
        }
    }

    /////////////////////////////////////////////////////////////////////////
    // Creates an edit for the target and processes it.
    /////////////////////////////////////////////////////////////////////////
    internal async Task ApplyEditAsync(UiJob job, object target, object value)
    {
        PendingEdit edit = CreateEdit(target);
        // The value is set on the edit before it is processed, so ProcessEditAsync sees the
        // complete edit.
        edit.SetValue(value);
        await AsyncBridge.Run(job, ProcessEditAsync(job, edit));
    }

    /////////////////////////////////////////////////////////////////////////
    // Collects the tracked range addresses and the visible defined names
    // of the active sheet.
    /////////////////////////////////////////////////////////////////////////
    internal async Task<List<string>> CollectNameListAsync(UiJob job, bool includeTrackedRanges)
    {
        // The result lists the tracked addresses first, newest first, then the defined names in
        // collection order. When there is no active worksheet, the list is empty.
        List<string> names = new List<string>();
        ValidatorContext validator = await GetCommandService().GetActiveValidatorAsync(job);
        IWorksheet sheet = validator.Worksheet();
        if (sheet != null)
        {
            if (includeTrackedRanges)
            {
                // Remove invalid addresses
                LinkedListNode<IRange> node = trackedRanges.Last;
                while (node != null)
                {
                    IRange range = node.Value;
                    bool external = range.Worksheet != sheet;
                    // The address is absolute in A1 style. It is sheet-qualified when the range
                    // lies on another sheet than the active one, so that it can be evaluated from
                    // the active sheet.
                    string address = range.GetAddress(true, true, ReferenceStyle.A1, external, null);
                    IRange evaluated = sheet.EvaluateRange(address);
                    if (evaluated != null)
                        names.Add(address);
                    node = node.Previous;
                    // A range whose address no longer evaluates from the active sheet is dropped
                    // from trackedRanges for good and does not appear in the result.
                    if (evaluated == null)
                        trackedRanges.Remove(range);
                }
            }
            INames definedNames = sheet.Workbook.Names;
            for (int i = 0; i < definedNames.Count; i++)
            {
                IName name = definedNames[i];
                // Only visible names that refer to a range are considered.
                if (name.Visible && name.RefersToRange != null)
                {
                    // Names that are not range names are added by their own name, with no
                    // duplicate check.
                    if (!NameValidator.IsRangeName(name))
                    {
                        string text = name.Name;
                        names.Add(text);
                    }
                    else if (NameValidator.RefersToSheet(name, sheet))
                    {
                        // Range names are added only when they refer to the active sheet. Their
                        // reference text is skipped if it is already in the list, for example
                        // because a tracked address has the same text.
                        string reference = NameValidator.GetReference(name);
                        if (!names.Contains(reference))
                            names.Add(reference);
                    }
                }
            }
        }
        return names;
    }

    /////////////////////////////////////////////////////////////////////////
    // Resolves the reference and selects it in the workbook's window.
    /////////////////////////////////////////////////////////////////////////
    internal async Task ValidateRangeAsync(UiJob job, ISheet sheet, string reference, bool scroll)
    {
        ValidatorContext validator = await AsyncBridge.Run<ValidatorContext>(job, GetCommandService().GetActiveValidatorAsync(job));
        IRange range = NameValidator.ResolveRange(sheet, reference);
        // An unresolvable reference throws before any editing or selection state is touched.
        if (range == null)
            throw new ArgumentException("Invalid range reference or defined name.");
        // An edit in progress is committed before the selection moves away from the cell being
        // edited.
        if (validator.IsEditing())
            CommitEdit(validator.Editor());
        // The window is looked up for the workbook that owns the resolved range, which may differ
        // from the sheet that was passed in. Nothing is selected if no window is found.
        WorkbookWindow window = await AsyncBridge.Run<WorkbookWindow>(job, GetWindowAsync(job, range.Worksheet.Workbook, true));
        if (window != null)
        {
            await AsyncBridge.Run(job, window.SelectAsync(job, range, scroll, true, false));
            await AsyncBridge.Run(job, window.ExecuteAsync(job, ViewAction.ScrollToSelection));
        }
    }

    /////////////////////////////////////////////////////////////////////////
    // Opens the file and asks for the password if the file is protected.
    /////////////////////////////////////////////////////////////////////////
    internal async Task<IWorkbook> OpenWithPasswordAsync(UiJob job, string path)
    {
        try
        {
            GetWorkbooks().Open(path);
        }
        catch (Exception ex)
        {
            // Only an exception whose message equals the password-required message is handled
            // here. Any other failure is rethrown unchanged.
            if (!string.Equals(AsyncBridge.GetMessage(ex), GetMessages().PasswordRequired))
                throw;
            // The path is stored in pendingPasswordPath before the prompt is shown, with
            // ValidatePassword passed as the prompt's validator.
            pendingPasswordPath = path;
            string displayName;
            try
            {
                // The display name is put in quotes. For example, a path ending in budget.xlsx
                // gives 'budget.xlsx'. It falls back to "protected workbook" if the name cannot be
                // taken from the path or comes out empty.
                displayName = Path.GetFileName(path);
            }
            catch
            {
                displayName = null;
            }
            if (string.IsNullOrEmpty(displayName))
                displayName = "protected workbook";
            else
                displayName = "'" + displayName + "'";
            Tuple<MessageResult, string> answer = await PromptForTextAsync(job, null, ValidatePassword, "&Password to open " + displayName + ":", false);
            // Any answer other than Ok returns null to mean the open was abandoned.
            if (answer.Item1 != MessageResult.Ok)
                return null;
        }
        // Returns the last workbook in the collection, which is taken to be the one just opened.
        return GetWorkbooks()[GetWorkbooks().Count - 1];
    }

    /////////////////////////////////////////////////////////////////////////
    // Removes the window, disconnects its host and clears its commands.
    /////////////////////////////////////////////////////////////////////////
    internal async Task ClearCommandsAsync(UiJob job, CellFormat window)
    {
        await AsyncBridge.Run(job, GetWindowManager().RemoveWindowAsync(job, window));
        ViewHost host = window.GetHost() as ViewHost;
        if (host != null)
        {
            // Removing the window of the active host sets activeHostRemoved, so that state is
            // known to have gone away.
            if (activeHost == host)
                activeHostRemoved = true;
            // Attaching with null detaches the host. State is then updated, and the window's
            // commands are cleared after it is fully detached.
            await AsyncBridge.Run(job, host.AttachAsync(job, null, false, false));
        }
        UpdateState();
        GetCommandService().ClearCommands(window);
    }

    /////////////////////////////////////////////////////////////////////////
    // Opens the file directly or lets the user pick it in a dialog.
    /////////////////////////////////////////////////////////////////////////
    internal async Task<bool> TryOpenFileAsync(UiJob job, string path, bool showDialog, object owner)
    {
        // The file is opened directly only when no dialog is requested and the name is valid.
        // Otherwise, even with showDialog false, the open dialog is shown prefilled with the path.
        if (!showDialog && NameValidator.IsValidFileName(path))
            return await GetCommandService().ExecuteAsync(job, new WorkbookCommands.OpenWorkbook(path, default(FileFormat), null, false));
        OpenFileRequest request = new OpenFileRequest();
        request.SetFileName(path);
        request.SetOwner(owner);
        // The result is true only when the dialog returns Ok.
        return await AsyncBridge.Run<MessageResult>(job, ShowOpenDialogAsync(job, request)) == MessageResult.Ok;
    }
}
