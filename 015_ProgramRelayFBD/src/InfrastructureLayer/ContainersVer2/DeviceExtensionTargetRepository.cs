/*
 * Builds device extension targets from module packages found under the package path and serves
 * them by family compatibility or by Dev value. On the first request, LoadAllTargets reads every
 * package description, numbers its input and output variables, and wraps it in a
 * ContainersDeviceTarget together with a resource extractor, a cleanup command that removes the
 * deployed folder, and the device image unpacked from the package archive. The results are cached
 * in a dictionary keyed by Dev, and every lookup goes through that cache.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    public sealed class DeviceExtensionTargetRepository : IDeviceExtensionTargetRepository
    {
        public DeviceExtensionTargetRepository(IPackagePathProvider packagePathProvider)
        {
            _packagePathProvider = packagePathProvider ?? throw new ArgumentNullException(nameof(packagePathProvider));
            _deviceTargets = new Dictionary<string, IDeviceTarget>();
            _deviceDescriptionFileRepository = new DeviceDescriptionFileRepository();
        }


        public IEnumerable<IDeviceTarget> GetCompatibleTargets(DeviceDescription description)
        {
            // Descriptions whose family is null or is not ContainersVer2System get an empty
            // sequence rather than an exception.
            if (description?.DeviceFamily is not ContainersVer2System familyVer2)
                return Array.Empty<IDeviceTarget>();

            // A target matches when its GroupName appears in the family's CompatibleModuleClasses
            // list.
            return LoadAllTargets().Where(item => familyVer2.CompatibleModuleClasses.Contains(item.GroupName));
        }

        public IDeviceTarget GetByDev(string hardwareDev)
        {
            // The comparison ignores case, and the call returns null when no target matches.
            return LoadAllTargets().FirstOrDefault(item =>
                string.Equals(item.GetDevParameterValue(), hardwareDev, StringComparison.OrdinalIgnoreCase));
        }


        private static void CleanupDeployment(DeviceDescription deviceDescription)
        {
            // The cast assumes a ContainersVer2System family; this is true for descriptions loaded
            // here, because the command is built in LoadAllTargets.
            var familyVer2 = (ContainersVer2System)deviceDescription.DeviceFamily;

            var directoryPath = Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, familyVer2.BaseDirectory);
            if (!Directory.Exists(directoryPath))
                return;

            foreach (var path in Directory.GetFiles(directoryPath, "*", SearchOption.AllDirectories))
            {
                File.Delete(path);
            }

            // The recursive delete removes the subfolders that remain after the per-file loop has
            // emptied them.
            Directory.Delete(directoryPath, true);
        }

        private IEnumerable<IDeviceTarget> LoadAllTargets()
        {
            // An empty cache counts as not loaded, so a missing folder or an empty package set is
            // scanned again on the next call.
            if (_deviceTargets.Any())
                return _deviceTargets.Values;

            var modulesPath = _packagePathProvider.GetModulePackagesPath();
            if (!Directory.Exists(modulesPath))
            {
                return _deviceTargets.Values;
            }

            var description = _deviceDescriptionFileRepository.LoadFromPath(modulesPath);
            foreach (var (deviceDescription, filePath) in description)
            {
                // Two packages with the same Dev value stop loading with an exception; targets
                // added before the duplicate are discarded.
                if (_deviceTargets.ContainsKey(deviceDescription.Dev))
                {
                    _deviceTargets.Clear();
                    throw new InvalidOperationException(Resources.DeviceAlreadyExists);
                }

                // Indexes are assigned once per description before it is wrapped in a target.
                deviceDescription.AssignInputVariableIndexes();
                deviceDescription.AssignOutputVariableIndexes();

                // The install action is empty; the uninstall action deletes the device's deployed
                // folder.
                var deviceTarget = new ContainersDeviceTarget(deviceDescription, new ExtractDeviceResourcesService(filePath), ActionCommand.Empty, new ActionCommand(() => CleanupDeployment(deviceDescription)), ExtractDeviceImage(deviceDescription.Image, filePath));

                _deviceTargets.Add(deviceDescription.Dev, deviceTarget);
            }

            return _deviceTargets.Values;
        }

        private static Bitmap ExtractDeviceImage(string imageFileName, string archiveFileName)
        {
            // A null result means the archive has no entry with that image name.
            var imageData = Zipper.ExtractEntry(imageFileName, archiveFileName);

            if (imageData == null)
                throw new InvalidOperationException(
                    string.Format(Resources.ZippedDeviceImageNotFound, archiveFileName, imageFileName));

            using (var stream = new MemoryStream(imageData))
            {
                using (var image = new Bitmap(stream))
                {
                    // GDI+ needs the source stream kept open for a Bitmap loaded from a stream;
                    // the copy frees the image from the stream, so both can be disposed.
                    return new Bitmap(image);
                }
            }
        }


        private readonly IPackagePathProvider _packagePathProvider;
        private readonly Dictionary<string, IDeviceTarget> _deviceTargets;
        private readonly DeviceDescriptionFileRepository _deviceDescriptionFileRepository;
    }
}
