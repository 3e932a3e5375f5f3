using Jalmenex.ExternalInterfaces;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.Events
{
    /// <summary>
    /// Событие означает что была найдена модель <see cref="IDomainModel"/>, нуждающаяся в добавлении
    /// в выбранную платформу и проект
    /// </summary>
    internal sealed class ModelForAddToProjectSettingsDiscoveredEvent : DomainEvent
    {
        /// <summary>
        /// Carries the single model that should be added to the selected platform and the project
        /// settings.
        /// </summary>
        public ModelForAddToProjectSettingsDiscoveredEvent(IModelInfo model)
        {
            Model = model;
        }

        /// <summary>
        /// Представляет модель, отданную свойством <see cref="ModelInfoContainer.Model"/>
        /// </summary>
        public IModelInfo Model { get; }
    }
}
