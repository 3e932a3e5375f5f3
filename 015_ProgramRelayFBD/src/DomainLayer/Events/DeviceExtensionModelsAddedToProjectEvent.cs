using System.Collections.Generic;
using System.Linq;
using DomainTemplates;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.DomainLayer.Events
{
    /// <summary>
    /// Представляет событие возникающее после того как в проект были добавлены <see cref="DeviceExtensionModel"/>
    /// </summary>
    public sealed class DeviceExtensionModelsAddedToProjectEvent : DomainEvent
    {
        /// <summary>
        /// Internal constructor: only the domain layer raises this event.
        /// </summary>
        internal DeviceExtensionModelsAddedToProjectEvent(IEnumerable<DeviceExtensionModel> deviceExtensionModels)
        {
            // The sequence is copied into an array, so later changes to the source collection do
            // not affect the event.
            DeviceExtensionModels = deviceExtensionModels.ToArray();
        }

        /// <summary>
        /// Множество моделей расширений, добавленных в проект
        /// </summary>
        public DeviceExtensionModel[] DeviceExtensionModels { get; }
    }
}
