namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Data type of a variable. Unknown is the default value. Names that stand for the same type
    /// share its value.
    /// </summary>
    public enum VariableType
    {
        Unknown,
        Any,
        BOOL,
        Binary = BOOL,
        UnsignedInteger,
        Int32,
        UInt32,
        Float32,
        FloatIEEE754 = Float32,
        MB_INT,
        String
    }
}
