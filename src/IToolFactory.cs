/*
 * Creates tool windows and tool panes, whose types are aliased to IWindow and IPaneWindow.
 */
using ToolPane = IPaneWindow;
using ToolWindow = IWindow;

internal interface IToolFactory
{
	ToolWindow CreateToolWindow();
	ToolPane CreateToolPane();
}
