/*
 * Immutable event that reports an invalid uint register value for a variable and a device, with a
 * message and an optional valid value. The four-argument constructor sets the shared fields, and
 * the five-argument one chains to it and then adds ValidValue.
 */
using CommandProcessor;
using System;

namespace ProgramRelayFbd.Messages.Events.Master
{
    public sealed class ImpossibilityOfModbusRegisterChangingEvent : Event
    {
        public ImpossibilityOfModbusRegisterChangingEvent(uint invalidRegisterValue, uint validValue, Guid variableUniqueId, Guid deviceUniqueId, string message) : this(message, invalidRegisterValue, variableUniqueId, deviceUniqueId)
        {
            ValidValue = validValue;
        }

        public ImpossibilityOfModbusRegisterChangingEvent(string message, uint invalidValue, Guid variableUniqueId, Guid deviceUniqueId)
        {
            Message = message;
            InvalidValue = invalidValue;
            VariableUniqueId = variableUniqueId;
            DeviceUniqueId = deviceUniqueId;
        }

        public string Message { get; }
        public uint InvalidValue { get; }
        /// <summary>
        /// This is nullable and stays null when the four-argument constructor is used, so readers
        /// must check HasValue before using it.
        /// </summary>
        public uint? ValidValue { get; }
        public Guid VariableUniqueId { get; }
        public Guid DeviceUniqueId { get; }
    }
}
