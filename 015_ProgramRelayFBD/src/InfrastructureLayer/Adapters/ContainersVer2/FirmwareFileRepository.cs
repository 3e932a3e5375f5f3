/*
 * Finds the package of a device and reads its firmware from it. FindPacketFileName takes the
 * target path when the provider gives one. Otherwise it takes the first package whose description
 * has the same DEV, ignoring case, searching the devices folder before the modules folder.
 * LoadByDeviceDescription reads both the version and the image and returns a Firmware only when
 * both exist, while LoadVersionOnlyByDeviceDescription reads only the version entry. Each call
 * searches again, and nothing is cached.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.FirmwareAggregate;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    /// <summary>
    /// Прошивки приборов и модулей из их пакетов: версия в записи firmware.ver, образ в записи
    /// firmware.fw. Пакет узнается по DEV описания: прежде тот, из которого взята цель прибора;
    /// прибор без пакета или без прошивки в нем дает null.
    /// </summary>
    public sealed class FirmwareFileRepository : IFirmwareRepository
    {
        private const string VersionEntryName = "firmware.ver";
        private const string FirmwareEntryName = "firmware.fw";

        private readonly DeviceDescriptionFileRepository _deviceDescriptionFileRepository;
        private readonly IPackagePathProvider _packagePathProvider;
        private readonly ITargetPathProvider _targetPathProvider;

        public FirmwareFileRepository(DeviceDescriptionFileRepository deviceDescriptionFileRepository, IPackagePathProvider packagePathProvider,
            ITargetPathProvider targetPathProvider)
        {
            // All three dependencies are required, and a null one throws at construction.
            _deviceDescriptionFileRepository = deviceDescriptionFileRepository ?? throw new ArgumentNullException(nameof(deviceDescriptionFileRepository));
            _packagePathProvider = packagePathProvider ?? throw new ArgumentNullException(nameof(packagePathProvider));
            _targetPathProvider = targetPathProvider ?? throw new ArgumentNullException(nameof(targetPathProvider));
        }

        public Firmware LoadByDeviceDescription(DeviceDescription description)
        {
            var packetFileName = FindPacketFileName(description);
            var version = LoadVersion(packetFileName);
            // A package that has a version but no image still gives null, like a package that is
            // missing altogether.
            var data = packetFileName == null ? null : Zipper.ExtractEntry(FirmwareEntryName, packetFileName);
            return version == null || data == null ? null : new Firmware(version, data);
        }

        public FirmwareVersion LoadVersionOnlyByDeviceDescription(DeviceDescription description)
        {
            return LoadVersion(FindPacketFileName(description));
        }

        private static FirmwareVersion LoadVersion(string packetFileName)
        {
            // A missing package or a missing version entry gives null before any parsing.
            var versionFile = packetFileName == null ? null : Zipper.ExtractEntry(VersionEntryName, packetFileName);
            if (versionFile == null)
                return null;

            using var reader = new StringReader(Encoding.UTF8.GetString(versionFile));
            // Only the first line of the version file is parsed, and an empty file passes an empty
            // string.
            return FirmwareVersion.FromString(reader.ReadLine() ?? string.Empty, false);
        }

        private string FindPacketFileName(DeviceDescription description)
        {
            // A target path skips the search entirely. SelectMany lists the modules folder only
            // when the devices folder has no match, so a device package wins over a module package
            // with the same DEV.
            return _targetPathProvider.GetTargetPathByDevValue(description.Dev) ?? new[] { _packagePathProvider.GetDevicePackagesPath(), _packagePathProvider.GetModulePackagesPath() }
                .SelectMany(path => _deviceDescriptionFileRepository.LoadFromPath(path))
                .Where(item => string.Equals(item.description.Dev, description.Dev, StringComparison.OrdinalIgnoreCase))
                .Select(item => item.path)
                .FirstOrDefault();
        }
    }
}
