using System.Collections.Generic;
using SpreadsheetGear;

/// <summary>
/// A value waiting to be written to its target (a range) by the controller's edit queue.
/// </summary>
internal sealed class PendingEdit
{
    private readonly object target;
    private object value;

    internal PendingEdit(object target)
    {
        this.target = target;
    }

    internal void SetValue(object value)
    {
        this.value = value;
    }

    internal void Apply()
    {
        ((IRange)target).Value = value;
    }

    /// <summary>
    /// Edits in the order they were queued.
    /// </summary>
    internal sealed class Queue
    {
        private readonly LinkedList<PendingEdit> edits = new LinkedList<PendingEdit>();

        internal void Add(PendingEdit edit)
        {
            edits.AddLast(edit);
        }

        internal PendingEdit TakeNext()
        {
            if (edits.Count == 0)
                return null;
            PendingEdit edit = edits.First.Value;
            edits.RemoveFirst();
            return edit;
        }
    }
}
