/*
 * Keeps an editable, versioned copy of each device container in memory and writes it back to files
 * on store. The copy is seeded from the template repository on first load. Each load returns a
 * clone tagged with the name's current version number. On store, the code compares the cached
 * copy's serialized bytes with the incoming ones. If they differ, the caller's version must equal
 * the recorded one before it is bumped, so a view loaded before another changed store is rejected.
 * The logic container takes the same path, using its own field and the fixed "Logic" key in the
 * version map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Services;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using Jalmenex.ProgrammableRelay.Containers;
using System.IO;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    public class ContainerRepository : IContainerRepository
    {
        private const string LogicContainerName = "Logic";
        private readonly IDescriptionItemRepository _descriptionItemRepository;
        private readonly IDeviceDescriptionRepository _deviceDescriptionRepo;
        private readonly IContainerTemplateRepository _containerTemplateRepository;
        /// <summary>
        /// Version per container name, including the "Logic" key. The first load creates an entry
        /// at 0, and each changed store raises it by one.
        /// </summary>
        private readonly Dictionary<string, uint> _versions;
        /// <summary>
        /// Last loaded or stored sections for each ordinary container name; the logic container is
        /// kept apart in the next field.
        /// </summary>
        private readonly Dictionary<string, IList<DescriptionItem>> _containers;
        private IList<DescriptionItem> _logicContainerDescriptor;
        private readonly IDescriptionItemSerializer _descriptionItemSerializer;

        public ContainerRepository(IContainerTemplateRepository containerTemplateRepository,
            IDescriptionItemRepository descriptionItemRepository,
            IDeviceDescriptionRepository deviceDescriptionRepo, 
            IDescriptionItemSerializer descriptionItemSerializer)
        {
            _containerTemplateRepository = containerTemplateRepository;
            _descriptionItemRepository = descriptionItemRepository;
            _deviceDescriptionRepo = deviceDescriptionRepo;
            _descriptionItemSerializer = descriptionItemSerializer;
            
            _versions = new();
            _containers = new();
        }

        public ContainerDescriptor LoadContainerByName(string containerName)
        {
            if (containerName == null) throw new ArgumentNullException(nameof(containerName));
            
            // Read before the cache lookup so that even the first load of a name registers version
            // 0 for it.
            uint viewVersion = GetCurrentVersion(containerName);
            if (_containers.TryGetValue(containerName, out var sections))
                return new ContainerDescriptor(sections.Clone(_descriptionItemSerializer)){Version = viewVersion};

            // The first load of a name copies the template's sections into the cache. Later loads
            // return this cached, possibly stored-over, copy instead of reading the template
            // again.
            sections = _containerTemplateRepository.LoadContainerByName(containerName, _deviceDescriptionRepo).GetAllSections().ToList();
            _containers.Add(containerName, sections);

            // Callers get a serializer-made clone, not the cached list itself, so the cache only
            // takes on their edits when they are passed to StoreContainer.
            return new ContainerDescriptor(sections.Clone(_descriptionItemSerializer)){Version = viewVersion};
        }

        public ContainerDescriptor LoadContainerTemplateByName(string containerName)
        {
            if (containerName == null) throw new ArgumentNullException(nameof(containerName));

            // Goes straight to the template repository, skipping this class's cache and version
            // map, so stored edits are not reflected.
            return new ContainerDescriptor(_containerTemplateRepository.LoadContainerByName(containerName, _deviceDescriptionRepo).GetAllSections().ToList());
        }

        public ContainerDescriptor LoadLogicContainer()
        {
            uint viewVersion = GetCurrentVersion(LogicContainerName);
            
            if (_logicContainerDescriptor == null)
            {
                _logicContainerDescriptor = _containerTemplateRepository.LoadLogicContainer(_deviceDescriptionRepo).GetAllSections().ToList();
            }
            
            var descriptor = ContainerDescriptor.CreateLogicContainer(_logicContainerDescriptor.Clone(_descriptionItemSerializer));
            descriptor.Version = viewVersion;
            
            return descriptor;
        }
        
        public void StoreContainer(ContainerDescriptor containerDescriptor)
        {
            var containerName = containerDescriptor.Name;
            var sections = containerDescriptor.GetAllSections().ToList();
            // Remembered so the version map can be restored if the file write fails.
            var hadVersion = _versions.TryGetValue(containerName, out var previousVersion);
            var stored = false;

            // If the content is unchanged, or the name was never loaded or stored, the version
            // check and bump are skipped entirely; the file is still written.
            if (IsContainerChanged(containerName, sections))
            {
                // Example: two views both load version 0. The first changed store raises the map
                // to 1. The second view still carries 0, so its changed store throws
                // ContainerHasBeenChangedException before anything is written.
                IncrementStoreVersion(containerName, containerDescriptor.Version);
            }
            
            try
            {
                (ContainersVer2System system, ContainerDescription containerDesription) =
                    _deviceDescriptionRepo.LoadAllDevicesFamilies().FindContainerDescriptionByName(containerName);
                _descriptionItemRepository.StoreToFileWithTemplateCreating(sections, Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, system.BaseDirectory, containerDesription.DetailDescriptorFileName));
                // The cache is replaced only after the write succeeds, so a failed write leaves
                // the previous sections for the next comparison.
                _containers[containerName] = sections;
                stored = true;
            }
            catch (ContainerDescriptionNotFoundException)
            {
                throw new InvalidOperationException(
                    string.Format(Properties.Resources.ContainerDescriptionNotFound, containerName));
            }
            catch (InvalidOperationException)
            {
                throw new InvalidOperationException(string.Format(
                    Properties.Resources.ContainerFileNotDefined,
                    containerName));
            }
            finally
            {
                // Any failure inside the try block puts the version map back to its state before
                // this call, removing an entry that did not exist then.
                if (!stored)
                {
                    if (hadVersion) _versions[containerName] = previousVersion;
                    else _versions.Remove(containerName);
                }
            }
        }
        public void StoreLogicContainer(ContainerDescriptor logicDescriptor)
        {
            var sections = logicDescriptor.GetAllSections().ToList();
            if (IsContainerChanged(LogicContainerName, sections))
            {
                IncrementStoreVersion(LogicContainerName, logicDescriptor.Version);
            }
            
            try
            {
                ContainersVer2System deviceFamily = _deviceDescriptionRepo.LoadMainDeviceFamily();
                // The path joins the fixed bin device folder, the main device family's base
                // directory and its logic file name.
                string filePath = Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, deviceFamily.BaseDirectory, deviceFamily.LogicFileName);
                _descriptionItemRepository.StoreToFileWithTemplateCreating(sections, filePath);
                _logicContainerDescriptor = sections;
            }
            catch (InvalidOperationException)
            {
                throw new InvalidOperationException(Properties.Resources.LogicFileNameMissing);
            }
        }
        public IEnumerable<ContainerDescriptor> LoadContainersBySpecification(ISpecification<ContainerDescription> specification)
        {
            // Deferred: each enumeration of the result reloads the main family's matching
            // containers through LoadContainerByName, which also registers their versions.
            return _deviceDescriptionRepo.LoadMainDeviceFamily()
                .ContainerDescriptions
                .Where(specification.IsSatisfied)
                .Select(item =>
                {
                    return LoadContainerByName(item.Name);
                });
        }
        
        private bool IsContainerChanged(string containerName, IEnumerable<DescriptionItem> savingContainer)
        {
            IList<DescriptionItem> currentlyContainer;
            if (containerName == LogicContainerName)
                currentlyContainer = _logicContainerDescriptor;
            else
                _containers.TryGetValue(containerName, out currentlyContainer);
            if (currentlyContainer == null)
            {
                // Случай, когда контейнер ещё не сохранялся в файл;
                return false;
            }

            // The MD5 digests serve only as an equality test of the two serialized contents.
            return !MD5.Create().ComputeHash(_descriptionItemSerializer.Serialize(currentlyContainer).ToArray())
                .SequenceEqual(MD5.Create().ComputeHash(_descriptionItemSerializer.Serialize(savingContainer).ToArray()));
        }
        private void IncrementStoreVersion(string containerName, uint containerVersion)
        {
            // When an entry exists, the caller's version must match it exactly. When none exists,
            // the entry starts at 0 without any check.
            if (_versions.TryGetValue(containerName, out var currentlyContainerVersion))
            {
                if (containerVersion != currentlyContainerVersion)
                    throw new ContainerHasBeenChangedException();
                
                _versions[containerName] = currentlyContainerVersion + 1;
            }
            else
            {
                _versions[containerName] = 0U;
            }
        }
        
        private uint GetCurrentVersion(string containerName)
        {
            // Reading has a side effect: an unknown name is recorded at 0, so a later changed
            // store has a version to be checked against.
            if (_versions.TryGetValue(containerName, out var currentlyContainerVersion))
                return currentlyContainerVersion;
            
            _versions[containerName] = 0U;
            return 0U;
        }
    }
}
