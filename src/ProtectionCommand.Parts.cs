/*
 * Commands act on one worksheet and are registered with that worksheet's workbook through the base
 * Command. ProtectSheet stores the password, option flags, allowed selection and key given to
 * SetPasswordAndOptions; those values must be set before DoWorkAsync runs, because until then
 * Password() is null and every flag check is false. The private accessors read each option as one
 * bit of the flags. TryUnprotect turns the worksheet's Unprotect call into a yes-or-no answer
 * instead of an exception.
 */
using System;
using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Commands;

internal abstract partial class ProtectionCommand : Command
{
    private readonly IWorksheet worksheet;

    /// <summary>
    /// The worksheet is read before the base constructor runs, so a null worksheet throws here.
    /// </summary>
    internal ProtectionCommand(IWorksheet worksheet) : base(worksheet.Workbook)
    {
        this.worksheet = worksheet;
    }

    internal IWorksheet Worksheet() { return worksheet; }

    /// <summary>
    /// Protects a worksheet with the options, or unprotects it when they leave its contents
    /// unprotected, asking for the password when the given one does not fit.
    /// </summary>
    internal partial class ProtectSheet
    {
        private string password;
        /// <summary>
        /// A bit set of ProtectionOptions that the private accessors below test.
        /// </summary>
        private ProtectionOptions options;
        private EnableSelection selection;
        private object protectionKey;

        internal ProtectSheet(IWorksheet worksheet) : base(worksheet)
        {
        }

        public override string DisplayText { get { return "Protect Sheet"; } }

        /// <summary>
        /// The command reports no undo support.
        /// </summary>
        public override CommandUndoSupport UndoSupport { get { return CommandUndoSupport.None; } }

        /// <summary>
        /// The password, the options and the selection the protected sheet allows; the key owns
        /// the password prompt.
        /// </summary>
        internal void SetPasswordAndOptions(string password, ProtectionOptions options, EnableSelection selection, object protectionKey)
        {
            this.password = password;
            this.options = options;
            this.selection = selection;
            this.protectionKey = protectionKey;
        }

        /// <summary>
        /// The redo flag is not used: a first run and a redo take the same path.
        /// </summary>
        internal override Task<bool> DoWorkAsync(UiJob uiJob, bool redo)
        {
            return ExecuteAsync(uiJob);
        }

        private string Password() { return password; }

        private EnableSelection EnableSelection() { return selection; }

        /// <summary>
        /// True when any bit of the option is set. For example, with options = Contents |
        /// AllowSorting, Has(AllowSorting) is true and Has(AllowFiltering) is false.
        /// </summary>
        private bool Has(ProtectionOptions option) { return (options & option) != 0; }

        private bool Contents() { return Has(ProtectionOptions.Contents); }

        private bool DrawingObjects() { return Has(ProtectionOptions.DrawingObjects); }

        private bool Scenarios() { return Has(ProtectionOptions.Scenarios); }

        private bool UserInterfaceOnly() { return Has(ProtectionOptions.UserInterfaceOnly); }

        private bool AllowFormattingCells() { return Has(ProtectionOptions.AllowFormattingCells); }

        private bool AllowFormattingColumns() { return Has(ProtectionOptions.AllowFormattingColumns); }

        private bool AllowFormattingRows() { return Has(ProtectionOptions.AllowFormattingRows); }

        private bool AllowInsertingColumns() { return Has(ProtectionOptions.AllowInsertingColumns); }

        private bool AllowInsertingRows() { return Has(ProtectionOptions.AllowInsertingRows); }

        private bool AllowInsertingHyperlinks() { return Has(ProtectionOptions.AllowInsertingHyperlinks); }

        private bool AllowDeletingColumns() { return Has(ProtectionOptions.AllowDeletingColumns); }

        private bool AllowDeletingRows() { return Has(ProtectionOptions.AllowDeletingRows); }

        private bool AllowSorting() { return Has(ProtectionOptions.AllowSorting); }

        private bool AllowFiltering() { return Has(ProtectionOptions.AllowFiltering); }

        private bool AllowUsingPivotTables() { return Has(ProtectionOptions.AllowUsingPivotTables); }

        /// <summary>
        /// Checks a typed password by unprotecting with it; a wrong one leaves the sheet protected.
        /// </summary>
        private bool TryUnprotect(string password)
        {
            // Every exception is caught, so any failure of Unprotect, not only a wrong password,
            // gives false.
            try
            {
                Worksheet().Unprotect(password);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
