using System;
using System.Collections.Generic;
using Jalmenex.General.Interfaces;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// A project variable as the parts that link to it see it: its identity and the references
    /// that other objects hold to it.
    /// </summary>
    public interface IVariableDescriptor
    {
        Guid UniqueId { get; }

        string NameVariable { get; }

        VariableType TypeVariable { get; }

        /// <summary>
        /// True for a descriptor that stands for no variable.
        /// </summary>
        bool IsEmpty { get; }

        /// <summary>
        /// The variable of the compiled program that stands for this one.
        /// </summary>
        IRealVariable GetVariable(ProgramCode program);

        IEnumerable<BaseReferenceToVariableDescriptor> GetReferences();

        /// <summary>
        /// Drops the reference that the target holds to this variable through the named property.
        /// </summary>
        void RemoveVariableReferenceByPropertyName(object target, string propertyName);

        /// <summary>
        /// Records that the target of the reference uses this variable.
        /// </summary>
        void AddVariableReference(BaseReferenceToVariableDescriptor referenceToVariableDescriptor);

        void RemoveVariableReference(BaseReferenceToVariableDescriptor reference);

        /// <summary>
        /// Drops every reference that the target holds to this variable.
        /// </summary>
        void RemoveAllVariableReferences(object target);

        /// <summary>
        /// Drops the references from outside the program that the target holds; gives how many
        /// there were.
        /// </summary>
        int RemoveExternalReference(object target);
    }
}
