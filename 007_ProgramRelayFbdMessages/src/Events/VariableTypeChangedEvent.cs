/*
 * Event carrying a variable's new type and its Guid.
 */
using System;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events
{
    public class VariableTypeChangedEvent : Event
    {
        public VariableType NewType { get; }
        public Guid VariableUniqueId { get; }

        public VariableTypeChangedEvent(VariableType newType, Guid variableUniqueId)
        {
            // Guid.Empty is rejected with ArgumentNullException, so VariableUniqueId is never
            // empty; RemoteVariableTypeChangedEvent runs this check before its own.
            if (variableUniqueId == default)
                throw new ArgumentNullException(nameof(variableUniqueId));
            NewType = newType;
            VariableUniqueId = variableUniqueId;
        }
    }
}
