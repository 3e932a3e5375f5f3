using System.Collections.Generic;
using System.Linq;
using Jalmenex.ExternalInterfaces;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.Events
{
    /// <summary>
    /// Событие означает что были найдены модели <see cref="IDomainModel"/>, нуждающиеся в удалении
    /// из выбранной платформы и проекта
    /// </summary>
    internal sealed class ModelsToRemoveFromProjectSettingsDiscoveredEvent : DomainEvent
    {
        public ModelsToRemoveFromProjectSettingsDiscoveredEvent(IEnumerable<IModelInfo> models)
        {
            // The models are copied into a new list when the event is created, so changing the
            // source enumerable afterwards does not affect the event.
            Models = models.ToList();
        }

        /// <summary>
        /// Множество моделей, отданных свойством <see cref="ModelInfoContainer.Model"/>
        /// </summary>
        public List<IModelInfo> Models { get; }
    }
}
