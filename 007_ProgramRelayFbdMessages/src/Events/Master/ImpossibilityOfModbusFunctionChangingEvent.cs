/*
 * Immutable event that pairs an old and a new ModbusFunction with the GUIDs of a variable and a
 * device and a message; each property is get-only and set once in the constructor.
 */
using CommandProcessor;
using System;

namespace ProgramRelayFbd.Messages.Events.Master
{
    public sealed class ImpossibilityOfModbusFunctionChangingEvent : Event
    {
        /// <summary>
        /// Here the message comes last, while the bit and count events take it first.
        /// </summary>
        public ImpossibilityOfModbusFunctionChangingEvent(ModbusFunction oldValue, ModbusFunction newValue, Guid variableUniqueId, Guid deviceUniqueId, string message)
        {
            OldValue = oldValue;
            NewValue = newValue;
            VariableUniqueId = variableUniqueId;
            DeviceUniqueId = deviceUniqueId;
            Message = message;
        }

        public ModbusFunction OldValue { get; }
        public ModbusFunction NewValue { get; }
        public Guid VariableUniqueId { get; }
        public Guid DeviceUniqueId { get; }
        public string Message { get; }
    }
}
