/*
 * Base variable type: a data type, a name and default value bytes. The byte array is stored by
 * reference, not copied.
 */
using System;

namespace STContext.Messages
{
    public class Variable
    {
        public DataType Type { get; }

        public string Name { get; }

        public byte[] DefaultValue { get; }

        public Variable(DataType type, string name, byte[] defaultValue)
        {
            this.Type = type;
            this.Name = name;
            this.DefaultValue = defaultValue;
        }
    }
}
