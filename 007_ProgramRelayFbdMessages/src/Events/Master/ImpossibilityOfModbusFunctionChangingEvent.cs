using CommandProcessor;
using ProgramRelayFbd.Messages.Types;
using System;

namespace ProgramRelayFbd.Messages.Events.Master
{
    /// <summary>
    /// Reports a refused Modbus function change as an old/new pair rather than valid/invalid
    /// values. The message comes last in the constructor, unlike the bit and count events.
    /// </summary>
    public sealed class ImpossibilityOfModbusFunctionChangingEvent : Event
    {
        public ImpossibilityOfModbusFunctionChangingEvent(RemoteNetworkVariableData.ModbusFunction oldValue, RemoteNetworkVariableData.ModbusFunction newValue, Guid variableUniqueId, Guid deviceUniqueId, string message)
        {
            OldValue = oldValue;
            NewValue = newValue;
            VariableUniqueId = variableUniqueId;
            DeviceUniqueId = deviceUniqueId;
            Message = message;
        }

        public RemoteNetworkVariableData.ModbusFunction OldValue { get; }
        public RemoteNetworkVariableData.ModbusFunction NewValue { get; }
        public Guid VariableUniqueId { get; }
        public Guid DeviceUniqueId { get; }
        public string Message { get; }
    }
}
