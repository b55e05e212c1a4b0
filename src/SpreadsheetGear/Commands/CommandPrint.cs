using System;
using System.Collections.Generic;
using SpreadsheetGear.Printing;
using SpreadsheetGear.Charts;

namespace SpreadsheetGear.Commands
{
	/// <summary>
	/// CommandPrint is the base class for commands which print a sheet,
	/// a range or a chart. The command itself does not support undo.
	/// </summary>
	public abstract class CommandPrint : Command
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="sheet">The ISheet to print.</param>
		/// <param name="printWhat">One or more SpreadsheetGear.Printing.PrintWhat flags.</param>
		/// <param name="printPreview">True to display print preview.</param>
		/// <param name="showPrintDialog">True to display the Print dialog.</param>
		public CommandPrint(
			ISheet sheet,
			PrintWhat printWhat,
			bool printPreview,
			bool showPrintDialog)
		{
			// Init runs before the fields are set, so the workbook comes from the sheet argument
			// and a null sheet throws here.
			this.Init(sheet.Workbook);
			_sheet = sheet;
			_printWhat = printWhat;
			_printPreview = printPreview;
			_showPrintDialog = showPrintDialog;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="printables">The objects to print on single ISheet.</param>
		/// <param name="printPreview">True to display print preview.</param>
		/// <param name="showPrintDialog">True to display the Print dialog.</param>
		public CommandPrint(
			ICollection<IPrintable> printables,
			bool printPreview,
			bool showPrintDialog)
		{
			// Only the first printable decides the sheet; the loop always breaks or throws on that
			// first item, so later items are never type-checked here.
			foreach (IPrintable printable in printables)
			{
				if (printable is ISheet)
				{
					_sheet = (ISheet)printable;
					break;
				}
				if (printable is IRange)
				{
					_sheet = ((IRange)printable).Worksheet;
					break;
				}
				if (printable is IChart)
				{
					_sheet = ((IChart)printable).Sheet;
					break;
				}
				// Reached only when the first item is not a sheet, range or chart.
				throw new InvalidOperationException("Invalid printable object.");
			}
			// An empty collection leaves _sheet null, so this line throws a
			// NullReferenceException.
			this.Init(_sheet.Workbook);
			// The collection is stored as passed, so later changes by the caller are seen through
			// Printables.
			_printables = printables;
			_printPreview = printPreview;
			_showPrintDialog = showPrintDialog;
		}

		/// <summary>
		/// Get display text for the command.
		/// </summary>
		public override string DisplayText
		{
			get{return "Print";}	
		}

		/// <summary>
		/// True to display print preview.
		/// </summary>
		public bool IsPrintPreview
		{
			get {return _printPreview;}
		}

		/// <summary>
		/// True to display the Print dialog.
		/// </summary>
		public bool IsShowPrintDialog
		{
			get {return _showPrintDialog;}
		}

		/// <summary>
		/// Return the print object list, null if the command was created
		/// for a single sheet.
		/// </summary>
		public System.Collections.Generic.ICollection<IPrintable> Printables
		{
			get
			{
				return _printables;
			}
		}

		/// <summary>
		/// What to print.
		/// </summary>
		public SpreadsheetGear.Printing.PrintWhat PrintWhat
		{
			get
			{
				return _printWhat;
			}
		}

		/// <summary>
		/// The Worksheet to print.
		/// </summary>
		public ISheet Sheet
		{
			get
			{
				return _sheet;
			}
		}

		/// <summary>
		/// Command execution or undo must be ignored.
		/// </summary>
		public override CommandUndoSupport UndoSupport
		{get{return CommandUndoSupport.Ignore;}}

		/// <summary>
		/// Stays null for the single-sheet constructor, and _printWhat stays at its default for the
		/// collection constructor.
		/// </summary>
		private ICollection<IPrintable> _printables = null;
		private ISheet _sheet;
		private PrintWhat _printWhat;
		private bool _printPreview;
		private bool _showPrintDialog;
	}
}
