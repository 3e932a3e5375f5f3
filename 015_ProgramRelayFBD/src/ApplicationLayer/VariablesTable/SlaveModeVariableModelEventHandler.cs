/*
 * Keeps the mapping-parameter repository in step with network variables: an added event stores the
 * event's parameter under its variable id, and a removed event deletes whatever was stored for
 * that id.
 */
using System;
using ProgramRelayFBD.DomainLayer;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Events;
using ProgramRelayFBD.DomainLayer.Events;

namespace ProgramRelayFBD.ApplicationLayer.VariablesTable
{
  public sealed class SlaveModeVariableModelEventHandler : IDomainEventHandler<NetworkVariableAddedEvent>, IDomainEventHandler<NetworkVariableRemovedEvent>
  {
    private readonly IMappingParameterRepository _mappingParameterRepository;

    /// <summary>
    /// Internal, so only this assembly can construct it; a null repository is rejected at once.
    /// </summary>
    internal SlaveModeVariableModelEventHandler(IMappingParameterRepository containerParameterDataRepo)
    {
      _mappingParameterRepository = containerParameterDataRepo ?? throw new ArgumentNullException(nameof(containerParameterDataRepo));
    }
    
    public void Handle(NetworkVariableAddedEvent @event)
    {
      _mappingParameterRepository.Store(@event.VariableId, @event.Parameter);
    }

    public void Handle(NetworkVariableRemovedEvent @event)
    {
      _mappingParameterRepository.RemoveByVariableUniqueId(@event.VariableId);
    }
  }
}
