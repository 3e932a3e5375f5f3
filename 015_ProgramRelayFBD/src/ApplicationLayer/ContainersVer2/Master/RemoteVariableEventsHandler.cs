using System;
using CommandProcessor;
using ProgramRelayFbd.Messages.Events;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

/// <summary>
/// Keeps the request model of a remote variable in step with the events about it: a renamed
/// variable gives its model the new name. The addresses of the requests change through the
/// commands of the master module, which answer whether the change is taken.
/// </summary>
internal sealed class RemoteVariableEventsHandler : IEventHandler
{
    private readonly IUpdateRemoteVariableService _updateRemoteVariableService;

    public RemoteVariableEventsHandler(IUpdateRemoteVariableService updateRemoteVariableService)
    {
        _updateRemoteVariableService = updateRemoteVariableService ?? throw new ArgumentNullException(nameof(updateRemoteVariableService));
    }

    public void Handle(Event @event)
    {
        if (@event is RemoteVariableNameChangedEvent ev)
        {
            _updateRemoteVariableService.UpdateName(ev.Name, ev.VariableModelUId, ev.DeviceUniqueId);
        }
    }
}
