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

/// <summary>
/// Where a search looks.
/// </summary>
internal enum SearchScope
{
	Sheet,
	Workbook,
}

/// <summary>
/// How a search compares cell text with what it looks for.
/// </summary>
[System.Flags]
internal enum SearchOptions
{
	None = 0,
	MatchCase = 1,
	MatchEntireCell = 2,
}
