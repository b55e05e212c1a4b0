using System;
using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Commands;

internal abstract partial class SheetCommand : Command
{
    // The sheet of any kind, whose tab the tab colour command reaches.
    internal ISheet Worksheet() { return sheet; }

    /// <summary>
    /// Runs the action under the workbook set's lock.
    /// </summary>
    internal Task InvokeOnUIThreadInRangeSetAsync(UiJob job, Action action)
    {
        return WorkbookSet.RunOrInvokeAsync(job, action);
    }

    /// <summary>
    /// Asks for the sheet's password in a prompt owned by the key and hands each typed one to the
    /// work; one the work cancels is asked for again, until one fits or the user cancels.
    /// </summary>
    internal Task UpdateUIWorkAsync(UiJob job, Func<UiJob, object, ProtectuserInterface, Task> work, object key)
    {
        string prompt = sheet is IChartSheet ? "&Password to unprotect chart sheet:" : "&Password to unprotect sheet:";
        return Prompts().ShowPasswordAsync(job, key, password => new ProtectuserInterface(password).Run(job, key, work), prompt, false);
    }

    internal partial class DeleteSheet
    {
        private void DeleteSheetCore() { Sheet.Delete(); }
    }

    internal partial class ProtectChartSheet
    {
        private bool Contents() { return ProtectContents; }

        private bool DrawingObjects() { return ProtectDrawingObjects; }

        private bool UserInterfaceOnly() { return (protectionFlags & ProtectionOptions.UserInterfaceOnly) != 0; }

        /// <summary>
        /// Checks a typed password by unprotecting with it, as the password UI's work does.
        /// </summary>
        private bool TryUnprotect(string password)
        {
            return new ProtectuserInterface(password).Run(null, protectionKey, _updateUIWork);
        }
    }

    internal partial class SetSheetVisibility
    {
        private SheetVisibility ApplyVisibility() { return Sheet.Visible = visibility; }
    }
}
