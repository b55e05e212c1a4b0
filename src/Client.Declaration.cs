/// <summary>
/// The key handler (also named 觫 and KeyHandler). Its body is Client.cs, not yet in the build; this
/// part lets the views name it.
/// </summary>
internal abstract partial class Client
{
}
