/*
 * An async domain event that bundles a batch of parameter-change events with the device
 * description they apply to.
 */
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Events
{
    /// <summary>
    /// Произошло изменения в описаниях контейнеров.
    /// </summary>
    public class ContainerChangedEvent : DomainEventAsync
    {
        public ContainerParameterChangedEvent[] Events { get; }

        /// <summary>
        /// ссылка на концентратор устройств
        /// </summary>
        public DeviceDescription DeviceDescription { get; }

        public ContainerChangedEvent(IEnumerable<ContainerParameterChangedEvent> events, DeviceDescription deviceDescription)
        {
            DeviceDescription = deviceDescription;
            // The events are copied into an array, so the source sequence is read once and later
            // changes to it are not seen; a null sequence throws.
            Events = events.ToArray();
        }
    }
}
