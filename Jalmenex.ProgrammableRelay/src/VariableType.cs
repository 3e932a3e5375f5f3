namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Data type of a variable. Unknown is the default value.
    /// </summary>
    public enum VariableType
    {
        Unknown,
        Any,
        BOOL,
        Binary,
        UnsignedInteger,
        Int32,
        UInt32,
        Float32,
        FloatIEEE754,
        MB_INT,
        String
    }
}
