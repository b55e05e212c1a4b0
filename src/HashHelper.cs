/// <summary>
/// Hash codes that agree with the equality they serve.
/// </summary>
internal static class HashHelper
{
    internal static int Combine(int first, int second) => System.HashCode.Combine(first, second);

    /// <summary>
    /// Texts that are equal ignoring case under the current culture hash alike.
    /// </summary>
    internal static int Combine(string text) => text == null ? 0 : System.StringComparer.CurrentCultureIgnoreCase.GetHashCode(text);
}
