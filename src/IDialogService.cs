using System.Threading.Tasks;
using SpreadsheetGear.Shapes;
using DialogOutcome = MessageResult;
using DialogRequest = EntryFailure;
using MessageKind = WorkbookControllerBase.MessageButtons;

/// <summary>
/// Dialogs and messages, each offered both blocking and as a task.
/// </summary>
internal interface IDialogService
{
	void GetDefaultSize(FormControlType controlType, out double width, out double height);
	void ShowHelp(object context);
	Task<DialogOutcome> ShowDialogAsync(DialogRequest request);
	DialogOutcome ShowMessage(string message, MessageKind kind);
	void ShowError(string message);

	/// <summary>
	/// Sounds the system's warning, as when a name cannot be completed.
	/// </summary>
	void Beep();
	DialogOutcome ShowDialog(DialogRequest request);

	/// <summary>
	/// Asks the user to type a text, hidden when it is a password; null when the user cancels.
	/// </summary>
	Task<string> PromptForTextAsync(string prompt, bool password);

	/// <summary>
	/// Lets the user pick a file to open, starting from the request's file name, and puts the
	/// chosen path in the request.
	/// </summary>
	Task<DialogOutcome> ShowOpenDialogAsync(OpenFileRequest request);

	/// <summary>
	/// Shows the dialog of a selection kind ("Range", "Chart", "Shape" or "Sheet") over the parent:
	/// the target is a dialog name such as "Font", or the object to edit, such as a page setup.
	/// </summary>
	void ShowDialog(string kind, object parent, object target, string page, bool modal, bool applyImmediately);
}
