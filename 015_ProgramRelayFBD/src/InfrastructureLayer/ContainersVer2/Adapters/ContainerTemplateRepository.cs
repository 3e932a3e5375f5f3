/*
 * Loads container and logic-container description templates from files under the device bin folder
 * and keeps them in memory so that repeat requests skip the file reads. A named container is found
 * through the device family list, loaded, checked against the requested name and cached under that
 * name, while the logic container is cached in a single field. Each return wraps a Clone of the
 * cached list made with the current main code page and sets Version to 0. Only the async loader
 * locks the dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.ProgrammableRelay.ContainersVer2;
using Jalmenex.ProgrammableRelay.Containers;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2.Adapters
{
    public sealed class ContainerTemplateRepository : IContainerTemplateRepository
    {
        private readonly IDescriptionItemRepository _descriptionItemRepository;

        /// <summary>
        /// The default case-sensitive comparer keys this by the requested name, so "timer1" and
        /// "TIMER1" get separate entries even though the name check accepts either for the same
        /// template.
        /// </summary>
        private readonly Dictionary<string, IList<DescriptionItem>> _containers;

        /// <summary>
        /// Null until the first successful LoadLogicContainer call, and null again after Clear.
        /// </summary>
        private IList<DescriptionItem> _logicContainerDescriptor;

        public ContainerTemplateRepository(IDescriptionItemRepository descriptionItemRepository)
        {
            _descriptionItemRepository = descriptionItemRepository;
            _containers = new Dictionary<string, IList<DescriptionItem>>();
        }

        public ContainerDescriptor LoadContainerByName(string containerName, IDeviceDescriptionRepository deviceDescriptionRepository)
        {
            if (containerName == null)
            {
                throw new ArgumentNullException(nameof(containerName));
            }
            IList<DescriptionItem> result;
            // This is read on every call, before the cache lookup, so a cached list is still
            // cloned with the current code page.
            int mainDeviceDescriptionCodePage = deviceDescriptionRepository.GetMainDeviceDescriptionCodePage();
            if (_containers.TryGetValue(containerName, out result))
            {
                // On a cache hit, callers get the Clone result rather than the cached list.
                return new ContainerDescriptor(result.Clone(mainDeviceDescriptionCodePage)) { Version = 0u };
            }
            try
            {
                var deviceWithContainerName = deviceDescriptionRepository.LoadAllDevicesFamilies().FindContainerDescriptionByName(containerName);
                var containersVer2System = deviceWithContainerName.Item1;
                var containerDescription = deviceWithContainerName.Item2;
                result = _descriptionItemRepository.LoadFromTemplateIfExist(Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, containersVer2System.BaseDirectory, containerDescription.DetailDescriptorFileName), mainDeviceDescriptionCodePage).ToList();
                // в каталоге шаблонов содержимое файлов подменяется в зависимости от моделей устройств,
                // и иногда бывает, что данные в файле не соответствуют файлу сборки (pr2lib.dll)!
                // для недопущения запуска долгой симуляции проверяем наличие контейнера с таким именем в шаблоне
                if (string.Equals(result.GetContainerName(), containerName, StringComparison.InvariantCultureIgnoreCase) == false)
                {
                    throw new ContainerDescriptionNotFoundException(containerName);
                }
                // Add runs only after the name check passes, so a mismatched template is never
                // cached and is read again on each request.
                _containers.Add(containerName, result);
            }
            catch (FileNotFoundException)
            {
                // A FileNotFoundException or InvalidOperationException from the lookup or the load
                // reaches callers as ContainerDescriptionNotFoundException for this name.
                throw new ContainerDescriptionNotFoundException(containerName);
            }
            catch (InvalidOperationException)
            {
                throw new ContainerDescriptionNotFoundException(containerName);
            }
            return new ContainerDescriptor(result.Clone(mainDeviceDescriptionCodePage)) { Version = 0u };
        }

        /// <summary>
        /// Follows the same lookup, path, name check and cloning as LoadContainerByName, but
        /// touches the cache only under a lock, and the lock is released before the template load
        /// is awaited.
        /// </summary>
        public async Task<ContainerDescriptor> LoadContainerByNameAsync(string containerName, IDeviceDescriptionRepository deviceDescriptionRepository)
        {
            if (containerName == null)
            {
                throw new ArgumentNullException(nameof(containerName));
            }
            IList<DescriptionItem> containerDescriptor;
            int mainDeviceDescriptionCodePage = deviceDescriptionRepository.GetMainDeviceDescriptionCodePage();
            // Interleaved async calls for one name can both miss the cache and both load the
            // template; the later one replaces the cached entry.
            lock (_containers)
            {
                if (_containers.TryGetValue(containerName, out containerDescriptor))
                {
                    return new ContainerDescriptor(containerDescriptor.Clone(mainDeviceDescriptionCodePage)) { Version = 0u };
                }
            }
            try
            {
                var deviceWithContainerName = deviceDescriptionRepository.LoadAllDevicesFamilies().FindContainerDescriptionByName(containerName);
                var containersVer2System = deviceWithContainerName.Item1;
                var containerDescription = deviceWithContainerName.Item2;

                containerDescriptor = (await _descriptionItemRepository.LoadFromTemplateIfExistAsync(Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, containersVer2System.BaseDirectory, containerDescription.DetailDescriptorFileName), mainDeviceDescriptionCodePage)).ToList();
                // в каталоге шаблонов содержимое файлов подменяется в зависимости от моделей устройств,
                // и иногда бывает, что данные в файле не соответствуют файлу сборки (pr2lib.dll)!
                // для недопущения запуска долгой симуляции проверяем наличие контейнера с таким именем в шаблоне
                if (string.Equals(containerDescriptor.GetContainerName(), containerName, StringComparison.InvariantCultureIgnoreCase) == false)
                {
                    throw new ContainerDescriptionNotFoundException(containerName);
                }
                lock (_containers)
                {
                    // Assigning through the indexer, instead of calling Add, makes a racing load
                    // for the same name overwrite the entry rather than throw.
                    _containers[containerName] = containerDescriptor;
                }
            }
            catch (Exception e) when (e is FileNotFoundException || e is DirectoryNotFoundException || e is InvalidOperationException)
            {
                throw new ContainerDescriptionNotFoundException(containerName);
            }
            return new ContainerDescriptor(containerDescriptor.Clone(mainDeviceDescriptionCodePage)) { Version = 0u };
        }

        /// <summary>
        /// The main device family supplies the folder and the logic file name, and each call builds
        /// a new logic container from a Clone of the cached list.
        /// </summary>
        public ContainerDescriptor LoadLogicContainer(IDeviceDescriptionRepository deviceDescriptionRepo)
        {
            var codePage = deviceDescriptionRepo.GetMainDeviceDescriptionCodePage();
            if (_logicContainerDescriptor is not null)
            {
                var logicContainer = ContainerDescriptor.CreateLogicContainer(_logicContainerDescriptor.Clone(codePage));
                logicContainer.Version = 0;
                return logicContainer;
            }

            // Any InvalidOperationException from loading the family or the file is replaced by one
            // carrying the LogicFileNameMissing message, without the original as inner exception.
            try
            {
                var device = deviceDescriptionRepo.LoadMainDeviceFamily();
                var logicFilePath = Path.Combine(JalmenexLogicFolderPath.JalmenexLogicBinDevicePath, device.BaseDirectory, device.LogicFileName);
                // If the load throws, the field stays null, so the next call tries the file again.
                _logicContainerDescriptor = _descriptionItemRepository.LoadFromTemplateIfExist(logicFilePath, codePage).ToList();
                var logicContainer = ContainerDescriptor.CreateLogicContainer(_logicContainerDescriptor.Clone(codePage));
                logicContainer.Version = 0;
                return logicContainer;
            }
            catch (InvalidOperationException)
            {
                // Если не найден в шаблонах файл устройства с логикой
                throw new InvalidOperationException(Resources.LogicFileNameMissing);
            }
        }

        /// <summary>
        /// Drops both caches without taking the dictionary lock, so the next load of any container
        /// reads its template file again.
        /// </summary>
        public void Clear()
        {
            _logicContainerDescriptor = null;
            _containers.Clear();
        }
    }
}
