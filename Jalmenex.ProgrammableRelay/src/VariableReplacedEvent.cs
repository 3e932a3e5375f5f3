using System;
using DomainTemplates;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Raised when one project variable takes the place of another, such as an array that takes
    /// the place of a single variable.
    /// </summary>
    public sealed class VariableReplacedEvent : DomainEvent
    {
        public VariableReplacedEvent(IVariableDescriptor oldVariable, IVariableDescriptor newVariable)
        {
            OldVariable = oldVariable ?? throw new ArgumentNullException(nameof(oldVariable));
            NewVariable = newVariable ?? throw new ArgumentNullException(nameof(newVariable));
        }

        public IVariableDescriptor OldVariable { get; }

        public IVariableDescriptor NewVariable { get; }
    }
}
