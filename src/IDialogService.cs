using System.Threading.Tasks;
using SpreadsheetGear.Shapes;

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
	DialogOutcome ShowDialog(DialogRequest request);
}
