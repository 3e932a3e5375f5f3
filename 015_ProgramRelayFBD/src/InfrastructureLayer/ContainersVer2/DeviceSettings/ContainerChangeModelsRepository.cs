/*
 * Keeps per-device container edits in the ContainerDifferences collection of a device instance,
 * which is fetched from the project settings repository and changed in place. Three kinds of
 * entries share that collection: container models, linker store models and rolling-back models.
 * Each store method first removes the entries of its own kind that match the new data and then
 * adds the new data, so storing again replaces entries instead of piling them up. Loading filters
 * container values through an optional specification and rebuilds linker changes from the entries
 * of every device.
 */
using System.Collections.Generic;
using System.Linq;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ExternalInterfaces;
using DomainTemplates;
using Jalmenex.General;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Linker;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.DeviceSettings;

namespace ProgramRelayFBD.InfrastructureLayer.ContainersVer2.DeviceSettings
{
    /// <summary>
    /// Репозиторий для хранения деффов контейнеров
    /// </summary>
    internal sealed class ContainerChangeModelsRepository : IContainerChangeModelsRepository
    {
        /// <summary>
        /// The only dependency. All stored data lives in the collections it returns, so this class
        /// keeps no state of its own.
        /// </summary>
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;

        public ContainerChangeModelsRepository(IProjectSettingsModelRepository projectSettingsModelRepository)
        {
            _projectSettingsModelRepository = projectSettingsModelRepository;
        }
        
        /// <summary>
        /// Сохранить деффы
        /// </summary>
        /// <param name="models">Модели с деффами</param>
        /// <param name="deviceInstanceUId">UId устройства</param>
        public void StoreContainersModels(IEnumerable<IContainerModel> models, System.Guid deviceInstanceUId)
        {
            // An unknown device UId throws InvalidOperationException instead of storing nothing.
            var currentPersistentModels = (_projectSettingsModelRepository.GetDeviceInstancelById(deviceInstanceUId) ?? throw new System.InvalidOperationException()).ContainerDifferences;
            // ToList takes a snapshot so that removing items does not break the enumeration. Every
            // IContainerModel is removed whatever its name, so the given models replace the whole
            // set, while linker and rolling-back entries stay.
            foreach (var containerModel in currentPersistentModels.OfType<IContainerModel>().ToList())
            {
                currentPersistentModels.Remove((IModelInfo)containerModel);
            }
            // Cast throws when enumerated if a model is not also an IModelInfo.
            currentPersistentModels.AddRange(models.Cast<IModelInfo>());
        }

        /// <summary>
        /// Выгрузить DiffObject
        /// </summary>
        /// <param name="deviceInstanceUId">ИД устойтва</param>
        /// <param name="specification">Описание параметров</param>
        /// <returns></returns>
        public IEnumerable<IContainerModel> LoadContainerModelsByDeviceInstanceId(System.Guid deviceInstanceUId, ISpecification<DescriptionNodeValue>? specification = null)
        {
            // Because this is an iterator, the lookup and its exception run only when the caller
            // starts enumerating.
            var currentPersistentModels = (_projectSettingsModelRepository.GetDeviceInstancelById(deviceInstanceUId) ?? throw new System.InvalidOperationException()).ContainerDifferences;
            foreach (var container in currentPersistentModels.OfType<IContainerModel>())
            {
                // With no specification the test is null == false, which is false, so nothing is
                // excepted and every container comes back unchanged.
                var excepted = container.GetValues().Where(item => specification?.IsSatisfied(item) == false).ToList();
                if (excepted.Count == 0)
                {
                    // A container that loses no values is returned as the stored object itself.
                    yield return container;
                    continue;
                }
                // Except uses default equality and also drops duplicate values among those kept.
                var originalValues = container.GetValues().Except(excepted).ToList();
                // A container whose values were all filtered out is skipped.
                if (!originalValues.Any())
                    continue;
                // A new model is built and the stored one is left unchanged. For example, three
                // values with one failing give a model with the same name and two values.
                yield return new DescriptionItemStoreModel(container.ContainerName, originalValues);
            }

        }
        
