using System;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// A service variable of a device: a value that the device keeps for its own work, such as its
    /// clock, and that the program may read. A variable is known by its name.
    /// </summary>
    [Serializable]
    public sealed class VariableDescription : IEquatable<VariableDescription>
    {
        public string Name { get; set; }

        /// <summary>
        /// Name as the user sees it.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Group of the variables that come together, such as the parts of the date.
        /// </summary>
        public string GroupName { get; set; }

        public string Description { get; set; }

        public VariableType VariableType { get; set; }

        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Class that reads the value from the device, and what it is given.
        /// </summary>
        public string VariableGetterType { get; set; }

        public string VariableGetterArguments { get; set; }

        public VariableDescriptionSnapshot CreateSnapshot()
        {
            return new VariableDescriptionSnapshot(Name, GroupName, Description, VariableType, IsReadOnly, DisplayName,
                VariableGetterType, VariableGetterArguments);
        }

        public static VariableDescription FromSnapshot(VariableDescriptionSnapshot snapshot)
        {
            return new VariableDescription
            {
                Name = snapshot.Name,
                DisplayName = snapshot.DisplayName,
                GroupName = snapshot.GroupName,
                Description = snapshot.Description,
                VariableType = snapshot.VariableType,
                IsReadOnly = snapshot.IsReadOnly,
                VariableGetterType = snapshot.VariableGetterType,
                VariableGetterArguments = snapshot.VariableGetterArguments
            };
        }

        public bool Equals(VariableDescription other)
        {
            return other != null && string.Equals(Name, other.Name, StringComparison.Ordinal);
        }

        public override bool Equals(object obj) => Equals(obj as VariableDescription);

        public override int GetHashCode() => Name?.GetHashCode() ?? 0;

        public override string ToString() => DisplayName ?? Name;
    }
}
