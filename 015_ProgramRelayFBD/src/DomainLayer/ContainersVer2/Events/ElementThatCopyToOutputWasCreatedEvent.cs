/*
 * A domain event that pairs a destination user variable with the node descriptions passed along
 * with it.
 */
using System.Collections.Generic;
using System.Linq;
using DomainTemplates;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Events
{
    /// <summary>
    /// Создаётся элемент для копирования в выходной сигнал.
    /// </summary>
    public sealed class ElementThatCopyToOutputWasCreatedEvent : DomainEvent
    {
        public BaseVariableInfo UserVariable { get; }
        public List<NodeThatDescribeVariable> VariableDescriptions { get; }

        public ElementThatCopyToOutputWasCreatedEvent(BaseVariableInfo destVariable,
            IEnumerable<NodeThatDescribeVariable> variableDescription)
        {
            UserVariable = destVariable;
            // The descriptions are copied into a new List at construction, so the caller's
            // sequence is read once; handlers can still modify this list.
            VariableDescriptions = variableDescription.ToList();
        }
    }
}
