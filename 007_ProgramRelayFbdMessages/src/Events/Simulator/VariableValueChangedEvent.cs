/*
 * Event carrying a batch of VariableValue pairs, each joining an untyped value with its variable
 * Guid. The constructor copies the sequence into a private list, so later source changes are not
 * seen and a null sequence throws ArgumentNullException; Values returns that list as IEnumerable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events.Simulator
{
    public sealed class VariableValue
    {
        public object Value { get; }
        public Guid VariableUniqueId { get; }

        public VariableValue(object value, Guid variableUniqueId)
        {
            Value = value;
            VariableUniqueId = variableUniqueId;
        }
    }

    public class VariableValueChangedEvent : Event
    {
        private readonly List<VariableValue> _values;

        public IEnumerable<VariableValue> Values => _values;

        public VariableValueChangedEvent(IEnumerable<VariableValue> values)
        {
            _values = values.ToList();
        }
    }
}
