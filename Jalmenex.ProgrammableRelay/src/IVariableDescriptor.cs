using System;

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

        /// <summary>
        /// True for a descriptor that stands for no variable.
        /// </summary>
        bool IsEmpty { get; }

        /// <summary>
        /// Drops the reference that the target holds to this variable through the named property.
        /// </summary>
        void RemoveVariableReferenceByPropertyName(object target, string propertyName);

        /// <summary>
        /// Records that the target of the reference uses this variable.
        /// </summary>
        void AddVariableReference(BaseReferenceToVariableDescriptor referenceToVariableDescriptor);
    }
}
