using System;
using Jalmenex.General;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.Events
{
    /// <summary>
    /// Доменное событие.
    /// Сигнализирует о том что проект был сохранен на диск в версии программы <see cref="ProjectVersion"/>,
    /// которая отлична от текущей версии программы.
    /// </summary>
    public sealed class ProjectWasSavedInOlderVersionOfApplicationEvent : DomainEvent
    {
        /// <summary>
        /// Версия программы, в которой был сохранен проект.
        /// </summary>
        public Version ProjectVersion { get; }

        /// <summary>
        /// Кокструктор для внутреннего использования.
        /// </summary>
        internal ProjectWasSavedInOlderVersionOfApplicationEvent(Version projectVersion)
        {
            // The version is stored without any check, so a null value is kept as is. Receivers
            // decide how it compares with the current application version.
            ProjectVersion = projectVersion;
        }
    }
}
