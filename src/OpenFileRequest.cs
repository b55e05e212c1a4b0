/// <summary>
/// What the host's Open dialog starts with and, once the user has picked a file, its path.
/// </summary>
internal sealed class OpenFileRequest
{
    private string fileName;
    private object owner;

    internal string GetFileName() { return fileName; }
    internal void SetFileName(string value) { fileName = value; }
    internal object GetOwner() { return owner; }
    internal void SetOwner(object value) { owner = value; }
}
