using System;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.Events
{
    /// <summary>
    /// Событие информирует о том, что файл был сохранен в версии, являющейся меньшей чем текущая
    /// </summary>
    public sealed class ProjectWasSavedInLowerVersionOfApplicationEvent : DomainEvent
    {
        /// <summary>
        /// Internal constructor: raised only when the version stored in the project file is lower
        /// than the version of the running application.
        /// </summary>
        internal ProjectWasSavedInLowerVersionOfApplicationEvent(Version projectVersion)
        {
            ProjectVersion = projectVersion;
        }

        /// <summary>
        /// Версия приложения, в которой был сохранен файл
        /// </summary>
        public Version ProjectVersion { get; }
    }
}
