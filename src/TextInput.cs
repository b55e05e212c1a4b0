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
}
