/// <summary>
/// A button of a dialog or drop-down that the host hands to the model it shows, named as the model knows it
/// (for example "buttonOK").
/// </summary>
internal sealed class DialogButton
{
    internal DialogButton(string name)
    {
        Name = name;
    }

    internal string Name { get; }
}