        /// <summary>
        /// Сохранить линкерные изменения
        /// </summary>
        /// <param name="linkerChangesModel">модель линкерного изменения</param>
        /// <param name="deviceInstanceUId">UId устройства</param>
        public void StoreLinkerChange(LinkerChange linkerChangesModel, System.Guid deviceInstanceUId)
        {
            var currentPersistentModels = (_projectSettingsModelRepository.GetDeviceInstancelById(deviceInstanceUId) ?? throw new System.InvalidOperationException()).ContainerDifferences;
            // Stored entries equal to the new change in parameter id, container name, modifier,
            // value and action are removed first, so storing the same change twice leaves one
            // entry.
            foreach (var persistentLinkerChange in FindPreviousChanges(linkerChangesModel, currentPersistentModels.OfType<LinkerStoreModel>()).ToList())
            {
                currentPersistentModels.Remove(persistentLinkerChange);
            }

            currentPersistentModels.Add(new LinkerStoreModel(linkerChangesModel));
        }
        /// <summary>
        /// Загрузить линкерные изменения со всех контроллероов
        /// </summary>
        /// <returns>Список линкерных изменений</returns>
        public IEnumerable<LinkerChange> LoadLinkerChangesFromAllDevices()
        {
            // Entries from all device instances are flattened and mapped back to LinkerChange, and
            // the device UId is not kept. The query is lazy and reads the collections when it is
            // enumerated.
            return _projectSettingsModelRepository.GetAllDeviceInstances().SelectMany(item => item.ContainerDifferences)
                .OfType<LinkerStoreModel>().Select(item => new LinkerChange(new ModifierEntry(item.Modifier, item.Value),
                    new(item.ContainerName, item.ParameterId),
                    item.Action));

        }

        /// <summary>
        /// Найти изменения объекта
        /// </summary>
        /// <param name="newChange">Новое изменение</param>
        /// <param name="storedChanges">Сохраненное изменение</param>
        /// <returns>Список сохраненных параметров</returns>
        private static IEnumerable<LinkerStoreModel> FindPreviousChanges(LinkerChange newChange,
            IEnumerable<LinkerStoreModel> storedChanges)
        {
            // All five fields must match. Invariant-culture comparison is case-sensitive, so
            // changes that differ only in letter case or only in action are kept as separate
            // entries.
            return storedChanges
                .Where(item => item.ParameterId == newChange.ParameterLocation.ParameterId
                               && string.Equals(item.ContainerName,
                                   newChange.ParameterLocation.ContainerName, System.StringComparison.InvariantCulture)
                               && string.Equals(item.Modifier, newChange.Modifier.Modifier, System.StringComparison.InvariantCulture)
                               && string.Equals(item.Value, newChange.Modifier.Value, System.StringComparison.InvariantCulture)
                               && item.Action == newChange.Action);
        }

        /// <summary>
        /// Сохранить загружаемые цепочки
        /// </summary>
        /// <param name="model">Модели изменений в цепочке</param>
        public void StoreRollingBackContainerModel(RollingBackContainerModel model)
        {
            // The device comes from the UId that the model carries.
            var currentPersistentModels = _projectSettingsModelRepository.GetDeviceInstancelById(model.DeviceInstanceUId).ContainerDifferences;
            // Removing before adding keeps at most one rolling-back model per device and container
            // name, which the SingleOrDefault in LoadRollingBackContainerModel depends on.
            RemoveRollingBackModel(model, currentPersistentModels);
            currentPersistentModels.Add(model);
        }

        /// <summary>
        /// Удалить модель загружаемой цепочки
        /// </summary>
        /// <param name="model">Модель загружаемой цепочки</param>
        public void RemoveRollingBackContainerModel(RollingBackContainerModel model)
        {
            // If no stored entry matches, nothing changes.
            var currentPersistentModels = _projectSettingsModelRepository.GetDeviceInstancelById(model.DeviceInstanceUId).ContainerDifferences;
            RemoveRollingBackModel(model, currentPersistentModels);
        }
        /// <summary>
        /// Загрузить загружаемую цпоччку
        /// </summary>
        /// <param name="deviceInstanceUId">UId устойтсва</param>
        /// <param name="containerName">Имя контейнера</param>
        /// <returns>Модель загружаемой контейнера</returns>
        public RollingBackContainerModel LoadRollingBackContainerModel(System.Guid deviceInstanceUId, string containerName)
        {
            // Returns null when nothing matches, even though the null-forgiving operator is there,
            // and throws if more than one entry matches.
            return _projectSettingsModelRepository.GetDeviceInstancelById(deviceInstanceUId).ContainerDifferences
                           .OfType<RollingBackContainerModel>()
                           .SingleOrDefault(item =>
                               item.DeviceInstanceUId == deviceInstanceUId &&
                               string.Equals(item.ContainerName, containerName, System.StringComparison.InvariantCulture))!;
        }
        /// <summary>
        /// Matches only by device UId and container name, so the rest of the model's content plays
        /// no part. ToList takes a snapshot before the removals.
        /// </summary>
        private static void RemoveRollingBackModel(RollingBackContainerModel newRollingBackModel, ICollection<IModelInfo> storeModelCollection)
        {
            foreach (var model in storeModelCollection.OfType<RollingBackContainerModel>().Where(item =>
                         item.DeviceInstanceUId == newRollingBackModel.DeviceInstanceUId &&
                         string.Equals(item.ContainerName, newRollingBackModel.ContainerName, System.StringComparison.InvariantCulture)).ToList())
            {
                storeModelCollection.Remove(model);
            }

        }
    }
}
