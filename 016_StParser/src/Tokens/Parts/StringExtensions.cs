namespace StParser.Tokens.Parts;

public static class StringExtensions
{
    /// <summary>
    /// Fills a message template, as string.Format does with the current culture.
    /// </summary>
    public static string Format(this string format, params object[] args) => string.Format(format, args);
}
