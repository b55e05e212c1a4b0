/// <summary>
/// The scroll layout and hit tester of a view (also named HitTestProvider and 鱗). Its body is in
/// SpreadsheetGear.Internal.cs, not yet in the build; this part lets the views name it.
/// </summary>
internal abstract partial class ScrollBarManager
{
}
