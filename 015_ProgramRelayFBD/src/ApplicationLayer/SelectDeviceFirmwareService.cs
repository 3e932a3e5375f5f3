/*
 * Builds the device and module choices for firmware selection, passes them to a selection form and
 * returns whatever the form returns. Version schemas are keyed by their hex Id, and each choice
 * pairs a description with a firmware version string. That version comes from the matching schema,
 * or from the firmware repository for the ContainersVer2System family. Device descriptions come
 * from the connected device alone or from all device targets except macros, while module
 * descriptions come from ModuleDescriptionAgent. The helpers return deferred sequences, so lookups
 * run only when the sequences are enumerated.
 */
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.ApplicationLayer.BoundaryDataObjects;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.Proxies;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer
{
    public class SelectDeviceFirmwareService : ISelectDeviceFirmwareService
    {
        private const uint Pr110M01VersionId = 0xDC88;
        private const uint Pr110VersionId = 0xDE88;

        private readonly IFirmwareRepository _firmwareRepository;
        private readonly IDeviceTargetRepository _deviceTargetRepository;
        private readonly IShowSelectFirmwareForm _showSelectFirmwareForm;

        public SelectDeviceFirmwareService(IFirmwareRepository firmwareRepository,
            IDeviceTargetRepository deviceTargetRepository,
            IShowSelectFirmwareForm showSelectFirmwareForm)
        {
            _firmwareRepository = firmwareRepository;
            _deviceTargetRepository = deviceTargetRepository;
            _showSelectFirmwareForm = showSelectFirmwareForm;
        }

        public DeviceDescriptionData SelectBy(DeviceDescription? connectedDeviceDescription, IEnumerable<VersionSchema> mapVersions, Device? mainDevice)
        {
            // Each Id is read as hex, so "DE88" becomes key 0xDE88; a non-hex Id, a value above
            // 0xFFFF or two schemas with the same key make this throw.
            var mapVersion = mapVersions.ToDictionary(key => ushort.Parse(key.Id, NumberStyles.HexNumber));
            var description = ModuleDescriptionAgent.Instance
                .GetModuleDescriptions()
                .ToList();

            // With no connected device, every non-macro target is offered; otherwise the list
            // holds at most the connected device.
            var allDevices = connectedDeviceDescription == null
                ? GetAllDevices(mapVersion, _deviceTargetRepository.GetAllButMacro().Select(item => item.GetDeviceDescription()).ToArray())
                : GetByConnectedDeviceDescription(connectedDeviceDescription, mapVersion);
            var allModules = GetAllModules(mapVersion, description);

            return _showSelectFirmwareForm.Show(mainDevice, connectedDeviceDescription, allDevices, allModules);
        }

        private IEnumerable<DeviceDescriptionFirmwareVersion> GetAllDevices(Dictionary<ushort, VersionSchema> mapVersion, IReadOnlyCollection<DeviceDescription> deviceDescriptions)
        {
            // Each schema yields at most one device, matched by its loader version.
            foreach (var versionScheme in mapVersion)
            {
                var id = versionScheme.Key;
                var description = deviceDescriptions.FirstOrDefault(description => description.LoaderDeviceVersion == id);

                if (description == null)
                {
                    // Only Pr110M01VersionId has a fallback; any other schema without a matching
                    // description is skipped.
                    if (id != Pr110M01VersionId)
                        continue;

                    // Reuses the Pr110VersionId description, relabelled with the missing id; if no
                    // description carries Pr110VersionId, First throws.
                    description = deviceDescriptions.First(item => item.LoaderDeviceVersion == Pr110VersionId)
                        .ChangeLoaderDeviceVersion(id);
                }

                yield
                    return new DeviceDescriptionFirmwareVersion(description,
                        versionScheme.Value.Version);
            }

            // These descriptions are added after the schema matches, with the version read from
            // the firmware repository instead of a schema.
            foreach (var dd in deviceDescriptions.Where(dd => dd.DeviceFamily is Jalmenex.ProgrammableRelay.ContainersVer2.ContainersVer2System))
            {
                yield return new DeviceDescriptionFirmwareVersion(dd, _firmwareRepository.LoadVersionOnlyByDeviceDescription(dd).ToString());
            }
        }

        private IEnumerable<DeviceDescriptionFirmwareVersion> GetByConnectedDeviceDescription(DeviceDescription connectedDeviceDescription, IReadOnlyDictionary<ushort, VersionSchema> mapVersions)
        {
            // This family ignores the schemas and takes its version from the repository, and yield
            // break stops before the schema lookup.
            if (connectedDeviceDescription.DeviceFamily is Jalmenex.ProgrammableRelay.ContainersVer2.ContainersVer2System)
            {
                yield return new DeviceDescriptionFirmwareVersion(connectedDeviceDescription, _firmwareRepository.LoadVersionOnlyByDeviceDescription(connectedDeviceDescription).ToString());
                yield break;
            }

            // If no schema matches the connected loader version, the sequence is empty.
            if (mapVersions.TryGetValue(connectedDeviceDescription.LoaderDeviceVersion, out var versionScheme))
            {
                yield
                    return new DeviceDescriptionFirmwareVersion(connectedDeviceDescription,
                        versionScheme.Version);
            }
        }

        /// <summary>
        /// Modules are matched only by schema id, and schemas with no module description are
        /// dropped, with no fallback.
        /// </summary>
        private static IEnumerable<DeviceDescriptionFirmwareVersion> GetAllModules(Dictionary<ushort, VersionSchema> mapVersion, IEnumerable<DeviceDescription> moduleDescriptions)
        {
            return mapVersion.Select(versionScheme => new
                {
                    versionScheme,
                    id = versionScheme.Key
                })
                .Select(a => new
                {
                    a,
                    deviceDescription = moduleDescriptions.FirstOrDefault(description => description.LoaderDeviceVersion == a.id)
                })
                .Where(a => a.deviceDescription != null)
                .Select(a => new DeviceDescriptionFirmwareVersion(a.deviceDescription, a.a.versionScheme.Value.Version));
        }
    }
}
