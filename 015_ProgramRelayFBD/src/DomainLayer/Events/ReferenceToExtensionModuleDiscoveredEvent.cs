using System;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.Events
{
    /// <summary>
    /// Represents an event that comes in when reference lead to extension module info discovered
    /// </summary>
    public sealed class ReferenceToExtensionModuleDiscoveredEvent : DomainEvent
    {
        /// <summary>
        /// A default field handle is rejected, because subscribers need a real field to write the
        /// resolved module reference into.
        /// </summary>
        public ReferenceToExtensionModuleDiscoveredEvent(Guid extensionModuleUId, object target, RuntimeFieldHandle fieldHandle)
        {
            if (fieldHandle == default)
                throw new ArgumentNullException(nameof(fieldHandle));

            ExtensionModuleUId = extensionModuleUId;
            // Target is the object that owns the field, and the field handle identifies which of
            // its fields to set.
            Target = target;
            FieldHandle = fieldHandle;
        }

        /// <summary>
        /// Represents unique identificator of extension module
        /// </summary>
        public Guid ExtensionModuleUId { get; }

        /// <summary>
        /// Отдает целевой объект, на который ссылается найденное свойство
        /// </summary>
        public object Target { get; }

        /// <summary>
        /// Отдает дескриптор поля, на которое ссылается найденное свойство
        /// </summary>
        public RuntimeFieldHandle FieldHandle { get; }
    }
}
