using System;
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.DomainLayer.VariableDescriptors.VariableReferences;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable;

/// <summary>
/// A variable that a slave device was bound to is gone: the device stops keeping its status or
/// starting its poll in it.
/// </summary>
internal sealed class VariableReferenceFromSlaveDeviceRemovedEventHandler : IDomainEventHandler<VariableReferenceFromSlaveDeviceRemovedEvent>
{
    private readonly IRemoteSlaveDeviceRepository _remoteSlaveDeviceRepository;

    public VariableReferenceFromSlaveDeviceRemovedEventHandler(IRemoteSlaveDeviceRepository remoteSlaveDeviceRepository)
    {
        _remoteSlaveDeviceRepository = remoteSlaveDeviceRepository ?? throw new ArgumentNullException(nameof(remoteSlaveDeviceRepository));
    }

    /// <summary>
    /// Throws InvalidOperationException when no slave device has this id.
    /// </summary>
    public void Handle(VariableReferenceFromSlaveDeviceRemovedEvent @event)
    {
        var device = _remoteSlaveDeviceRepository.GetByUniqueId(@event.SlaveDeviceModelUId)
                     ?? throw new InvalidOperationException();

        if (device.StatusVariableUId == @event.BindingVariableUId)
            device.StatusVariableUId = Guid.Empty;

        if (device.PollVariableUId == @event.BindingVariableUId)
            device.PollVariableUId = Guid.Empty;
    }
}
