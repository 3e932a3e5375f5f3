/*
 * Reads resources from a device update package stored as a zip archive. Only the archive path is
 * kept. Each method opens the archive anew and disposes it before returning, so no file handle
 * stays open between calls.
 */
using System;
using System.Drawing;
using System.Linq;
using Ionic.Zip;
using IO = System.IO;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2;

/// <summary>
/// Предоставляет репозиторий для получения ресурсов пакета обновления.
/// </summary>
public sealed class DevicePacketResourceRepository : IDevicePacketResourceRepository
{
    private readonly string _devicePacketFileName;

    /// <summary>
    /// Инициализирует экземпляр <see cref="DevicePacketResourceRepository"/>.
    /// </summary>
    /// <param name="zipFileName">Путь к zip-архиву пакета обновления.</param>
    public DevicePacketResourceRepository(string zipFileName)
    {
        _devicePacketFileName = zipFileName;
    }

    /// <inheritdoc/>
    public void ExtractAllResourcesTo(string path)
    {
        using var device = new ZipFile(_devicePacketFileName);

        // Files already at the target path are replaced without prompting.
        device.ExtractAll(path, ExtractExistingFileAction.OverwriteSilently);
    }

    /// <inheritdoc/>
    public Bitmap LoadDeviceImage(string imageName)
    {
        using var device = new ZipFile(_devicePacketFileName);
        // Compares only the file-name part, ignoring folders and case, and takes the first match.
        // For example, the entry "img/Dev.PNG" matches "dev.png".
        var imageEntry = device.Entries.FirstOrDefault(item => string.Equals(IO::Path.GetFileName(item.FileName), imageName, StringComparison.OrdinalIgnoreCase))
                         ?? throw new IO::FileNotFoundException(imageName);
        using var stream = new IO::MemoryStream();
        imageEntry.Extract(stream);
        // Extract leaves the position at the end, so without this rewind FromStream would read
        // nothing.
        stream.Position = 0;
        // The bitmap is copied so that it does not hold the stream it was read from.
        using var image = Image.FromStream(stream);
        // The caller owns the returned Bitmap and must dispose it.
        return new Bitmap(image);
    }

    /// <inheritdoc/>
    public void ExtractFirmwareFilesTo(string path)
    {
        if (!IO::Directory.Exists(path))
        {
            // CreateDirectory also creates any missing parent folders.
            IO::Directory.CreateDirectory(path);
        }

        using var device = new ZipFile(_devicePacketFileName);
        const string firmwareInfoFileName = "firmware.ver";
        const string firmwareCodeFileName = "firmware.fw";
        // Needs an exact, case-sensitive match on the full entry name, so only an entry at the
        // archive root is found.
        var firmwareInfoEntry = device.Entries.FirstOrDefault(item => string.Equals(item.FileName, firmwareInfoFileName));
        if (firmwareInfoEntry is null)
        {
            // The version file is required, but the code file below is optional and is skipped if
            // it is absent.
            throw new FirmwareNotFoundException(Resources.FirmwareFileIsMissingInPackage);
        }

        firmwareInfoEntry.Extract(path, ExtractExistingFileAction.OverwriteSilently);

        var firmwareCodeEntry = device.Entries.FirstOrDefault(item => string.Equals(item.FileName, firmwareCodeFileName));
        if (firmwareCodeEntry != null)
        {
            firmwareCodeEntry.Extract(path, ExtractExistingFileAction.OverwriteSilently);
        }
    }
}
