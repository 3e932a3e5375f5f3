/*
 * Finds device packets stored as zip files under the user's "BinPackets" folder and turns each one
 * into a device target. For every zip holding a ".tag" entry, it reads the device description,
 * assigns input and output variable indexes and yields a target. Each target is then recorded by
 * device name in a registry and in the path provider. The method is an iterator, so the disk is
 * not touched until the result is enumerated.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Ionic.Zip;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.Annotations;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    /// <inheritdoc />
    public sealed class DevicePacketFileRepository : ITargetFileRepository
    {
        private readonly IUtilitiesPacketRepository _utilsPacketRepository;
        private readonly ITargetPathProvider _targetPathProvider;
        /// <summary>
        /// Keyed by the description's Dev. In this class it is only used to reject a second packet
        /// for the same device.
        /// </summary>
        private readonly Dictionary<string, IDeviceTarget> _deviceTargets = new Dictionary<string, IDeviceTarget>();

        /// <param name="targetPathProvider">Learns the packet of each device, which the information
        /// of a connected device and the target change deploy apart.</param>
        public DevicePacketFileRepository([NotNull] IUtilitiesPacketRepository utilsPacketRepository, [NotNull] ITargetPathProvider targetPathProvider)
        {
            _utilsPacketRepository = utilsPacketRepository;
            _targetPathProvider = targetPathProvider;
        }

        /// <inheritdoc />
        public IEnumerable<IDeviceTarget> LoadAllTargets()
        {
            // This runs when enumeration begins, not at the call, so the registry reflects only
            // the latest pass.
            _deviceTargets.Clear();
            var dir = Path.Combine(Application.UserAppDataPath, "BinPackets");
            if (!Directory.Exists(dir))
            {
                yield break;
            }
            string[] zipFiles;
            // The catch turns a folder deleted between the Exists check and the scan into an empty
            // result.
            try
            {
                zipFiles = Directory.GetFiles(dir, "*.zip", SearchOption.AllDirectories);
            }
            catch (DirectoryNotFoundException)
            {
                yield break;
            }

            foreach (var fileName in zipFiles)
            {
                using (var zipFile = new ZipFile(fileName))
                using (var stream = new MemoryStream())
                {
                    // Entries not ending in ".tag" are ignored. A zip with none is skipped, while
                    // one with two or more makes SingleOrDefault throw.
                    var deviceDescriptionFile = zipFile.Entries
                        .SingleOrDefault(item => item.FileName.EndsWith(".tag"));
                    if (deviceDescriptionFile != null)
                    {
                        deviceDescriptionFile.Extract(stream);

                        // Extract leaves the stream position at the end, so it is rewound before
                        // the description is parsed.
                        stream.Position = 0;
                        var desc = DeviceDescription.LoadDescription(stream) ?? throw new System.InvalidOperationException();
                        // A second zip with the same Dev stops enumeration with an exception,
                        // after the first target was already yielded.
                        if (_deviceTargets.ContainsKey(desc.Dev))
                        {
                            throw new System.InvalidOperationException(Resources.DeviceAlreadyExists);
                        }

                        desc.AssignInputVariableIndexes();
                        desc.AssignOutputVariableIndexes();
                        var target = new ContainersVer2DeviceTarget(desc, new DevicePacketResourceRepository(fileName), _utilsPacketRepository);
                        // The target is registered only after the caller resumes, so a consumer
                        // that stops early leaves it unrecorded; each enumeration starts from an
                        // empty registry.
                        yield return target;
                        _deviceTargets.Add(desc.Dev, target);
                        _targetPathProvider.AddTargetPath(fileName, desc.Dev);
                    }
                }
            }
        }
    }
}
