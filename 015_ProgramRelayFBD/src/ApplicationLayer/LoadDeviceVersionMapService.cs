/*
 * Gathers device version entries from an XML file and then from the current user's registry, and
 * returns them as one list.
 */
using System.Windows.Forms;
using System.Xml.Serialization;
using Microsoft.Win32;

namespace ProgramRelayFBD.ApplicationLayer;

internal sealed class LoadDeviceVersionMapService
{
    public IEnumerable<VersionSchema> Load()
    {
        var versionItems = new List<VersionSchema>();
        // The path is taken three levels up from the working directory; when no file is there,
        // mapVersion.xml beside the executable is used instead.
        var mapVersionFilePath = Path.Combine(Path.GetDirectoryName($"..\\..\\..\\")!, @"Input\Jalmenex Logic\mapVersion.xml");

        if (!File.Exists(mapVersionFilePath))
        {
            mapVersionFilePath = Path
                .Combine(Path.GetDirectoryName(Application.ExecutablePath)!, "mapVersion.xml");
        }

        // A missing file is skipped so that registry entries are still read; other errors, such as
        // malformed XML, propagate to the caller.
        try
        {
            using Stream stream = new FileStream(mapVersionFilePath, FileMode.Open, FileAccess.Read);
            var xmlSerializer = new XmlSerializer(typeof(List<VersionSchema>));
            versionItems.AddRange((List<VersionSchema>)xmlSerializer.Deserialize(stream)!);
        }
        catch (FileNotFoundException)
        {
            // ignore:)
        }

        using var subKey = Registry.CurrentUser.OpenSubKey(@"Software\JALMENEX\JALMENEX Logic\Firmwares");
        if (subKey is not null)
        {
            // Each subkey name is paired with its Version value; subkeys without that value are
            // dropped.
            versionItems.AddRange(subKey.GetSubKeyNames()
                .Select(item =>
                {
                    using var itemKey = subKey
                        .OpenSubKey(item);
                    var value = itemKey?
                        .GetValue("Version", null);

                    if (value is null)
                    {
                        return null;
                    }
                    return new VersionSchema(item, value.ToString()!);
                }).Where(item => item is not null)!);
        }
        return versionItems;
    }
}
