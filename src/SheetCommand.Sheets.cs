/*
 * Defines sheet-level workbook commands on a common base that stores one ISheet and passes its
 * workbook to Command. Copy, move and rename do their work synchronously in Execute. Delete,
 * chart-sheet protection and visibility override DoWorkAsync, sending a first run to ExecuteAsync
 * and handling a redo themselves, with the sheet change posted to the UI thread or routed through
 * a password UI. The aliases at the top let the nested classes name the base as CommandBaseSheets
 * and the job type as UIJob.
 */
using System;
using SpreadsheetGear;
using SpreadsheetGear.Commands;
using System.Threading.Tasks;
using System.Threading.Tasks.Sources;
using CommandBaseSheets = SheetCommand;
using UIJob = UiJob;

//===========================================================================================
internal abstract partial class SheetCommand : Command 
{
	/// <summary>
	/// The sheet's workbook goes to Command, so a null sheet throws before the field is set.
	/// </summary>
	internal SheetCommand(ISheet sheet) : base(sheet.Workbook)
	{
		this.sheet = sheet;
	}
    //---------------------------------------------------------------------------------------
    protected new ISheet Sheet { get { return sheet; } }
    //---------------------------------------------------------------------------------------
    protected IChartSheet ChartSheet() { return sheet as IChartSheet; }
    //---------------------------------------------------------------------------------------
    protected WorkbookCloser UIM { get { return UIManager; } }
    //---------------------------------------------------------------------------------------
    //privates
    ISheet sheet;

	//===========================================================================================
	internal class CopySheet : CommandBaseSheets
	{
		/// <summary>
		/// CopyBefore and CopyAfter are called on Sheet with SourceSheet as the argument, so Sheet
		/// is the one copied and SourceSheet marks where the copy is placed.
		/// </summary>
		internal CopySheet(ISheet Sheet, ISheet SourceSheet, bool before) 
			: base(Sheet)
		{ m_SourceSheet = SourceSheet; m_before = before; }

        public override string DisplayText { get { return "Copy Sheet"; } }
		public override CommandUndoSupport UndoSupport { get { return CommandUndoSupport.Ignore; } }
		protected override bool Execute() //execute the command (main function)
		{
			// before = true places the copy ahead of m_SourceSheet, false places it after.
			m_copy = m_before ? Sheet.CopyBefore(m_SourceSheet) : Sheet.CopyAfter(m_SourceSheet);
			return true;
		}
		ISheet m_copy;
		ISheet m_SourceSheet;
		bool m_before;
	}
	//===========================================================================================
	internal partial class DeleteSheet : CommandBaseSheets
	{
		internal DeleteSheet(ISheet sheet) : base(sheet)
		{
		}

        public override string DisplayText { get { return "Delete Sheet"; } }
        public override CommandUndoSupport UndoSupport { get { return CommandUndoSupport.None; } }
        internal async override Task<bool> DoWorkAsync(UIJob uiJob, bool redo)
        {
            // A first run asks the user through ExecuteAsync; a redo repeats the work directly.
            if (!redo)
                return await ExecuteAsync(uiJob);
            // The deletion is wrapped in a local function so it can be handed to the UI-thread
            // invoker rather than run on the current thread.
            void action() => Sheet.Delete();
            // The deletion is posted only after AsyncBridge.Job.DoAsync has completed.
            await AsyncBridge.Job.DoAsync();
            await InvokeOnUIThreadInRangeSetAsync(uiJob, action);
            return true;
        }
    }
    //===========================================================================================
    internal class CommandMoveSheet : CommandBaseSheets
	{
		/// <summary>
		/// As with copying, Sheet is the sheet moved and SourceSheet is the anchor it is placed
		/// next to.
		/// </summary>
		internal CommandMoveSheet(ISheet Sheet, ISheet SourceSheet, bool before) 
			: base(Sheet) { m_SourceSheet = SourceSheet; m_before = before; }

        public override string DisplayText { get { return "Move Sheet"; } }
        public override CommandUndoSupport UndoSupport { get { return CommandUndoSupport.None; } }
		protected override bool Execute() //execute the command (main function)
		{
			// When the anchor belongs to another workbook, the result is a new copy there and
			// Sheet is deleted, so m_move can differ from Sheet.
			m_move = m_before ? Sheet.MoveBefore(m_SourceSheet) : Sheet.MoveAfter(m_SourceSheet);
			return true;
		}
		ISheet m_move;
		ISheet m_SourceSheet;
		bool m_before;
	}
    //===========================================================================================
    internal partial class ProtectChartSheet : CommandBaseSheets
	{
		/// <summary>
		/// Protects the chart sheet, or unprotects it when the options protect nothing; it only
		/// accepts chart sheets.
		/// </summary>
		internal ProtectChartSheet(IChartSheet sheet) : base(sheet)
		{}

