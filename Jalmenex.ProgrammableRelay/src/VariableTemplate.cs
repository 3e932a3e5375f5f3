using System;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// What a variable of the program is made from: its name, type, memory and first value.
    /// </summary>
    [Serializable]
    public class VariableTemplate
    {
        public VariableTemplate(VariableType valueType, StorageType storageType)
            : this(null, valueType, storageType, null)
        {
        }

        public VariableTemplate(string name, VariableType valueType, StorageType storageType, object defaultValue)
        {
            Name = name;
            ValueType = valueType;
            StorageType = storageType;
            DefaultValue = defaultValue;
        }

        public string Name { get; set; }

        public VariableType ValueType { get; set; }

        public StorageType StorageType { get; }

        /// <summary>
        /// Value that the variable takes when the program starts; null for the type's zero.
        /// </summary>
        public object DefaultValue { get; }
    }
}
