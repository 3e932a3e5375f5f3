using System;

namespace Jalmenex.ExternalInterfaces
{
    /// <summary>
    /// RS-485 interface of the relay in one of its slots.
    /// </summary>
    public interface IRs485InterfaceInfo
    {
        Guid UniqueId { get; }

        int SlotNumber { get; set; }

        Rs485Mode Mode { get; }
    }
}
