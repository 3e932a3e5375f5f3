using System;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Parameter of the device read or written over Modbus by the module of parameter
    /// containers; the default value stands for no parameter.
    /// </summary>
    public readonly struct ModbusParameter
    {
        public ModbusParameter(int uniqueId, int register, Type type, int size, string value)
        {
            UniqueId = uniqueId;
            Register = register;
            Type = type;
            Size = size;
            Value = value;
        }

        public int UniqueId { get; }

        public int Register { get; }

        /// <summary>
        /// Type of the value in the registers.
        /// </summary>
        public Type Type { get; }

        /// <summary>
        /// Number of registers.
        /// </summary>
        public int Size { get; }

        public string Value { get; }
    }
}
