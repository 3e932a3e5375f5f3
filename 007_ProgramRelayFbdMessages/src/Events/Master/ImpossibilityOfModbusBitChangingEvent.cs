/*
 * Immutable event that holds a message, two uint values (one valid, one invalid) and the GUIDs of
 * a variable and a device, all set once in the constructor.
 */
using CommandProcessor;
using System;

namespace ProgramRelayFbd.Messages.Events.Master
{
    public sealed class ImpossibilityOfModbusBitChangingEvent : Event
    {
        /// <summary>
        /// Arguments are stored as given with no checks; the order is message, valid, invalid,
        /// whereas the register event's five-argument constructor takes invalid before valid.
        /// </summary>
        public ImpossibilityOfModbusBitChangingEvent(string message, uint validValue, uint invalidValue, Guid variableUniqueId, Guid deviceUniqueId)
        {
            Message = message;
            ValidValue = validValue;
            InvalidValue = invalidValue;
            VariableUniqueId = variableUniqueId;
            DeviceUniqueId = deviceUniqueId;
        }

        public string Message { get; }
        public uint ValidValue { get; }
        public uint InvalidValue { get; }
        public Guid VariableUniqueId { get; }
        public Guid DeviceUniqueId { get; }
    }
}
