public static class StringExtensions
{
    private static readonly char[] InvalidWindowsCharacters = { '<', '>', ':', '"', '/', '\\', '|', '?', '*' };

    /// <summary>
    /// True if Windows would refuse the text as a file name: a reserved or control character.
    /// </summary>
    public static bool ContainsInvalidWindowsCharacter(this string text)
    {
        foreach (char c in text)
        {
            if (c < ' ' || System.Array.IndexOf(InvalidWindowsCharacters, c) >= 0)
                return true;
        }

        return false;
    }
}
