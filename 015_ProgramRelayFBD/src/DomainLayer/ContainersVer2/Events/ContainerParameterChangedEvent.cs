/*
 * A synchronous domain event that wraps one ContainerChanges value; ContainerChangedEvent groups
 * several of these under one device description.
 */
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.ContainersVer2.ValueObjects;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Events
{
    /// <summary>
    /// Произошло изменение параметров сущности.
    /// </summary>
    public class ContainerParameterChangedEvent : DomainEvent
    {
        public ContainerChanges Changes { get; }

        public ContainerParameterChangedEvent(ContainerChanges changes)
        {
            Changes = changes;
        }
    }
}
