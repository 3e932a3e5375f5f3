using System.IO;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.OnlineResources;

internal class OldComponentFileNameConverter
{
    internal const string OldComponentPostfix = "(old)";
    
    /// <summary>
    /// Returns the name unchanged if already marked; "A.xml" becomes "A (old).xml".
    /// </summary>
    public string Add(string fileName)
    {
        if (IsOldComponent(fileName))
        {
            return fileName;
        }

        return Path.GetFileNameWithoutExtension(fileName) + $" {OldComponentPostfix}" + Path.GetExtension(fileName);
    }

    /// <summary>
    /// Strips the marker and trailing spaces from the name only: "A (old).xml" becomes "A.xml".
    /// </summary>
    public string Remove(string fileName) =>
        Path.GetFileNameWithoutExtension(fileName).Replace(OldComponentPostfix, string.Empty).TrimEnd(' ') + Path.GetExtension(fileName);

    /// <summary>
    /// Checks the file's own name, so a marker in a directory name does not count.
    /// </summary>
    public bool IsOldComponent(string fileName) => Path.GetFileName(fileName).Contains(OldComponentPostfix);
}
