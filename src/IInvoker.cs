/*
 * Lets callers pass a delegate and its arguments to BeginInvoke, and set status text.
 */
using System;

internal interface IInvoker
{
	void BeginInvoke(Delegate method, object[] args);
	void SetStatusText(string text);
}
