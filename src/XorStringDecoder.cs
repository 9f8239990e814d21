/// <summary>
/// Gives back the strings that the code keeps hidden as they are handed to it.
/// </summary>
internal static class XorStringDecoder
{
    /// <summary>
    /// Returns <paramref name="text"/> unchanged; <paramref name="key"/> is not used.
    /// </summary>
    public static string Decode(string text, int key)
    {
        return text;
    }
}
