/// <summary>
/// A dialog that the host shows by name; the host keeps the name and the options it was shown with.
/// </summary>
internal sealed class DialogHandle
{
    internal DialogHandle(string name, DialogOptions options)
    {
        Name = name;
        Options = options;
    }

    internal string Name { get; }

    internal DialogOptions Options { get; }
}
