/*
 * Loads container and logic-container templates from description files under a configured base
 * folder and caches the resulting sections per name. A name is normally read from disk only once,
 * until Clear empties the caches. Every load returns a serializer-made clone of the cached
 * sections with Version set to 0, so callers never hold the cached list. File locations come from
 * the device description repository passed into each call. A loaded file whose container name
 * differs from the requested one is treated as not found. The async variant guards cache access
 * with a lock on the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using DomainTemplates;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.Services;
using Jalmenex.ProgrammableRelay;
using Jalmenex.ProgrammableRelay.Containers;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using Microsoft.Extensions.Options;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2
{
    public sealed class ContainerTemplateRepository : IContainerTemplateRepository
    {
        private readonly IDescriptionItemRepository _descriptionItemRepository;
        /// <summary>
        /// Sections per requested name; both load methods fill it and Clear empties it.
        /// </summary>
        private readonly Dictionary<string, IList<DescriptionItem>> _containers;
        private IList<DescriptionItem> _logicContainerDescriptor;
        private readonly IDescriptionItemSerializer _descriptionItemSerializer;
        private readonly string _baseBinDevicePath;

        public ContainerTemplateRepository(IDescriptionItemRepository descriptionItemRepository, IDescriptionItemSerializer descriptionItemSerializer, IOptions<ContainerTemplateRepositorySettings> options)
        {
            _descriptionItemRepository = descriptionItemRepository;
            _descriptionItemSerializer = descriptionItemSerializer;

            _containers = new();
            // Root folder for every template path, read once in the constructor.
            _baseBinDevicePath = options.Value.BaseBinDevicePath;
        }

        public ContainerDescriptor LoadContainerByName(string containerName, IDeviceDescriptionRepository deviceDescriptionRepository)
        {
            if (containerName == null) throw new ArgumentNullException(nameof(containerName));
            
            if (_containers.TryGetValue(containerName, out var sections))
                return new ContainerDescriptor(sections.Clone(_descriptionItemSerializer)){Version = 0};

            try
            {
                (ContainersVer2System system, ContainerDescription containerDesription) =
                    deviceDescriptionRepository.LoadAllDevicesFamilies().FindContainerDescriptionByName(containerName);

                // The path joins the base folder, the device family's base directory and the
                // container's detail descriptor file name.
                sections = _descriptionItemRepository
                    .LoadFromTemplateIfExist(
                        Path.Combine(_baseBinDevicePath, system.BaseDirectory, containerDesription.DetailDescriptorFileName))
                    .ToList();
                // Checks that the file really describes the requested container; names that differ
                // only in letter case still match.
                if (!string.Equals(sections.GetContainerName(), containerName, StringComparison.InvariantCultureIgnoreCase))
                {
                    throw new ContainerDescriptionNotFoundException(containerName);
                }
                // Add is reached only after the cache miss above, so in single-threaded use the
                // key is absent here.
                _containers.Add(containerName, sections);
            }
            catch (FileNotFoundException)
            {
                // File and lookup failures both reach callers as
                // ContainerDescriptionNotFoundException.
                throw new ContainerDescriptionNotFoundException(containerName);
            }
            catch (InvalidOperationException)
            {
                throw new ContainerDescriptionNotFoundException(containerName);
            }

            return new ContainerDescriptor(sections.Clone(_descriptionItemSerializer)){Version = 0};
        }
        
        public async Task<ContainerDescriptor> LoadContainerByNameAsync(string containerName, IDeviceDescriptionRepository deviceDescriptionRepository)
        {
            if (containerName == null) throw new ArgumentNullException(nameof(containerName));
            
            IList<DescriptionItem> sections;
            // The lock covers only the cache lookup and the later insert. The file read runs
            // outside it, since C# does not allow await inside a lock.
            lock (_containers)
            {
                if (_containers.TryGetValue(containerName, out sections))
                    return new ContainerDescriptor(sections.Clone(_descriptionItemSerializer)){Version = 0};
            }

            try
            {
                (ContainersVer2System system, ContainerDescription containerDesription) =
                    deviceDescriptionRepository.LoadAllDevicesFamilies().FindContainerDescriptionByName(containerName);

                // Interleaved calls for one name can both miss the cache and both load the
                // template; the later one replaces the cached entry.
                sections = (await _descriptionItemRepository.LoadFromTemplateIfExistAsync(
                    Path.Combine(_baseBinDevicePath, system.BaseDirectory, containerDesription.DetailDescriptorFileName))).ToList();
                if (!string.Equals(sections.GetContainerName(), containerName, StringComparison.InvariantCultureIgnoreCase))
                {
                    throw new ContainerDescriptionNotFoundException(containerName);
                }
                lock (_containers)
                {
                    // Unlike the synchronous Add, this assignment does not throw when the key is
                    // already present.
                    _containers[containerName] = sections;
                }
            }
            catch (Exception ex) when (ex is FileNotFoundException or DirectoryNotFoundException or InvalidOperationException)
            {
                throw new ContainerDescriptionNotFoundException(containerName);
            }

            return new ContainerDescriptor(sections.Clone(_descriptionItemSerializer)){Version = 0};
        }
        
        public ContainerDescriptor LoadLogicContainer(IDeviceDescriptionRepository deviceDescriptionRepo)
        {
            // Once cached, the logic template is served without touching the device description
            // repository.
            if (_logicContainerDescriptor != null)
            {
                var descriptor = ContainerDescriptor.CreateLogicContainer(_logicContainerDescriptor.Clone(_descriptionItemSerializer));
                descriptor.Version = 0;
                return descriptor;
            }
            
            try
            {
                var system = deviceDescriptionRepo.LoadMainDeviceFamily();
                // The logic file path joins the base folder, the main device family's base
                // directory and its logic file name.
                string filePath = Path.Combine(_baseBinDevicePath, system.BaseDirectory, system.LogicFileName);
                _logicContainerDescriptor = _descriptionItemRepository
                    .LoadFromTemplateIfExist(filePath)
                    .ToList();

                var descriptor = ContainerDescriptor.CreateLogicContainer(_logicContainerDescriptor.Clone(_descriptionItemSerializer));
                descriptor.Version = 0;
                return descriptor;
            }
            catch (InvalidOperationException)
            {
                // Any InvalidOperationException from within the block becomes one carrying the
                // localized missing-logic-file message.
                throw new InvalidOperationException(Properties.Resources.LogicFileNameMissing);
            }
        }
        
        /// <summary>
        /// Forgets both caches so the next loads read the template files from disk again.
        /// </summary>
        public void Clear()
        {
            _logicContainerDescriptor = null;
            _containers.Clear();
        }
    }
}
