/*
 * Event carrying one controller parameter that is ready for a value check: a ushort HashCode, its
 * name, the string values to compare against, an index with a HasIndex flag, the parameter's
 * System.Type and a failure message. HashCode is a stored value, separate from
 * object.GetHashCode().
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Events
{
    /// <summary>
    ///     Событие. Параметр контроллера готов к проверке значения.
    /// </summary>
    public class JalmenexParameterIsReadyToCheckValueEvent : Event
    {
        public ushort HashCode { get; }
        public string Name { get; }
        public List<string> ComparisonValues { get; }
        public int Index { get; }
        public Type TypeParameter { get; }
        public bool HasIndex { get; }
        public string FailureMessage { get; }

        public JalmenexParameterIsReadyToCheckValueEvent(ushort hashCode, string name, IEnumerable<string> values, int index,
            Type typeParameter, bool hasIndex, string failureMessage)
        {
            HashCode = hashCode;
            Name = name;
            // ToList copies the values into a new list, so later changes to the source sequence
            // are not seen; a null sequence throws ArgumentNullException.
            ComparisonValues = values.ToList();
            Index = index;
            TypeParameter = typeParameter;
            HasIndex = hasIndex;
            FailureMessage = failureMessage;
        }
    }
}
