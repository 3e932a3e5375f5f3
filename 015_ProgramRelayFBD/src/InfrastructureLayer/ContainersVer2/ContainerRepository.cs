/*
 * Loads lists of DescriptionItem from files under JalmenexLogicBinDevicePath and the base
 * directory of a device container system, and keeps what it loaded in memory. Container templates
 * are found by name across the project systems and cached per name, and each result is returned
 * through Clone. The main system's logic file is cached in a single field and returned as that
 * same list. SaveLogicContainer writes to the path that LoadLogicContainer reads from, and an
 * InvalidOperationException from either is rethrown with a message from Resources.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jalmenex.DeviceContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2
{
    public sealed class ContainerRepository :IContainerRepository
    {
        private readonly FindDeviceContainerVer2SystemsService _containerSystemsService;
        private readonly IDescriptionItemRepository _descriptionItemRepository;

        /// <summary>
        /// Template cache keyed by container name, where an entry is added only after its file has
        /// loaded.
        /// </summary>
        private readonly Dictionary<string, IList<DescriptionItem>> _containers;

        /// <summary>
        /// Null until the first successful LoadLogicContainer.
        /// </summary>
        private IList<DescriptionItem> _logicContainerDescriptor;

        public ContainerRepository(FindDeviceContainerVer2SystemsService containerSystemsService,
                                   IDescriptionItemRepository descriptionItemRepository)
        {
            _containerSystemsService = containerSystemsService;
            _descriptionItemRepository = descriptionItemRepository;
            _containers = new Dictionary<string, IList<DescriptionItem>>();
        }

        public IEnumerable<DescriptionItem> LoadContainerTemplateByName(string containerName)
        {
            IList<DescriptionItem> descriptors;
            if (_containers.TryGetValue(containerName, out descriptors))
                return descriptors.Clone();
            
            try
            {
                // First throws InvalidOperationException when no project system describes the
                // name, and the catch below turns this into the ContainerFileNotDefined message.
                // The lookup is then repeated on the chosen system to get the description itself.
                var containerVer2System = _containerSystemsService.GetProjectContainerSystems()
                    .First(item => item.GetContainerDescriptionByName(containerName) != null);
                var containerDescriptionBy = containerVer2System.GetContainerDescriptionByName(containerName);
                
                descriptors =
                    _descriptionItemRepository.LoadFromFileCopyIfExist(
                        Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, containerVer2System.BaseDirectory,
                                     containerDescriptionBy.DetailDescriptorFileName))
                                               .ToList();
                // A failed load adds nothing, so a later call tries the files again. The
                // TryGetValue check above keeps Add from meeting a name that is already present.
                _containers.Add(containerName, descriptors);
            } 
            catch (InvalidOperationException)
            {
                throw new InvalidOperationException(String.Format(Resources.ContainerFileNotDefined, containerName));
            }

            return descriptors.Clone();
        }

        public IEnumerable<DescriptionItem> LoadLogicContainer()
        {
            // Later calls get the same cached list instance rather than a result of Clone.
            if (_logicContainerDescriptor != null)
                return _logicContainerDescriptor;

            try
            {
                var deviceContainerVer2 = _containerSystemsService.GetMainDeviceContainerSystem();
                string deviceFwInfo = Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, deviceContainerVer2.BaseDirectory,
                                                   deviceContainerVer2.LogicFileName);
                _logicContainerDescriptor =
                    _descriptionItemRepository.LoadFromFileCopyIfExist(deviceFwInfo).ToList();
                return _logicContainerDescriptor;
            }
            catch (InvalidOperationException)
            {
                throw new InvalidOperationException(Resources.LogicFileNameMissing);
            }
        }

        public void SaveLogicContainer(IEnumerable<DescriptionItem> logicDescriptionItems)
        {
            // Only InvalidOperationException is translated to LogicFileNameMissing, and other
            // exceptions from the store pass through unchanged.
            try
            {
                var deviceContainerVer2 = _containerSystemsService.GetMainDeviceContainerSystem();
                string deviceFwInfo = Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, deviceContainerVer2.BaseDirectory,
                                                   deviceContainerVer2.LogicFileName);
                _descriptionItemRepository.StoreToFileWithFileCopyCreating(logicDescriptionItems, deviceFwInfo);
            }
            catch (InvalidOperationException)
            {
                throw new InvalidOperationException(Resources.LogicFileNameMissing);
            }
        }
    }
}
