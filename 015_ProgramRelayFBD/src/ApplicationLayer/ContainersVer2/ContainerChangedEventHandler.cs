/*
 * Checks each change set of the event in turn: the container template named by the change set is
 * loaded and awaited before the next one. A template that cannot be found is reported once and its
 * parameters are skipped. Otherwise each distinct changed parameter id is searched among the
 * template's descriptor sections and their children. A message is written when no descriptor
 * matches, or when the container has no property for the descriptor that was found. Nothing is
 * changed; reports go to the message stream of the project being opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Jalmenex.DeviceContainersVer2;
using ProgramRelayFBD.ApplicationLayer.ProjectSerialization;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Services;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2;

/// <summary>
/// Checks the changed container parameters restored with an opened project against the device's
/// container templates: a change whose container or parameter the device no longer describes is
/// reported to the user of the opened project.
/// </summary>
internal sealed class ContainerChangedEventHandler
{
    private readonly IContainerTemplateRepository _containerTemplateRepository;
    private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;
    private readonly IFindParameterDescriptorService _findDescriptorSectionService;
    private readonly IFindParameterPropertyService _findParameterPropertyService;
    /// <summary>
    /// Its MessageStreamOut receives every message this handler writes.
    /// </summary>
    private readonly OpenProjectCommand _command;

    public ContainerChangedEventHandler(IContainerTemplateRepository containerTemplateRepository,
        IDeviceDescriptionRepository deviceDescriptionRepository, IFindParameterDescriptorService findDescriptorSectionService,
        ILinkerEntriesRepository linkerEntriesRepository, IFindParameterPropertyService findParameterPropertyService,
        ITypeConverterProvider typeConverterProvider, OpenProjectCommand command)
    {
        _containerTemplateRepository = containerTemplateRepository ?? throw new ArgumentNullException(nameof(containerTemplateRepository));
        _deviceDescriptionRepository = deviceDescriptionRepository ?? throw new ArgumentNullException(nameof(deviceDescriptionRepository));
        _findDescriptorSectionService = findDescriptorSectionService ?? throw new ArgumentNullException(nameof(findDescriptorSectionService));
        _findParameterPropertyService = findParameterPropertyService ?? throw new ArgumentNullException(nameof(findParameterPropertyService));
        _command = command ?? throw new ArgumentNullException(nameof(command));
    }

    public async Task Handle(ContainerChangedEvent ev)
    {
        foreach (var changes in ev.Events.Select(item => item.Changes))
        {
            ContainerDescriptor container;
            try
            {
                // The device description repository is passed along so the template is resolved
                // for the current device.
                container = await _containerTemplateRepository.LoadContainerByNameAsync(changes.ContainerName, _deviceDescriptionRepository);
            }
            catch (ContainerDescriptionNotFoundException)
            {
                // Only ContainerDescriptionNotFoundException is turned into a message; any other
                // exception from the load ends Handle.
                _command.MessageStreamOut.WriteMessage(string.Format(Resources.ContainerByNameNotFound, changes.ContainerName));
                continue;
            }

            // Materialized once so the flattened descriptor tree is not rebuilt for every
            // parameter id.
            IEnumerable<DescriptionItem> descriptors = container.GetDescriptorsSections().GetItemWithChildren().ToList();
            // Distinct makes a parameter changed several times count once, e.g. ids 5, 5 and 7 are
            // checked as 5 and 7.
            foreach (var parameterId in changes.GetValues().Select(item => item.ParameterId).Distinct())
            {
                // The finder takes the id as a string, so the changed id is converted before the
                // search.
                var descriptor = _findDescriptorSectionService.FindByParameterId(parameterId.ToString(), descriptors);
                // The property lookup runs only when a descriptor was found, so a null descriptor
                // never reaches it.
                if (descriptor == null || _findParameterPropertyService.FindByDescriptorSection(descriptor, container) == null)
                {
                    _command.MessageStreamOut.WriteMessage(string.Format(Resources.ContainerParameterNotFound, parameterId, changes.ContainerName));
                }
            }
        }
    }
}
