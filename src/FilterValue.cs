/// <summary>
/// Captures one cell's displayed text and value for a filter list and classifies it as a date,
/// number or text. Entries are ordered by kind, then non-errors before errors, then by value, then
/// by insertion index. The nested ValueSet collects entries cell by cell and drops blanks and
/// duplicates through a dictionary keyed on the entries themselves. It also counts each kind so
/// callers can choose sort captions and read statistics. Equality uses the date for dates and the
/// display text otherwise, so cells showing the same text become one entry. Add the entries first,
/// then call Sort; Clear empties the set for reuse.
/// </summary>
internal class FilterValue : System.IComparable, System.IEquatable<FilterValue> {
    private readonly FilterValue.ValueSet owner;
    /// <summary>
    /// Stays at Date, the enum's zero value, until Load sets it.
    /// </summary>
    private ValueKind kind;
    private SpreadsheetGear.Advanced.Cells.ValueType valueType;
    private SpreadsheetGear.ValueError error;
    private System.DateTime dateTime;
    private string text;
    private double number;
    /// <summary>
    /// Position at insertion, set by ValueSet.Add; it is the last tiebreak in CompareTo.
    /// </summary>
    private int index;
    internal FilterValue(FilterValue.ValueSet owner) {
        this.owner = owner;
    }
    /// <summary>
    /// The Dictionary in ValueSet reaches this through IEquatable. A date equals only another date
    /// with the same DateTime; anything else compares display text case-insensitively in the
    /// current culture, so a number 1 and a text "1" match.
    /// </summary>
    bool System.IEquatable<FilterValue>.Equals(FilterValue other) {
        if (kind == ValueKind.Date || other.kind == ValueKind.Date) {
            return kind == other.kind && dateTime == other.dateTime;
        }
        return string.Equals(text, other.text, System.StringComparison.CurrentCultureIgnoreCase);
    }
    /// <summary>
    /// Hashes the same parts that Equals compares: kind and date for dates, text otherwise.
    /// </summary>
    public override int GetHashCode() {
        if (kind == ValueKind.Date) {
            return HashHelper.Combine((int)kind, dateTime.GetHashCode());
        }
        return HashHelper.Combine(text);
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal ValueKind GetKind() {
        return kind;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal System.DateTime GetDateTime() {
        return dateTime;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal int GetDay() {
        return dateTime.Day;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal string GetText() {
        return text;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal bool HasTimeParts() {
        // True when the time of day is not midnight; for example, 00:00:30 counts through its
        // seconds.
        return GetHour() > 0 || GetMinute() > 0 || GetSecond() > 0;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal int GetHour() {
        return dateTime.Hour;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal int GetIndex() {
        return index;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal void SetIndex(int value) {
        index = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal bool IsTextEmpty() {
        return string.IsNullOrEmpty(text);
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal bool IsError() {
        return valueType == SpreadsheetGear.Advanced.Cells.ValueType.Error;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal int GetMinute() {
        return dateTime.Minute;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal int GetMonth() {
        return dateTime.Month;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal double GetNumber() {
        return number;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal int GetSecond() {
        return dateTime.Second;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal SpreadsheetGear.ValueError GetError() {
        return error;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal SpreadsheetGear.Advanced.Cells.ValueType GetValueType() {
        return valueType;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal int GetYear() {
        return dateTime.Year;
    }
    /// <summary>
    /// Uses the given cell as scratch space and overwrites its value and format. The serial number
    /// yields the hour with AM/PM and the seconds; the minute is then written as a plain integer so
    /// "00" pads it, turning 5 into "05".
    /// </summary>
    internal void FormatTime(SpreadsheetGear.IRange cell, out string hour, out string minute, out string second) {
        cell.Value = GetNumber();
        cell.NumberFormat = "HH AM/PM";
        hour = cell.Text;
        cell.NumberFormat = "SS";
        second = cell.Text;
        cell.Value = GetMinute();
        cell.NumberFormat = "00";
        minute = cell.Text;
    }
    /// <summary>
    /// Overwrites the cell in the same way to render the year, the full month name and a two-digit
    /// day from the serial number.
    /// </summary>
    internal void FormatDate(SpreadsheetGear.IRange cell, out string year, out string month, out string day) {
        cell.Value = GetNumber();
        cell.NumberFormat = "YYYY";
        year = cell.Text;
        cell.NumberFormat = "MMMM";
        month = cell.Text;
        cell.NumberFormat = "DD";
        day = cell.Text;
    }
    /// <summary>
    /// Reads the cell's displayed text, normalized, for every value type, then sets kind from the
    /// value. Errors keep their code and count as text, and logicals become 1 or 0. Numbers become
    /// dates only when the cell has a date format and the serial is valid under the workbook's 1900
    /// or 1904 date system. For dates, number keeps the serial, and CompareTo sorts by it.
    /// </summary>
    internal void Load(SpreadsheetGear.IRange cell, SpreadsheetGear.Advanced.Cells.IValue value) {
        valueType = value.Type;
        RangeAdapter worksheet = (RangeAdapter)cell.Worksheet;
        CellText cellText;
        worksheet.GetCellText(cell.Row, cell.Column, out cellText);
        cellText.Normalize();
        text = cellText.ToString();
        switch (valueType) {
        // Other value types keep the default kind, Date, with no date set.
        default:
            return;
        case SpreadsheetGear.Advanced.Cells.ValueType.Error:
            error = value.Error;
            kind = ValueKind.Text;
            return;
        case SpreadsheetGear.Advanced.Cells.ValueType.Logical:
            kind = ValueKind.Number;
            number = value.Logical != false ? 1 : 0;
            return;
        case SpreadsheetGear.Advanced.Cells.ValueType.Number:
            number = value.Number;
            SpreadsheetGear.IWorkbook workbook;
            SpreadsheetGear.NumberFormatType formatType = cell.NumberFormatType;
            if (formatType == SpreadsheetGear.NumberFormatType.Date || formatType == SpreadsheetGear.NumberFormatType.DateTime) {
                workbook = worksheet.GetWorkbook();
                if (DateValidator.IsValidSerial(number, workbook.Date1904)) {
                    dateTime = workbook.NumberToDateTime(number);
                    kind = ValueKind.Date;
                    return;
                }
                kind = ValueKind.Number;
                return;
            }
            kind = ValueKind.Number;
            return;
        case SpreadsheetGear.Advanced.Cells.ValueType.Text:
            kind = ValueKind.Text;
            return;
        }
    }
    /// <summary>
    /// Orders by kind in enum order, so dates come before numbers and numbers before texts. Within
    /// a kind, non-errors come before errors, and errors sort by error code. Dates and numbers then
    /// sort by value, and equal values fall back to insertion order. Text returns the
    /// current-culture, case-insensitive comparison directly, so equal texts never reach the index
    /// tiebreak.
    /// </summary>
    int System.IComparable.CompareTo(object obj) {
        FilterValue other = (FilterValue)obj;
        ValueKind otherKind = other.GetKind();
        if (kind < otherKind) {
            return -1;
        }
        if (kind > otherKind) {
            return 1;
        }
        bool isError = this.IsError();
        bool otherIsError = other.IsError();
        if (isError && !otherIsError) {
            return 1;
        }
        if (otherIsError && !isError) {
            return -1;
        }
        if (isError) {
            SpreadsheetGear.ValueError otherError = other.GetError();
            if (error < otherError) {
                return -1;
            }
            if (error > otherError) {
                return 1;
            }
        }
        if (kind == ValueKind.Date || kind == ValueKind.Number) {
            double otherNumber = other.GetNumber();
            if (number < otherNumber) {
                return -1;
            }
            if (number > otherNumber) {
                return 1;
            }
        } else if (kind == ValueKind.Text) {
            return string.Compare(text, other.GetText(), System.StringComparison.CurrentCultureIgnoreCase);
        }
        int otherIndex = other.GetIndex();
        if (index < otherIndex) {
            return -1;
        }
        if (index > otherIndex) {
            return 1;
        }
        return 0;
    }
    internal class ValueSet {
        /// <summary>
        /// Entries in insertion order until Sort reorders them; GetItem indexes this list.
        /// </summary>
        private readonly System.Collections.Generic.List<FilterValue> items;
        /// <summary>
        /// Maps each entry to itself so Add can detect duplicates through FilterValue equality.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<FilterValue, FilterValue> lookup;
        private int dateCount;
        private int timeCount;
        private int numberCount;
        private int textCount;
        private bool hasBlanks;
        internal ValueSet() {
            items = new System.Collections.Generic.List<FilterValue>();
            lookup = new System.Collections.Generic.Dictionary<FilterValue, FilterValue>();
        }
        [System.Runtime.CompilerServices.SpecialName]
        internal FilterValue GetItem(int position) {
            return items[position];
        }
        [System.Runtime.CompilerServices.SpecialName]
        internal ValueKind GetDominantKind() {
            // Dates win only with strictly more than both numbers and texts, and numbers need
            // strictly more than texts; ties go to Text. For example, 3 dates, 3 numbers and 1
            // text give Number.
            ValueKind result = ValueKind.Text;
            if (dateCount > numberCount && dateCount > textCount) {
                result = ValueKind.Date;
            } else if (numberCount > textCount) {
                result = ValueKind.Number;
            }
            return result;
        }
        [System.Runtime.CompilerServices.SpecialName]
        internal int GetCount() {
            return items.Count;
        }
        [System.Runtime.CompilerServices.SpecialName]
        internal bool HasItems() {
            return GetCount() > 0;
        }
        [System.Runtime.CompilerServices.SpecialName]
        internal bool HasDates() {
            return dateCount > 0;
        }
        [System.Runtime.CompilerServices.SpecialName]
        internal bool AllDates() {
            // Error entries are in items but not in the counts, so any error in the set makes this
            // false.
            return this.HasDates() && dateCount == GetCount();
        }
        [System.Runtime.CompilerServices.SpecialName]
        internal bool HasTimes() {
            return timeCount > 0;
        }
        [System.Runtime.CompilerServices.SpecialName]
        internal bool HasNumbers() {
            return numberCount > 0;
        }
        [System.Runtime.CompilerServices.SpecialName]
        internal bool HasTexts() {
            return textCount > 0;
        }
        [System.Runtime.CompilerServices.SpecialName]
        internal bool AllTexts() {
            // As with AllDates, a stored error entry makes this false.
            return HasTexts() && textCount == GetCount();
        }
        [System.Runtime.CompilerServices.SpecialName]
        internal bool HasBlanks() {
            return hasBlanks;
        }
        internal void Clear() {
            items.Clear();
            lookup.Clear();
            dateCount = timeCount = numberCount = textCount = 0;
            hasBlanks = false;
        }
        internal void Add(SpreadsheetGear.IRange cell, SpreadsheetGear.Advanced.Cells.IValue value) {
            // A null value marks the set as having blanks and adds nothing.
            if (value != null) {
                FilterValue item = new FilterValue(this);
                item.Load(cell, value);
                bool isNew = true;
                // Cells whose displayed text is empty count as blanks and are not stored.
                if (!item.IsTextEmpty()) {
                    if (!lookup.ContainsKey(item)) {
                        // The index is the list position at insertion and serves as the last sort
                        // tiebreak.
                        item.SetIndex(GetCount());
                        items.Add(item);
                        lookup.Add(item, item);
                    } else {
                        isNew = false;
                    }
                } else {
                    hasBlanks = true;
                    isNew = false;
                }
                // Duplicates, blanks and errors leave the counts unchanged. timeCount is a subset
                // of dateCount.
                if (isNew && !item.IsError()) {
                    switch (item.GetKind()) {
                    case ValueKind.Date:
                        dateCount++;
                        if (item.HasTimeParts()) {
                            timeCount++;
                        }
                        break;
                    case ValueKind.Number:
                        numberCount++;
                        break;
                    case ValueKind.Text:
                        textCount++;
                        break;
                    }
                }
            } else {
                hasBlanks = true;
            }
        }
        internal void Sort() {
            // Uses FilterValue's IComparable ordering.
            items.Sort();
        }
        /// <summary>
        /// The sort captions follow the kind most values have: "First to Last" for dates, "A to Z" for text.
        /// </summary>
        internal bool UsesFirstToLast() {
            return GetDominantKind() == ValueKind.Date;
        }
        internal bool IsText() {
            return GetDominantKind() == ValueKind.Text;
        }
        internal ValueStatistics Statistics() {
            // The counts are passed as values, so later calls to Add leave the returned statistics
            // unchanged.
            return new ValueStatistics(dateCount, timeCount, numberCount, textCount, hasBlanks);
        }
    }
}
/// <summary>
/// The kinds of filter values, in the order the filter list shows them.
/// </summary>
internal enum ValueKind {
    /// <summary>
    /// Date is the zero value, so CompareTo places it first and a FilterValue that was never loaded
    /// reports it.
    /// </summary>
    Date, Number, Text
}
