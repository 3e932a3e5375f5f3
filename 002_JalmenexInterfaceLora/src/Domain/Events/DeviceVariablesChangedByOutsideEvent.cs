using DomainTemplates;

namespace Jalmenex.InterfaceLora.Domain.Events;

/// <summary>
/// Событие изменения переменных устройства извне.
/// </summary>
internal class DeviceVariablesChangedByOutsideEvent : DomainEvent
{
}
