using System.Collections.Generic;
using System.Threading.Tasks;
using SpreadsheetGear;
using SpreadsheetGear.Commands;
using SpreadsheetGear.Printing;

/// <summary>
/// Platform hooks for printing and clipboard data, so the shared code does not depend on one UI
/// toolkit.
/// </summary>
internal interface IPlatformServices
{
	bool IsPrintingSupported { get; }
	bool IsPrintPreviewSupported { get; }
	bool ShowsPrintDialog { get; }

	/// <summary>
	/// The two overloads mirror the two CommandPrint constructors.
	/// </summary>
	Command CreatePrintCommand(ISheet sheet, PrintWhat printWhat, bool printPreview, bool showPrintDialog);
	Command CreatePrintCommand(ICollection<IPrintable> printables, bool printPreview, bool showPrintDialog);

	/// <summary>
	/// True inside the running application, whose clipboard keeps our own formats; false in a host
	/// that shares the clipboard as text only.
	/// </summary>
	bool IsApp();
	object GetDispatcher();

	void Reset();
	void Flush();

	/// <summary>
	/// Async and sync reads come in pairs so callers can pick by context.
	/// </summary>
	Task<object> ReadDataAsync(string format);
	object ReadData(string format);
	Task<string> ReadTextAsync();
	void WriteData(object data, string format, string text);
}
