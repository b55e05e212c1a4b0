/*
 * Keeps the five most recent distinct sort operations of a workbook, oldest first; adding a sixth
 * releases and drops the oldest. Find searches newest to oldest, so the latest sort of a range key
 * wins, and null means none matched.
 */
using System.Collections.Generic;

internal class SortHistory
{
	private const int MaxEntries = 5;

	private WorkbookCloser owner;

	private LinkedList<SortOperation> operations;

	internal SortHistory(WorkbookCloser owner)
	{
		this.owner = owner;
		operations = new LinkedList<SortOperation>();
	}

	internal void Add(SortOperation operation)
	{
		// Adding an operation that is already in the list keeps its old position.
		if (!operations.Contains(operation))
		{
			operations.AddLast(operation);
			Trim();
		}
	}

	internal SortOperation Find(string rangeKey)
	{
		LinkedListNode<SortOperation> last = operations.Last;
		while (last != null)
		{
			SortOperation value = last.Value;
			if (string.Equals(value.GetRangeKey(), rangeKey))
			{
				return value;
			}
			last = last.Previous;
		}
		return null;
	}

	private void Trim()
	{
		while (operations.Count > MaxEntries)
		{
			operations.First.Value.Release();
			operations.RemoveFirst();
		}
	}
}
