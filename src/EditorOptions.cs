/// <summary>
/// The host's options for editing text.
/// </summary>
internal sealed class EditorOptions
{
    internal bool TracksReferences { get; set; } = true;

    internal bool CompletesNames { get; set; } = true;
}
