/*
 * Describes one sort: a cell block and range key taken from an IRange, an orientation, a header
 * flag, an ordered list of sort keys and a free tag. Create builds one with a single key, while
 * AddSortKey and InsertSortKey extend the list. After Release the key list is null, so the key
 * methods must not be called on that instance.
 */
using CellBlock = CellRange;
using System.Collections.Generic;
using SpreadsheetGear;

internal class SortOperation
{
	private object tag;

	private string rangeKey;

	private SortOrientation orientation;

	private List<SortKey> sortKeys;

	private CellBlock block;

	private bool hasHeader;

	/// <summary>
	/// Defaults to sorting by rows with no header, no keys and a null range key until SetRange
	/// runs.
	/// </summary>
	internal SortOperation()
	{
		orientation = SortOrientation.Rows;
		sortKeys = new List<SortKey>();
		hasHeader = false;
		block = default(CellBlock);
		rangeKey = null;
	}

	internal static SortOperation Create(IRange range, SortOrientation orientation, bool hasHeader, SortKey sortKey)
	{
		SortOperation obj = new SortOperation();
		obj.SetRange(range);
		obj.orientation = orientation;
		obj.hasHeader = hasHeader;
		obj.sortKeys.Add(sortKey);
		return obj;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal bool HasHeader()
	{
		return hasHeader;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal void SetHasHeader(bool value)
	{
		hasHeader = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal List<SortKey> GetSortKeys()
	{
		return sortKeys;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal SortOrientation GetOrientation()
	{
		return orientation;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal void SetOrientation(SortOrientation value)
	{
		orientation = value;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal CellBlock GetBlock()
	{
		return block;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal string GetRangeKey()
	{
		return rangeKey;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal object GetTag()
	{
		return tag;
	}

	[System.Runtime.CompilerServices.SpecialName]
	internal void SetTag(object value)
	{
		tag = value;
	}

	internal SortKey AddSortKey()
	{
		SortKey sortKey = CreateSortKey();
		// The new key takes the smallest Key number not yet used in this list.
		sortKey.Key = GetFreeKey();
		sortKeys.Add(sortKey);
		return sortKey;
	}

	internal List<SortKey> CloneSortKeys()
	{
		List<SortKey> list = new List<SortKey>(sortKeys.Count);
		for (int i = 0; i < sortKeys.Count; i++)
		{
			SortKey sortKey = sortKeys[i];
			// The copy is made of new SortKey values built from Key, Order and DataOption, not the
			// same list.
			SortKey item = new SortKey(sortKey.Key, sortKey.Order, sortKey.DataOption);
			list.Add(item);
		}
		return list;
	}

	internal SortKey CreateSortKey()
	{
		// A new key starts at Key 0, ascending, with text treated as numbers.
		return new SortKey(0, SortOrder.Ascending, SortDataOption.TextAsNumbers);
	}

	internal void Release()
	{
		sortKeys.Clear();
		sortKeys.TrimExcess();
		sortKeys = null;
		tag = null;
		rangeKey = null;
	}

	internal SortKey InsertSortKey(int index)
	{
		SortKey sortKey = CreateSortKey();
		// Unlike AddSortKey, the inserted key keeps Key 0 even if another key already uses it.
		sortKeys.Insert(index, sortKey);
		return sortKey;
	}

	internal void SetRange(IRange range)
	{
		// The block and the range key are both derived from the same range, so Find in the history
		// matches on this key.
		block = NameValidator.GetCellBlock(range);
		rangeKey = NameValidator.GetRangeKey(range);
	}

	private int GetFreeKey()
	{
		// Counts up from 0 until a free number is found; keys 0, 1 and 3 give 2.
		int key = 0;
		while (IsKeyUsed(key))
		{
			key++;
		}
		return key;
	}

	private bool IsKeyUsed(int key)
	{
		for (int i = 0; i < sortKeys.Count; i++)
		{
			if (sortKeys[i].Key == key)
			{
				return true;
			}
		}
		return false;
	}
}
