/*
 * Selects the container references held by project variables that should be deleted because their
 * parameter is missing or hidden in the container descriptions. A reference whose device instance
 * belongs to a device extension module is never selected. Any other reference is selected if its
 * container has no descriptor, if the descriptor's sections lack its parameter ID, or if its node
 * index appears among the container's link indexes from the linker description. The filter is
 * lazy, so the repositories are queried for each reference during enumeration.
 */
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.References;
using ProgramRelayFBD.DomainLayer.ContainersVer2.TargetPlatformTransition;
using Jalmenex.DeviceContainersVer2;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.TargetPlatformTransition
{
    public sealed class SelectReferencesToDeleteService : ISelectReferencesToDeleteService
    {
        private readonly IVariableManager _variableManager;
        private readonly IContainerTemplateRepository _containerTemplateRepository;
        private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;
        private readonly ILinkerDescriptionItemRepository _linkerDescriptionItemRepository;
        private readonly IFindParameterDescriptorService _findParameterDescriptorService;
        private readonly IFindNodeIndexService _findNodeIndexService;
        private readonly IProjectSettingsModelRepository _projectSettingsModelRepository;

        public SelectReferencesToDeleteService(
            IVariableManager variableManager,
            IContainerTemplateRepository containerTemplateRepository,
            IDeviceDescriptionRepository deviceDescriptionRepository,
            ILinkerDescriptionItemRepository linkerDescriptionItemRepository,
            IFindParameterDescriptorService findParameterDescriptorService,
            IFindNodeIndexService findNodeIndexService,
            IProjectSettingsModelRepository projectSettingsModelRepository)
        {
            _variableManager = variableManager ?? throw new ArgumentNullException(nameof(variableManager));
            _containerTemplateRepository = containerTemplateRepository ?? throw new ArgumentNullException(nameof(containerTemplateRepository));
            _deviceDescriptionRepository = deviceDescriptionRepository ?? throw new ArgumentNullException(nameof(deviceDescriptionRepository));
            _linkerDescriptionItemRepository = linkerDescriptionItemRepository ?? throw new ArgumentNullException(nameof(linkerDescriptionItemRepository));
            _findParameterDescriptorService = findParameterDescriptorService ?? throw new ArgumentNullException(nameof(findParameterDescriptorService));
            _findNodeIndexService = findNodeIndexService ?? throw new ArgumentNullException(nameof(findNodeIndexService));
            _projectSettingsModelRepository = projectSettingsModelRepository ?? throw new ArgumentNullException(nameof(projectSettingsModelRepository));
        }

        /// <summary>
        /// Flattens the container references of all variables, so one variable can contribute
        /// several entries.
        /// </summary>
        public IEnumerable<VariableReferenceFromContainer> SelectReferenceToMissedOrHiddenParameters()
        {
            var referencesFromVariables = _variableManager.GetVariables()
                .SelectMany(variableInfo => variableInfo.GetReferences().OfType<VariableReferenceFromContainer>());
            return referencesFromVariables.Where(ShouldReferenceBeDeleted);
        }

        private bool ShouldReferenceBeDeleted(VariableReferenceFromContainer reference)
        {
            // This check comes first, so module references are kept whatever the container
            // descriptions say.
            if (IsReferencedFromDeviceModule(reference))
            {
                return false;
            }

            var containerMetaData = GetContainerDescriptorByContainerName(reference.Parameter.ContainerName);

            // The || chain short-circuits. IsHiddenParameter runs only when the descriptor exists
            // and the parameter ID was found, so containerMetaData is never null inside it.
            return containerMetaData is null ||
                _findParameterDescriptorService.FindByParameterId(reference.Parameter.ParameterUniqueId.ToString(), containerMetaData.GetDescriptorsSections()) is null ||
                IsHiddenParameter(reference, containerMetaData);
        }

        /// <summary>
        /// Loads the extension modules anew for each reference tested, and matches the reference's
        /// DeviceInstanceId against each module's UniqueId.
        /// </summary>
        private bool IsReferencedFromDeviceModule(VariableReferenceFromContainer reference)
        {
            var deviceModules = _projectSettingsModelRepository.GetDeviceExtensionModels();
            return deviceModules
                .Any(deviceModule => reference.DeviceInstanceId == deviceModule.UniqueId);
        }

        private bool IsHiddenParameter(
            VariableReferenceFromContainer reference,
            ContainerDescriptor containerDescriptor)
        {
            // This is computed outside the try, so failures while loading or reading the linker
            // items propagate instead of being treated as hidden.
            var hiddenParameterIndexes = GetHiddenParameterIndexes(_linkerDescriptionItemRepository.LoadLinkDescriptionItems(), reference.Parameter.ContainerName);
            try
            {
                var parameterIndex = _findNodeIndexService.FindByParameterId(reference.Parameter.ParameterUniqueId.ToString(), containerDescriptor);
                // A found index counts as hidden only when it equals one of the parsed link
                // indexes.
                return hiddenParameterIndexes.Contains(parameterIndex);
            }
            catch (CompilerException)
            {
                // параметр со скрытым индексом здесь вызывает CompilerException
                return true;
            }
        }

        /// <summary>
        /// Requires exactly one LINKS node, exactly one CONTAINERS node, and exactly one CONTAINERS
        /// property whose value is the container name; Single throws InvalidOperationException
        /// otherwise. That property name is the index used to select links where the container is
        /// the destination or the source, and Union removes duplicate pairs.
        /// </summary>
        private static IEnumerable<int?> GetHiddenParameterIndexes(IEnumerable<DescriptionItem> linkerItems, string containerName)
        {
            var notNullLinkerItems = linkerItems.ToList();
            var justLinkerItems = notNullLinkerItems.GetNodes("LINKS").Single();
            var containerVersionIndexies = notNullLinkerItems.GetNodes("CONTAINERS").Single();
            var containerVersionIndex = containerVersionIndexies.GetPropertyNamesByValue(containerName).Single();
            var linkedItems = justLinkerItems.GetContainerLinksAsDestination(containerVersionIndex)
                .Union(justLinkerItems.GetContainerLinksAsSource(containerVersionIndex));
            // The second element of each link is parsed as an int. For example, links whose second
            // elements are "7" and "x" yield 7 and null. The projection is deferred until Contains
            // enumerates it.
            var hiddenParameterIndexies = linkedItems.Select(item =>
            {
                if (!int.TryParse(item.Item2, out var hiddenParameterIndex))
                {
                    return null;
                }

                return hiddenParameterIndex as int?;
            });

            return hiddenParameterIndexies;
        }

        /// <summary>
        /// Converts the not-found exception to null, as the missed-parameters service does. A null
        /// result makes ShouldReferenceBeDeleted select the reference.
        /// </summary>
        private ContainerDescriptor? GetContainerDescriptorByContainerName(string containerName)
        {
            try
            {
                return _containerTemplateRepository.LoadContainerByName(containerName, _deviceDescriptionRepository);
            }
            catch (ContainerDescriptionNotFoundException)
            {
                return null;
            }
        }
    }
}
