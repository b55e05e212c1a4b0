using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Shapes;

/// <summary>
/// The controller's edits begin and end here: the text of the shape a window has selected, or else
/// its active cell.
/// </summary>
internal sealed partial class EditController
{
	internal override IFont EditFont()
	{
		return IsActive() ? Font() : null;
	}

	/// <summary>
	/// Starts an edit in the job's window, once a running edit is committed. A typed text starts
	/// the cell empty in Enter mode; with none, the edit starts from the text there is. False when
	/// no edit starts.
	/// </summary>
	internal async Task<bool> BeginEditAsync(UiJob job, EditTrigger trigger, CaretPlacement placement, EditEnd end, string text)
	{
		if (IsActive() && !await EndEditAsync(job, EditEnd.Commit))
			return false;
		CellFormat window = await job.RunAsync();
		if (window == null || window.Editor == null)
			return false;
		commitMode = end == EditEnd.Commit ? CommitMode.Commit : CommitMode.Cancel;
		IShapeRange shapes = window.ShapeRange();
		if (shapes != null)
		{
			ShapeEditSession shapeSession = new ShapeEditSession(this);
			ShapeTextSession.TextFitting fitting = new ShapeTextSession.TextFitting(shapeSession, window, window.GetShapeController(), trigger, placement, text);
			session = shapeSession;
			if (!fitting.CanEdit())
			{
				Detach();
				return false;
			}
			await shapeSession.ShowEditorAsync(job);
			return true;
		}
		if (!(window.GetSheetView() is Document document) || window.ActiveCell() == null)
			return false;
		CellEditSession cellSession = new CellEditSession(host);
		CellEditor.RangeCell cell = new CellEditor.RangeCell(cellSession, document, placement, EditMode.Enter, text);
		session = cellSession;
		if (await cellSession.BeginEditAsync(job, cell))
			return true;
		Detach();
		return false;
	}

	/// <summary>
	/// Ends the edit as asked; false when the edit goes on (its text was refused).
	/// </summary>
	internal async Task<bool> EndEditAsync(UiJob job, EditEnd end)
	{
		if (!IsActive())
			return true;
		EditSession ending = session;
		bool ended = await ending.EndAsync(job, end);
		if (ended && session == ending)
		{
			host.SetLastOutcome(end == EditEnd.Commit ? EditOutcome.Committed : EditOutcome.Cancelled);
			Detach();
		}
		return ended;
	}

	/// <summary>
	/// Whether an edit is open, and its commit, as the keys of selected shapes call them.
	/// </summary>
	internal bool IsEditOpen() { return IsActive(); }

	internal Task<bool> CommitEditAsync(UiJob job) { return CommitAsync(job); }

	/// <summary>
	/// Ends the edit as the controller was told to end it when it is ended from outside.
	/// </summary>
	internal override void Commit()
	{
		AsyncBridge.Block(EndEditAsync(new UiJob(false, Context(), host), commitMode == CommitMode.Cancel ? EditEnd.Cancel : EditEnd.Commit));
	}
}

/// <summary>
/// The mode of an edit: of the cell editor (Ready, Enter, Edit, Point), and what an edit edits (None, Cell,
/// Shape, Comment).
/// </summary>
internal enum EditMode { None, Ready, Enter, Edit, Point, Cell, Shape, Comment }

/// <summary>
/// What started an edit: typing, F2 or a double click.
/// </summary>
internal enum EditTrigger { Typing, Key, DoubleClick }

/// <summary>
/// Where the caret starts in the text edited.
/// </summary>
internal enum CaretPlacement { End, Start }

/// <summary>
/// How an edit ends: its text written, or dropped.
/// </summary>
internal enum EditEnd { Commit, Cancel }

/// <summary>
/// How the edit running ends when it is ended from outside.
/// </summary>
internal enum CommitMode { None, Commit, Cancel }

/// <summary>
/// How the last edit ended.
/// </summary>
internal enum EditOutcome { None, Committed, Cancelled }
