/// <summary>
/// The long Show overload also fills in the search text, the start cell, the sheet and replace
/// mode.
/// </summary>
internal interface ISearchDialog
{
	void Show();
	void Show(SearchScope scope);
	void Hide();
	void Close();
	void Show(SearchScope scope, SearchOptions options, string findWhat, string replaceWith, int startRow, int startColumn, int sheetIndex, bool replaceMode);
}
