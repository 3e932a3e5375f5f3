namespace STContext.Messages
{
    /// <summary>
    /// Type of a pin or variable in the ST messages; Invalid stands for a type that has no
    /// counterpart here.
    /// </summary>
    public enum DataType
    {
        BOOL,
        BYTE,
        UINT,
        WORD,
        REAL,
        VOID,
        Invalid
    }
}
