using Jalmenex.General;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.Events
{
    /// <summary>
    /// Доменное событие.
    /// Сигнализирует о том что проект был модифицирован относительно загруженной версии.
    /// </summary>
    public sealed class ProjectModifiedEvent : DomainEvent
    {
        /// <summary>
        /// Кокструктор для внутреннего использования.
        /// </summary>
        internal ProjectModifiedEvent()
        {
        }
    }
}
