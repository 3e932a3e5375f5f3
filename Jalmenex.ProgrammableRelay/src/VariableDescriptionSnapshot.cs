/*
 * Holds a service variable's description as read-only values set once in the constructor;
 * VariableDescription.CreateSnapshot fills one and FromSnapshot turns it back into an editable
 * description.
 */
namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// What a project keeps of the description of a service variable.
    /// </summary>
    public sealed class VariableDescriptionSnapshot
    {
        /// <summary>
        /// The parameter order differs from the property order: the group name comes second and the
        /// display name sixth, so positional callers must follow this order.
        /// </summary>
        public VariableDescriptionSnapshot(string name, string groupName, string description, VariableType variableType,
            bool isReadOnly, string displayName, string variableGetterType, string variableGetterArguments)
        {
            Name = name;
            GroupName = groupName;
            Description = description;
            VariableType = variableType;
            IsReadOnly = isReadOnly;
            DisplayName = displayName;
            VariableGetterType = variableGetterType;
            VariableGetterArguments = variableGetterArguments;
        }

        public string Name { get; }

        public string GroupName { get; }

        public string Description { get; }

        public VariableType VariableType { get; }

        public bool IsReadOnly { get; }

        public string DisplayName { get; }

        public string VariableGetterType { get; }

        public string VariableGetterArguments { get; }
    }
}
