/*
 * Immutable event that holds a message, a valid and an invalid value, and the GUIDs of a variable
 * and a device, all set once in the constructor. Unlike the bit and register events, its values
 * are signed int rather than uint.
 */
using CommandProcessor;
using System;

namespace ProgramRelayFbd.Messages.Events.Master
{
    public sealed class ImpossibilityOfModbusRegisterCountChangingEvent : Event
    {
        public ImpossibilityOfModbusRegisterCountChangingEvent(string message, int validValue, int invalidValue, Guid variableUniqueId, Guid deviceUniqueId)
        {
            Message = message;
            ValidValue = validValue;
            InvalidValue = invalidValue;
            VariableUniqueId = variableUniqueId;
            DeviceUniqueId = deviceUniqueId;
        }

        public string Message { get; }
        public int ValidValue { get; }
        public int InvalidValue { get; }
        public Guid VariableUniqueId { get; }
        public Guid DeviceUniqueId { get; }
    }
}
