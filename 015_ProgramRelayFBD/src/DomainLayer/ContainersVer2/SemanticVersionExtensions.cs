namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

internal static class SemanticVersionExtensions
{
    /// <summary>
    /// "1.2.3", "v1.2.3" and "1.2.3-rc1+build" give 1.2.3; the text must not be null, and a text
    /// that holds no version throws FormatException.
    /// </summary>
    public static Version ParseSemanticVersion(this string text)
    {
        if (text == null)
            throw new ArgumentNullException(nameof(text));
        var core = text.Trim().TrimStart('v', 'V').Split('-', '+')[0];
        if (!core.Contains('.'))
            core += ".0";
        if (!Version.TryParse(core, out var version))
            throw new FormatException(text);
        return version;
    }
}