        public override string DisplayText { get { return "Protect Chart Sheet"; } }
        public override CommandUndoSupport UndoSupport { get { return CommandUndoSupport.None; } }
        /// <summary>
        /// Must be called before a redo, since DoWorkAsync passes the stored userInterface object
        /// on to UpdateUIWorkAsync.
        /// </summary>
        internal void SetPasswordAndOptions(string password, ProtectionOptions protectionOptions,
			object userInterface)
		{
            this.password = password;
            protectionFlags = protectionOptions;
			// The user-interface object is kept as an opaque key; this class never reads its
			// members itself.
			protectionKey = userInterface;
		}
        internal async override Task<bool> DoWorkAsync(UIJob uiJob, bool redo)
        {
            // A first run protects or unprotects through ExecuteAsync; a redo unprotects through
            // the password UI.
            if (!redo)
                return await ExecuteAsync(uiJob);
            // _updateUIWork is the callback UpdateUIWorkAsync runs with the stored key as its
            // state.
            await UpdateUIWorkAsync(uiJob, _updateUIWork, protectionKey);
            return true;
        }
        /// <summary>
        /// Unprotects with the password the UI supplies; a wrong password or any other exception
        /// sets pUi.Cancel instead of propagating, so the redo still returns true.
        /// </summary>
        Task _updateUIWork(UIJob uiJob, object state, ProtectuserInterface pUi)
        {
            try
            {
                // ChartSheet() is not null here because the constructor accepts only an
                // IChartSheet.
                ChartSheet().Unprotect(pUi.GetPassword());
            }
            catch (System.Exception) { pUi.Cancel = true; }
            // Returns AsyncBridge.Job as the awaited task whether the unprotect succeeded or was
            // cancelled.
            return AsyncBridge.Job;
        }
        string Password() { return password; }
        /// <summary>
        /// Each flag property tests one bit: with DrawingObjects and Contents set,
        /// ProtectDrawingObjects and ProtectContents are true and ProtectScenarios is false.
        /// </summary>
        bool ProtectDrawingObjects { get { return (protectionFlags & ProtectionOptions.DrawingObjects) != 0; } }
        bool ProtectScenarios { get { return (protectionFlags & ProtectionOptions.Scenarios) != 0; } }
        bool ProtectContents { get { return (protectionFlags & ProtectionOptions.Contents) != 0; } }
        object protectionKey;
        ProtectionOptions protectionFlags;
        string password;
    }
    //===========================================================================================
    internal class CommandRenameSheet : CommandBaseSheets
	{
		internal CommandRenameSheet(ISheet sheet, string name) : base(sheet)
		{ m_name = name; }

        public override string DisplayText { get { return "Rename Sheet"; } }
        public override CommandUndoSupport UndoSupport { get { return CommandUndoSupport.Ignore; } }
        protected override bool Execute() //execute the command (main function)
		{
			Sheet.Name = m_name;
			return true;
		}
		string m_name;
	}
	//===========================================================================================
	internal partial class SetSheetVisibility : CommandBaseSheets
	{
		internal SetSheetVisibility(ISheet Sheet, SheetVisibility visibility) : base(Sheet)
		{ this.visibility = visibility; }

        public override string DisplayText
        {
            get
            {
                // Any value outside the three named cases also reads as "Sheet Visible".
                switch (visibility)
                {
                    case SheetVisibility.Visible:	return "Sheet Visible";
                    case SheetVisibility.Hidden:	return "Sheet Hidden";
                    case SheetVisibility.VeryHidden:	return "Sheet Very Hidden";
                    default:						return "Sheet Visible";
                }
            }
        }
        public override CommandUndoSupport UndoSupport { get { return CommandUndoSupport.None; } }
        internal async override Task<bool> DoWorkAsync(UIJob uiJob, bool redo)
        {
            // A first run asks the user through ExecuteAsync; a redo repeats the work directly.
            if (!redo)
                return await ExecuteAsync(uiJob);
            await AsyncBridge.Job.DoAsync();
            // On a redo the stored visibility is assigned again on the UI thread, after the bridge
            // job has completed.
            await InvokeOnUIThreadInRangeSetAsync(uiJob, () => Sheet.Visible = visibility);
            return true;
        }
        SheetVisibility visibility;
	}
	//===========================================================================================
}
