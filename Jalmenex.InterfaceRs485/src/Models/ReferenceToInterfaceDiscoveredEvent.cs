using System;
using DomainTemplates;

namespace Jalmenex.InterfaceRs485.Models
{
    /// <summary>
    /// Событие, возникающее при нахождении ссылки на интерфейс RS-485: обработчик ставит
    /// интерфейс в поле модели, когда интерфейсы проекта загружены.
    /// </summary>
    public sealed class ReferenceToInterfaceDiscoveredEvent : DomainEvent
    {
        public ReferenceToInterfaceDiscoveredEvent(Guid interfaceModelUId, object target, RuntimeFieldHandle fieldHandle)
        {
            if (interfaceModelUId == Guid.Empty)
                throw new ArgumentNullException(nameof(interfaceModelUId));
            if (fieldHandle == default)
                throw new ArgumentNullException(nameof(fieldHandle));

            InterfaceModelUId = interfaceModelUId;
            Target = target ?? throw new ArgumentNullException(nameof(target));
            FieldHandle = fieldHandle;
        }

        public Guid InterfaceModelUId { get; }

        public object Target { get; }

        public RuntimeFieldHandle FieldHandle { get; }
    }
}
