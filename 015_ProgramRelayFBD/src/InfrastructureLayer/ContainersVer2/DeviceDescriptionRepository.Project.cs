using System;
using System.Collections.Generic;
using System.Linq;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    /// <summary>
    /// The descriptions of the devices of the project: the main device, then the extension modules
    /// placed in its slots.
    /// </summary>
    public sealed partial class DeviceDescriptionRepository : IDeviceDescriptionRepository
    {
        private readonly DeviceDescription _mainDeviceDescription;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;

        public DeviceDescriptionRepository()
        {
        }

        public DeviceDescriptionRepository(DeviceDescription mainDeviceDescription, IProjectSettingsModelRepository projectSettingsModelRepository)
        {
            _mainDeviceDescription = mainDeviceDescription ?? throw new ArgumentNullException(nameof(mainDeviceDescription));
            _projectSettingsModelRepository = projectSettingsModelRepository ?? throw new ArgumentNullException(nameof(projectSettingsModelRepository));
        }

        public DeviceDescription LoadMainDeviceDescription() => _mainDeviceDescription;

        public IEnumerable<DeviceDescription> LoadAllDevicesDescription()
        {
            return new[] { _mainDeviceDescription }
                .Concat(_projectSettingsModelRepository.GetDeviceExtensionModels()
                    .OfType<DeviceExtensionModel>()
                    .Select(item => item.DeviceDescription))
                .ToList();
        }

        /// <summary>
        /// Throws InvalidCastException when the main device has no containers of the second version.
        /// </summary>
        public ContainersVer2System LoadMainDeviceFamily() => (ContainersVer2System)_mainDeviceDescription.DeviceFamily;

        /// <summary>
        /// Each family once, the main device's first.
        /// </summary>
        public IEnumerable<ContainersVer2System> LoadAllDevicesFamilies()
        {
            return LoadAllDevicesDescription()
                .Select(item => item.DeviceFamily)
                .OfType<ContainersVer2System>()
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// Null when no device of the project has this DEV value.
        /// </summary>
        public DeviceDescription LoadDeviceDescriptionByDev(string dev)
        {
            return LoadAllDevicesDescription().FirstOrDefault(item => string.Equals(item.Dev, dev, StringComparison.OrdinalIgnoreCase));
        }
    }
}
