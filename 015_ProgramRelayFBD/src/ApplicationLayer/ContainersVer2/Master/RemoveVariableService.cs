/*
 * Removes one remote variable from a slave device, first giving the reference service a chance to
 * clear anything that still uses it. The device is looked up and the matching variable model is
 * found by id. If the variable's descriptor has references, the reference service edits it, and
 * removal stops with VariableHasReferencesException when references remain. Otherwise the
 * removed-variable event handler is registered and the variable is deleted from the variable
 * manager, from the repository, and from the device model's own list.
 */
using System.Linq;
using DomainTemplates;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Exceptions;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.ApplicationLayer.SchemeEditor;
using ProgramRelayFBD.Properties;
using Resources = Jalmenex.ExternalInterfaces.Properties.Resources;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

internal class RemoveVariableService : IRemoveVariableService
{
    private readonly IRemoteSlaveDeviceRepository _deviceModelRepository;
    private readonly ISynchronizeWithVariableManagerService _synchronizeWithVariableManager;
    private readonly IRemoteVariableModelRepository _variableModelRepository;
    private readonly IDomainEventHandler<RemoteVariableModelRemovedEvent> _remoteVariableRemovedEventHandler;
    private readonly IVariableReferenceService _variableReferenceService;
    private readonly IVariableManager _variableManager;

    public RemoveVariableService(IRemoteSlaveDeviceRepository deviceModelRepository,
                                 ISynchronizeWithVariableManagerService synchronizeWithVariableManager,
                                 IRemoteVariableModelRepository variableModelRepository,
                                 IDomainEventHandler<RemoteVariableModelRemovedEvent> remoteVariableRemovedEventHandler,
                                 IVariableReferenceService variableReferenceService,
                                 IVariableManager variableManager)
    {
        _deviceModelRepository = deviceModelRepository;
        _synchronizeWithVariableManager = synchronizeWithVariableManager;
        _variableModelRepository = variableModelRepository;
        _remoteVariableRemovedEventHandler = remoteVariableRemovedEventHandler;
        _variableReferenceService = variableReferenceService;
        _variableManager = variableManager;
    }

    public void RemoveByUniqueId(Guid variableUniqueId, Guid deviceUniqueId)
    {

        // An unknown device id throws InvalidOperationException with no message.
        if (_deviceModelRepository.GetByUniqueId(deviceUniqueId) is not { } deviceModel)
            throw new InvalidOperationException();

        // Holds the models whose UniqueId matches; when the list is empty, First below throws
        // InvalidOperationException.
        var variables = deviceModel.GetDeviceVariables()
                                   .OfType<RemoteVariableModel>()
                                   .Where(var => var.UniqueId == variableUniqueId)
                                   .ToList();

        var variableDescriptor = _variableManager.GetVariableDescriptor(variables.First().VariableId)!;

        if (variableDescriptor.GetReferences().Any())
        {

            // After the edit the references are read again, because the edit may or may not have
            // removed them all.
            _variableReferenceService.Edit(variableDescriptor, Resources.RemoveSelectedReferences);

            if (variableDescriptor.GetReferences().Any())
                throw new VariableHasReferencesException();
        }

        // The discard keeps the registration alive until the method returns.
        using var _ = DomainEvents.RegisterHandler<RemoteVariableModelRemovedEvent>(_remoteVariableRemovedEventHandler.Handle);

        // This repeats the reference check on the list and throws if a reference is still found.
        _synchronizeWithVariableManager.RemoveVariables(variables);

        _variableModelRepository.RemoveByUniqueId(variableUniqueId, deviceUniqueId);
        // Also removed from the device model itself, so the device no longer lists the variable.
        deviceModel.RemoveVariableModelByUniqueId(variableUniqueId);

    }
}
