using System;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.Events
{
    /// <summary>
    /// Represents the event that comes in when slot number in <see cref="Jalmenex.ExternalInterfaces.IDeviceModuleModel"/> is changed
    /// </summary>
    internal sealed class InterfaceSlotNumberChangedEvent : DomainEvent
    {
        /// <summary>
        /// Only the id of the interface model is carried. Subscribers read the new slot number from
        /// the model itself.
        /// </summary>
        public InterfaceSlotNumberChangedEvent(Guid interfaceId)
        {
            InterfaceModelId = interfaceId;
        }

        public Guid InterfaceModelId { get; }
    }
}
