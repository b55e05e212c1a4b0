/// <summary>
/// Text the host's window received from typing, after its keys went down.
/// </summary>
internal class TextInput
{
    private readonly string text;

    internal TextInput(string text)
    {
        this.text = text;
    }

    internal string Text() { return text; }

    /// <summary>
    /// Whether a handler took the text, so it is not typed.
    /// </summary>
    private bool handled;

    internal bool Handled() { return handled; }

    internal void SetHandled(bool value) { handled = value; }
}
