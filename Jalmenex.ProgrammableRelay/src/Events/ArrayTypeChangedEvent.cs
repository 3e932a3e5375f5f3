using System;
using DomainTemplates;

namespace Jalmenex.ProgrammableRelay.Events
{
    /// <summary>
    /// Raised when an array variable gets another element type or other bounds.
    /// </summary>
    public sealed class ArrayTypeChangedEvent : DomainEvent
    {
        public ArrayTypeChangedEvent(Guid variableInfoUid, ArrayType oldValue, ArrayType newValue)
        {
            VariableInfoUid = variableInfoUid;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public Guid VariableInfoUid { get; }

        public ArrayType OldValue { get; }

        public ArrayType NewValue { get; }
    }
}
