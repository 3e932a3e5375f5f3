namespace Jalmenex.ProgrammableRelay.LowLevelStructures
{
    /// <summary>
    /// The 32-bit description of a variable of a function block that goes before an instruction on
    /// it: the low word holds the kind of the parameter and the size of a value, the high word the
    /// count of array elements (0 for a single value).
    /// </summary>
    public readonly struct VariableAttribute
    {
        public VariableAttribute(int valueSize, VariableParameterTypes parameterType)
            : this(valueSize, 0, parameterType)
        {
        }

        private VariableAttribute(int valueSize, int elementCount, VariableParameterTypes parameterType)
        {
            Value = (uint)(elementCount & 0xFFFF) << 16 | (uint)((byte)parameterType << 8 | (valueSize & 0xFF));
        }

        public uint Value { get; }

        public static VariableAttribute AsArray(int elementCount, int elementSize, VariableParameterTypes parameterType)
        {
            return new VariableAttribute(elementSize, elementCount, parameterType);
        }
    }
}
