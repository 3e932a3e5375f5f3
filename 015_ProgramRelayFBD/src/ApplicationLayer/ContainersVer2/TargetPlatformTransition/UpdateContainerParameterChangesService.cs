/*
 * Carries the container parameter changes recorded for the source device over to containers on the
 * target device by rewriting the device model's ContainerDifferences. For each changed parameter,
 * the source container is resolved first, and then the matching groups, loaded once per call, are
 * searched for that parameter. Another member of the first matching group is then taken if its
 * container is listed in the supplied descriptions and also resolves on the target device. When a
 * parameter can't be carried over this way, it is removed from the differences instead. Container
 * lookups go through GetContainerDescriptor, which turns a not-found exception into null.
 */
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ProgrammableRelay.Containers;

using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Specifications;
using ProgramRelayFBD.DomainLayer.ContainersVer2.TargetPlatformTransition;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.TargetPlatformTransition
{
    public class UpdateContainerParameterChangesService : IUpdateContainerParameterChangesService
    {
        /// <summary>
        /// Its ContainerDifferences collection is the only state this service changes.
        /// </summary>
        private readonly DeviceModel _deviceModel;
        /// <summary>
        /// Both source repositories resolve the container names that appear in the changed
        /// parameters.
        /// </summary>
        private readonly IContainerTemplateRepository _sourceContainerTemplateRepository;
        private readonly IDeviceDescriptionRepository _sourceDeviceDescriptionRepository;
        /// <summary>
        /// Both target repositories resolve container names on the new platform.
        /// </summary>
        private readonly IContainerTemplateRepository _targetContainerTemplateRepository;
        private readonly IDeviceDescriptionRepository _targetDeviceDescriptionRepository;
        /// <summary>
        /// Holds groups of parameter identifiers from different containers that are treated as the
        /// same parameter.
        /// </summary>
        private readonly IParametersFromContainersMatchingRepository _parametersMatchingRepository;

        public UpdateContainerParameterChangesService(DeviceModel deviceModel,
            IContainerTemplateRepository sourceContainerTemplateRepository,
            IDeviceDescriptionRepository sourceDeviceDescriptionRepository,
            IContainerTemplateRepository targetContainerTemplateRepository,
            IDeviceDescriptionRepository targetDeviceDescriptionRepository,
            IParametersFromContainersMatchingRepository parametersMatchingRepository)
        {
            _deviceModel = deviceModel ?? throw new ArgumentNullException(nameof(deviceModel));
            _sourceContainerTemplateRepository = sourceContainerTemplateRepository ?? throw new ArgumentNullException(nameof(sourceContainerTemplateRepository));
            _sourceDeviceDescriptionRepository = sourceDeviceDescriptionRepository ?? throw new ArgumentNullException(nameof(sourceDeviceDescriptionRepository));
            _targetContainerTemplateRepository = targetContainerTemplateRepository ?? throw new ArgumentNullException(nameof(targetContainerTemplateRepository));
            _targetDeviceDescriptionRepository = targetDeviceDescriptionRepository ?? throw new ArgumentNullException(nameof(targetDeviceDescriptionRepository));
            _parametersMatchingRepository = parametersMatchingRepository ?? throw new ArgumentNullException(nameof(parametersMatchingRepository));
        }

        public void UpdateChangedParameters(IEnumerable<ChangedParameterFromContainer> changedParametersFromContainers,
            IReadOnlyList<ContainerDescription> containersDescriptions)
        {
            // The matchings are loaded and listed once, so every changed parameter is checked
            // against the same snapshot without repeated repository reads.
            List<ParametersFromContainersMatching> modParamsMatchingFromRepo = _parametersMatchingRepository.LoadAll().ToList();
            foreach (ChangedParameterFromContainer changedParameterFromContainer in changedParametersFromContainers)
            {
                UpdateChangedParameter(changedParameterFromContainer, modParamsMatchingFromRepo, containersDescriptions);
            }
        }

        private void UpdateChangedParameter(ChangedParameterFromContainer changedParameter,
            IEnumerable<ParametersFromContainersMatching> matchingList, IReadOnlyList<ContainerDescription> containerDescriptions)
        {
            // Looked up on the source device. If the container is missing this returns null and
            // the parameter is removed from the differences.
            ContainerDescriptor containerDescriptor = GetContainerDescriptor(changedParameter.ContainerName,
                _sourceContainerTemplateRepository, _sourceDeviceDescriptionRepository);
            if (containerDescriptor == null)
            {
                RemoveMissingChangedParameter(changedParameter);
                return;
            }
            
            // Matchings are scanned in repository order, and the first one that holds the same
            // parameter id in the resolved source container decides the outcome.
            foreach (ParametersFromContainersMatching matching in matchingList)
            {
                ParameterIdentifierFromContainer matchedParameter = matching.ParametersFromContainers.FirstOrDefault(p =>
                    p.ParameterId == changedParameter.ParameterUId && p.ContainerId == containerDescriptor.Id);

                if (matchedParameter != null)
                {
                    // The other members of the matching are the candidates for the target. If none
                    // of them works, the loop breaks and the parameter is removed without trying
                    // later matchings.
                    if (!TryUpdateChangedParameterByFoundMatching(changedParameter,
                        matching.ParametersFromContainers.Where(p => p != matchedParameter), containerDescriptions))
                    {
                        break;
                    }
                    return;
                }
            }
            // This is reached when no matching holds the parameter or when the matching found gave
            // no usable target.
            RemoveMissingChangedParameter(changedParameter);
        }

        /// <summary>
        /// Returns true at the first candidate, in list order, whose container id is in
        /// containerDescriptions and whose name loads from the target repositories. It returns
        /// false if no candidate qualifies, including when the list is empty.
        /// </summary>
        private bool TryUpdateChangedParameterByFoundMatching(ChangedParameterFromContainer changedParameter,
            IEnumerable<ParameterIdentifierFromContainer> paramIdsFromContainers,
            IReadOnlyList<ContainerDescription> containerDescriptions)
        {
            foreach (ParameterIdentifierFromContainer parameterIdentifier in paramIdsFromContainers)
            {
                // The description maps the candidate's container id to a name, and that name is
                // then looked up on the target device.
                ContainerDescription? descriptor = containerDescriptions
                    .FirstOrDefault(c => c.Id == parameterIdentifier.ContainerId);
                if (descriptor != null)
                {
                    ContainerDescriptor? targetDescriptor = GetContainerDescriptor(descriptor.Name,
                        _targetContainerTemplateRepository, _targetDeviceDescriptionRepository);
                    if (targetDescriptor != null)
                    {
                        UpdateChangedParameterByFoundMatchingInTargetContainer(changedParameter,
                            targetDescriptor.Name, parameterIdentifier);
                        return true;
                    }
                }
            }
            return false;
        }

        private void UpdateChangedParameterByFoundMatchingInTargetContainer(ChangedParameterFromContainer changedParameter,
            string targetContainerName, ParameterIdentifierFromContainer parameterIdentifier)
        {

            // A value is over the limit only when MaxValue is set and the value parses as an int.
            // For example, with MaxValue 100 the value "150" gives true and "abc" gives false.
            bool IsParameterValueMoreThanMatchingParameterMaxValue()
            {
                if (parameterIdentifier.MaxValue != null && int.TryParse(changedParameter.Value, out int numberValue))
                {
                    return numberValue > parameterIdentifier.MaxValue;
                }
                return false;
            }

            // Gathers every existing difference entry for the source container's name.
            ChangesByContainerNameSpecification specification = new(changedParameter.ContainerName);
            List<IContainerModel> containerModels = _deviceModel.ContainerDifferences
                .OfType<IContainerModel>()
                .Where(specification.IsSatisfied)
                .ToList();

            // The new entry is named after the target container and pairs the target parameter id
            // with the source property name and value.
            ContainerChanges targetContainerChanges = new(targetContainerName, new[]
            {
                new DescriptionNodeValue(parameterIdentifier.ParameterId, changedParameter.PropertyName, changedParameter.Value),
            });

            // The source container's entries are removed in every case, so when the value exceeds
            // the maximum, none of them are added back.
            foreach (IModelInfo container in containerModels.Cast<IModelInfo>())
            {
                _deviceModel.ContainerDifferences.Remove(container);
            }
            if (!IsParameterValueMoreThanMatchingParameterMaxValue())
            {
                // ConcatenateFrom combines the target entry with the removed source entries into
                // one entry.
                _deviceModel.ContainerDifferences.Add(targetContainerChanges.ConcatenateFrom(containerModels));
            }
        }

        /// <summary>
        /// Rebuilds the first ContainerChanges that matches the container name without the given
        /// parameter, and does nothing if there is no such entry or value. For example, with values
        /// A and B, removing A leaves an entry with only B, while removing the only value drops the
        /// entry.
        /// </summary>
        private void RemoveMissingChangedParameter(ChangedParameterFromContainer changedParameter)
        {
            ContainerChanges? containerChanges = _deviceModel.ContainerDifferences
                .OfType<ContainerChanges>().FirstOrDefault(item => item.ContainerName == changedParameter.ContainerName);
            if (containerChanges == null)
                return;

            List<DescriptionNodeValue> containerChangesValues = containerChanges.GetValues().ToList();
            DescriptionNodeValue? changedParameterDescriptor = containerChangesValues
                .FirstOrDefault(item => item?.ParameterId == changedParameter.ParameterUId);

            if (changedParameterDescriptor == null)
                return;

            containerChangesValues.Remove(changedParameterDescriptor);
            // Values are not edited in place: the old entry is removed and a rebuilt one is added
            // only if any values remain.
            _deviceModel.ContainerDifferences.Remove(containerChanges);

            if (containerChangesValues.Count > 0)
            {
                _deviceModel.ContainerDifferences.Add(new ContainerChanges(containerChanges.ContainerName, containerChangesValues));
            }
        }

        /// <summary>
        /// Only ContainerDescriptionNotFoundException becomes null, and any other exception
        /// propagates to the caller.
        /// </summary>
        private static ContainerDescriptor? GetContainerDescriptor(string containerName,
            IContainerTemplateRepository containerRepo, IDeviceDescriptionRepository deviceRepo)
        {
            try
            {
                return containerRepo.LoadContainerByName(containerName, deviceRepo);
            }
            catch (ContainerDescriptionNotFoundException)
            {
                return null;
            }
        }
    }
}
