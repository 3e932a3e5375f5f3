/*
 * Collects the changed parameter values from a device model's container differences that have no
 * counterpart in the loaded container descriptions. Only ContainerChanges entries are used. For
 * each one, the container descriptor is loaded by name, and the service reports either every
 * change (no descriptor) or only the changes whose parameter ID the descriptor's sections do not
 * contain. Each result carries the container name, parameter ID, property name and value. The
 * query is deferred, so descriptor loading and lookups run when the caller enumerates, and they
 * run again on every re-enumeration.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using ProgramRelayFBD.DomainLayer.ContainersVer2.TargetPlatformTransition;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;
using Jalmenex.DeviceContainersVer2;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.TargetPlatformTransition
{
    public class SelectMissedChangedParametersService : ISelectMissedChangedParametersService
    {
        /// <summary>
        /// ContainerDifferences is read when SelectMissedParameters is called, but the sequence it
        /// returns is walked only when the result is enumerated.
        /// </summary>
        private readonly DeviceModel _deviceModel;
        private readonly IContainerTemplateRepository _containerTemplateRepository;
        private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;
        private readonly IFindParameterDescriptorService _findParameterDescriptorService;

        public SelectMissedChangedParametersService(
            DeviceModel deviceModel,
            IContainerTemplateRepository containerTemplateRepository,
            IDeviceDescriptionRepository deviceDescriptionRepository,
            IFindParameterDescriptorService findParameterDescriptorService)
        {
            _deviceModel = deviceModel ?? throw new ArgumentNullException(nameof(deviceModel));
            _containerTemplateRepository = containerTemplateRepository ?? throw new ArgumentNullException(nameof(containerTemplateRepository));
            _deviceDescriptionRepository = deviceDescriptionRepository ?? throw new ArgumentNullException(nameof(deviceDescriptionRepository));
            _findParameterDescriptorService = findParameterDescriptorService ?? throw new ArgumentNullException(nameof(findParameterDescriptorService));
        }

        /// <summary>
        /// OfType drops difference kinds other than ContainerChanges. The flattened result keeps
        /// container order, then change order within each container.
        /// </summary>
        public IEnumerable<ChangedParameterFromContainer> SelectMissedParameters()
        {
            return _deviceModel.ContainerDifferences
                .OfType<ContainerChanges>()
                .SelectMany(SelectMissedChangedParametersFromContainerChanges);
        }

        private IEnumerable<ChangedParameterFromContainer> SelectMissedChangedParametersFromContainerChanges(ContainerChanges containerChanges)
        {
            var containerMetaData = GetContainerDescriptorByContainerName(containerChanges.ContainerName);

            // A null descriptor means the repository has no description for this container, so
            // none of its parameters can match and all of its changes count as missed.
            return containerMetaData is not null
                ? SelectMissedChangedParametersFromContainer(containerMetaData, containerChanges)
                : SelectAllChangedParametersFromMissedContainer(containerChanges);
        }

        private static IEnumerable<ChangedParameterFromContainer> SelectAllChangedParametersFromMissedContainer(ContainerChanges containerChanges)
        {
            return containerChanges
                .GetValues()
                .Select(containerChange => new ChangedParameterFromContainer(
                    containerChanges.ContainerName,
                    containerChange.ParameterId,
                    containerChange.PropertyName,
                    containerChange.Value));
        }

        /// <summary>
        /// A change is kept only when FindByParameterId returns null for its ID converted to a
        /// string, and the descriptor's sections are fetched again for every change. Example: if a
        /// container has changes for IDs 10 and 11 and only 10 is described, the result holds one
        /// entry, for 11.
        /// </summary>
        private IEnumerable<ChangedParameterFromContainer> SelectMissedChangedParametersFromContainer(
            ContainerDescriptor containerDescriptor,
            ContainerChanges containerChanges)
        {
            return containerChanges
                .GetValues()
                .Where(containerChange =>
                    _findParameterDescriptorService.FindByParameterId(
                        containerChange.ParameterId.ToString(),
                        containerDescriptor.GetDescriptorsSections()) is null)
                .Select(containerChange => new ChangedParameterFromContainer(
                    containerChanges.ContainerName,
                    containerChange.ParameterId,
                    containerChange.PropertyName,
                    containerChange.Value));
        }

        /// <summary>
        /// Turns the repository's not-found exception into null so the caller can branch instead of
        /// failing. Any other exception from loading still propagates.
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
