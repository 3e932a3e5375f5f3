/*
 * Keeps each device's settings differences in the ContainerDifferences list of a device instance,
 * which it gets from the project settings repository. That list holds container models with
 * changed values, LinkerStoreModel records and RollingBackContainerModel markers side by side.
 * Each write removes the records the new one supersedes: storing container values clears that
 * container's stale linker records and rollback markers, and storing a rollback marker clears the
 * container's changes and linker records. Writes raise ProjectModifiedEvent through DomainEvents,
 * and reads rebuild domain objects from the stored records.
 */
using DomainTemplates;
using DomainTemplates.Specifications;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.DeviceSettings;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Linker;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.DomainEvents;
using Jalmenex.ProgrammableRelay.ContainersVer2;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.DeviceSettings
{
    internal sealed class ContainerChangesModelRepository : IContainerChangesModelRepository
    {
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;

        public ContainerChangesModelRepository(IProjectSettingsModelRepository projectSettingsModelRepository)
        {
            _projectSettingsModelRepository = projectSettingsModelRepository;
        }

        public void Store(IContainerModel newContainerModel, Guid deviceInstanceUId)
        {
            // A missing device instance throws InvalidOperationException before anything changes.
            var storeModelCollection = _projectSettingsModelRepository.GetDeviceInstancelById(deviceInstanceUId)?.ContainerDifferences ?? throw new InvalidOperationException();

            var specification = new ChangesByContainerNameSpecification(newContainerModel.ContainerName);
            // ToList takes a snapshot so that removing items does not disturb the enumeration. The
            // old model is replaced, not merged, so values absent from the new model are lost.
            foreach (IContainerModel item in storeModelCollection.OfType<IContainerModel>().Where(specification.IsSatisfied).ToList())
            {
                storeModelCollection.Remove((IModelInfo)item);
            }

            LinkerChangesByContainerNameSpecification modifierStoreModelSpecification = new(newContainerModel.ContainerName);
            // A stored linker change is dropped if no value of the new model matches it in
            // parameter id and property name (case-sensitive), so a linker record survives
            // when some value matches it.
            foreach (var linkerStoreModel in storeModelCollection.Where(modifierStoreModelSpecification.IsSatisfied).Cast<LinkerStoreModel>().Where(item => !newContainerModel.GetValues().Any(value => value.ParameterId == item.ParameterId && string.Equals(value.PropertyName, item.Modifier, StringComparison.InvariantCulture))).ToList())
            {
                storeModelCollection.Remove(linkerStoreModel);
            }

            // The model is added only after both removal passes, so neither pass can take it out.
            storeModelCollection.Add((IModelInfo)newContainerModel);

            // Any rollback marker with this container name is discarded once new values are
            // stored. The count it returns is ignored here.
            RemoveRollingBackModels(newContainerModel.ContainerName, storeModelCollection);

            DomainEvents.Raise(new ProjectModifiedEvent());
        }

        /// <summary>
        /// Because this is an iterator, the device lookup and its exception run only on first
        /// enumeration. Values picked by the parameter-name specification are filtered out. A model
        /// with none of them is returned as stored; otherwise a ContainerChanges is built from the
        /// rest. For example, 5 values with 2 picked give 3, and a model with all values picked
        /// yields nothing.
        /// </summary>
        public IEnumerable<IContainerModel> LoadAllByDeviceInstanceId(Guid deviceInstanceUId)
        {
            var deviceInstance = _projectSettingsModelRepository.GetDeviceInstancelById(deviceInstanceUId) ?? throw new InvalidOperationException();

            var specification = new DescriptionNodeValueWithParameterNameSpecification();

            var models = deviceInstance.ContainerDifferences.OfType<IContainerModel>();

            foreach (IContainerModel containerModel in models)
            {
                List<DescriptionNodeValue> valuesWithParameterName = containerModel.GetValues().Where(item => specification.IsSatisfied(item)).ToList();

                if (valuesWithParameterName.Count == 0)
                {
                    yield return containerModel;
                    continue;
                }
                // Except also collapses duplicate values, since it yields distinct elements.
                List<DescriptionNodeValue> descriptionNodeValues = containerModel.GetValues().Except(valuesWithParameterName).ToList();
                if (descriptionNodeValues.Any())
                {
                    yield return new ContainerChanges(containerModel.ContainerName, descriptionNodeValues);
                }
            }
        }

        /// <summary>
        /// Returns null when nothing matches, and SingleOrDefault throws InvalidOperationException
        /// if two loaded models satisfy the name specification.
        /// </summary>
        public IContainerModel? LoadByContainerName(string containerName, Guid deviceInstanceUId)
        {
            ChangesByContainerNameSpecification specification = new(containerName);

            return LoadAllByDeviceInstanceId(deviceInstanceUId).SingleOrDefault(specification.IsSatisfied);
        }

        public void RemoveAllByContainerName(string containerName, Guid deviceInstanceUId)
        {
            var deviceInstance = _projectSettingsModelRepository.GetDeviceInstancelById(deviceInstanceUId) ?? throw new InvalidOperationException();

            ChangesByContainerNameSpecification specification = new(containerName);

            List<IModelInfo> allContainerChanges = deviceInstance.ContainerDifferences.Where(specification.IsSatisfied).ToList();
            // Returning early skips ProjectModifiedEvent when no record matched.
            if (allContainerChanges.Count == 0)
            {
                return;
            }

            foreach (IModelInfo containerChanges in allContainerChanges)
            {
                deviceInstance.ContainerDifferences.Remove(containerChanges);
            }

            DomainEvents.Raise(new ProjectModifiedEvent());
        }

        /// <summary>
        /// Replaces the records that FindPreviousChanges treats as the same change, then appends
        /// the new one. Repeated edits of one modifier therefore leave a single record with the
        /// latest value. The event is raised even when nothing was replaced.
        /// </summary>
        public void StoreLinkerChange(LinkerChange linkerChangesModel, Guid deviceInstanceUId)
        {
            var deviceInstance = _projectSettingsModelRepository.GetDeviceInstancelById(deviceInstanceUId) ?? throw new InvalidOperationException();

            var storeModelCollection = deviceInstance.ContainerDifferences;

            IEnumerable<LinkerStoreModel> previousChanges = FindPreviousChanges(linkerChangesModel, storeModelCollection.OfType<LinkerStoreModel>());
            foreach (LinkerStoreModel linkerStoreModel in previousChanges.ToList())
            {
                storeModelCollection.Remove(linkerStoreModel);
            }

            storeModelCollection.Add(LinkerStoreModel.From(linkerChangesModel));

            DomainEvents.Raise(new ProjectModifiedEvent());
        }
        
        /// <summary>
        /// The query is deferred, so device instances are read each time the result is enumerated.
        /// Each record is rebuilt into a LinkerChange from its modifier, value, container name,
        /// parameter id and action.
        /// </summary>
        public IEnumerable<LinkerChange> LoadLinkerChangesFromAllDevices()
        {
            var descriptionNodeValues = _projectSettingsModelRepository.GetAllDeviceInstances()
                .SelectMany(item => item.ContainerDifferences)
                .OfType<LinkerStoreModel>()
                .Select(item => new LinkerChange(new ModifierEntry(item.Modifier, item.Value),
                    new ParameterLocation(item.ContainerName, item.ParameterId), item.Action));

            return descriptionNodeValues;
        }

        /// <summary>
        /// First removes the container changes and linker records for this container name. It then
        /// adds the marker unless an equal one is already found by IndexOf; in that case it returns
        /// without adding it or raising the event.
        /// </summary>
        public void StoreRollingBackModel(RollingBackContainerModel model)
        {
            var storeModelCollection = _projectSettingsModelRepository.GetDeviceInstancelById(model.DeviceInstanceUId).ContainerDifferences;

            OrSpecification<IModelInfo> orSpecification = new(
                new ChangesByContainerNameSpecification(model.ContainerName),
                new LinkerChangesByContainerNameSpecification(model.ContainerName)
            );

            foreach (IModelInfo item in storeModelCollection.Where(orSpecification.IsSatisfied).ToList())
            {
                storeModelCollection.Remove(item);
            }

            if (storeModelCollection.IndexOf(model) >= 0)
            {
                return;
            }

            storeModelCollection.Add(model);

            DomainEvents.Raise(new ProjectModifiedEvent());
        }

        public void RemoveRollingBackModels(Guid deviceInstanceUid, string containerName)
        {
            var deviceInstance = _projectSettingsModelRepository.GetDeviceInstancelById(deviceInstanceUid);
            
            // The event is raised only when at least one marker was removed.
            if (RemoveRollingBackModels(containerName, deviceInstance.ContainerDifferences) > 0) DomainEvents.Raise(new ProjectModifiedEvent());
        }

        /// <summary>
        /// A stored record counts as the same change when parameter id, container, modifier
        /// (case-sensitive, InvariantCulture) and action all match. The value is not compared, so a
        /// record that differs only in value gets replaced.
        /// </summary>
        private static IEnumerable<LinkerStoreModel> FindPreviousChanges(LinkerChange newChange,
            IEnumerable<LinkerStoreModel> storedChanges)
        {
            LinkerChangesByContainerNameSpecification specification = new(newChange.ParameterLocation.ContainerName);

            return storedChanges.Where(item => item.ParameterId == newChange.ParameterLocation.ParameterId &&
                                               specification.IsSatisfied(item) &&
                                               string.Equals(item.Modifier, newChange.Modifier.Modifier,
                                                   StringComparison.InvariantCulture) &&
                                               item.Action == newChange.Action);
        }
        
        /// <summary>
        /// Matches markers by exact, case-sensitive container name and returns how many were
        /// removed, so the public overload can decide whether to raise the event.
        /// </summary>
        private static int RemoveRollingBackModels(string containerName, ICollection<IModelInfo> storeModelCollection)
        {
            var models = storeModelCollection.OfType<RollingBackContainerModel>().Where(item => string.Equals(item.ContainerName, containerName, StringComparison.InvariantCulture)).ToList();

            foreach (var model in models)
            {
                storeModelCollection.Remove(model);
            }

            return models.Count;
        }
    }
}
