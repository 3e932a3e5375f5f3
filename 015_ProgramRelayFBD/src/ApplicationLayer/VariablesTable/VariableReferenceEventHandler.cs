/*
 * When a variable is no longer referenced as a command, loads the remote variable model by its
 * unique id and clears its command link to Guid.Empty.
 */
using System;
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable;

internal sealed class VariableReferenceEventHandler : IDomainEventHandler<VariableAsCommandReferenceFromVariableRemovedEvent>
{
    private readonly IRemoteVariableModelRepository _variableModelRepository;
    public VariableReferenceEventHandler(IRemoteVariableModelRepository variableModelRepository)
    {
        _variableModelRepository = variableModelRepository;
    }

    /// <summary>
    /// A model that cannot be loaded throws InvalidOperationException rather than being skipped, so
    /// the event must name a model the repository holds.
    /// </summary>
    public void Handle(VariableAsCommandReferenceFromVariableRemovedEvent @event)
    {
        (_variableModelRepository.LoadByVariableModelUniqueIdOnly(@event.VariableModelUId)
            ?? throw new InvalidOperationException())
         .VariableAsCommand = Guid.Empty;
    }
}
