using System;
using Jalmenex.ExternalInterfaces;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.Events
{
    /// <summary>
    /// Событие означает обнаружение типа модели <see cref="IDomainModel"/> которое нуждается в удалении
    /// из проекта и выбранной платформы
    /// </summary>
    internal sealed class ModelTypeToRemoveFromProjectSettingsDiscoveredEvent : DomainEvent
    {
        /// <summary>
        /// Carries a model type instead of instances, so the removal applies to every model of that
        /// type.
        /// </summary>
        public ModelTypeToRemoveFromProjectSettingsDiscoveredEvent(Type modelType)
        {
            ModelType = modelType;
        }

        /// <summary>
        /// Представляет тип модели, свойство <see cref="ModelInfoContainer.Model"/> которой
        /// будет отдано
        /// </summary>
        public Type ModelType { get; }
    }
}
