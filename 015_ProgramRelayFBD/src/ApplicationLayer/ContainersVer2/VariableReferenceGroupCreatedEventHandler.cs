/*
 * Checks each restored reference of the event against the device's container templates, one after
 * another, awaiting each template load. A reference fails when its template cannot be loaded, when
 * its parameter has no descriptor or no property, or when the variable it binds is a network
 * variable. Each failure writes one formatted message to the open project command's message
 * stream. A failure in the first two checks skips the rest for that reference. Nothing in the
 * project is changed here; the handler only reports.
 */
using System;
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
/// Checks the references from container parameters to variables that were restored with an opened
/// project against the device's container templates: a reference whose container, parameter or
/// variable cannot hold it is reported to the user of the opened project.
/// </summary>
internal sealed class VariableReferenceGroupCreatedEventHandler
{
    private readonly IContainerTemplateRepository _containerTemplateRepository;
    private readonly IDeviceDescriptionRepository _deviceDescriptionRepository;
    private readonly IFindParameterDescriptorService _findDescriptorSectionService;
    private readonly IFindParameterPropertyService _findParameterPropertyService;
    private readonly IVariableInfoRepository _variableInfoRepository;
    /// <summary>
    /// Only its MessageStreamOut is used, as the place every message goes.
    /// </summary>
    private readonly OpenProjectCommand _command;

    public VariableReferenceGroupCreatedEventHandler(IContainerTemplateRepository containerTemplateRepository,
        IDeviceDescriptionRepository deviceDescriptionRepository, IFindParameterDescriptorService findDescriptorSectionService,
        IFindParameterPropertyService findParameterPropertyService, IVariableInfoRepository variableInfoRepository,
        OpenProjectCommand command)
    {
        _containerTemplateRepository = containerTemplateRepository ?? throw new ArgumentNullException(nameof(containerTemplateRepository));
        _deviceDescriptionRepository = deviceDescriptionRepository ?? throw new ArgumentNullException(nameof(deviceDescriptionRepository));
        _findDescriptorSectionService = findDescriptorSectionService ?? throw new ArgumentNullException(nameof(findDescriptorSectionService));
        _findParameterPropertyService = findParameterPropertyService ?? throw new ArgumentNullException(nameof(findParameterPropertyService));
        _variableInfoRepository = variableInfoRepository ?? throw new ArgumentNullException(nameof(variableInfoRepository));
        _command = command ?? throw new ArgumentNullException(nameof(command));
    }

    public async Task Handle(VariableReferenceGroupCreatedEvent ev)
    {
        // Every reference of the group is checked, and a failure on one does not stop the others.
        foreach (var reference in ev.Events)
        {
            ContainerDescriptor container;
            try
            {
                // Only ContainerDescriptionNotFoundException is turned into a message; any other
                // exception from the load ends the whole handler.
                container = await _containerTemplateRepository.LoadContainerByNameAsync(reference.ContainerName, _deviceDescriptionRepository);
            }
            catch (ContainerDescriptionNotFoundException)
            {
                _command.MessageStreamOut.WriteMessage(string.Format(Resources.ContainerByNameNotFound, reference.ContainerName));
                continue;
            }

            // The parameter id is compared as text and searched among the descriptor sections
            // together with their children.
            var descriptor = _findDescriptorSectionService.FindByParameterId(reference.ParameterUniqueId.ToString(),
                container.GetDescriptorsSections().GetItemWithChildren());
            // A descriptor without a matching property counts as a missing parameter and gives the
            // same message.
            if (descriptor == null || _findParameterPropertyService.FindByDescriptorSection(descriptor, container) == null)
            {
                _command.MessageStreamOut.WriteMessage(string.Format(Resources.ContainerParameterNotFound, reference.ParameterUniqueId, reference.ContainerName));
                continue;
            }

            // The variables are fetched again for each reference. Only a match that is a
            // NetworkVariableInfo produces a message; a variable that is not found, or is of
            // another type, passes silently.
            if (_variableInfoRepository.GetAll().FirstOrDefault(item => item.UniqueId == reference.BindingVariableUniqueId) is NetworkVariableInfo variable)
            {
                _command.MessageStreamOut.WriteMessage(string.Format(Resources.NetworkVariableCanNotHaveReferenceFromContainer, variable.NameVariable));
            }
        }
    }
}
