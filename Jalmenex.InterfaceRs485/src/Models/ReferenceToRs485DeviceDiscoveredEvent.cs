using System;
using DomainTemplates;

namespace Jalmenex.InterfaceRs485.Models
{
    /// <summary>
    /// Событие, возникающее при нахождении ссылки на устройство сети RS-485: обработчик ставит
    /// устройство в поле модели, когда устройства проекта загружены.
    /// </summary>
    public sealed class ReferenceToRs485DeviceDiscoveredEvent : DomainEvent
    {
        public ReferenceToRs485DeviceDiscoveredEvent(Guid deviceModelUId, object target, RuntimeFieldHandle fieldHandle)
        {
            if (deviceModelUId == Guid.Empty)
                throw new ArgumentNullException(nameof(deviceModelUId));
            if (fieldHandle == default)
                throw new ArgumentNullException(nameof(fieldHandle));

            DeviceModelUId = deviceModelUId;
            Target = target ?? throw new ArgumentNullException(nameof(target));
            FieldHandle = fieldHandle;
        }

        public Guid DeviceModelUId { get; }

        public object Target { get; }

        public RuntimeFieldHandle FieldHandle { get; }
    }
}
