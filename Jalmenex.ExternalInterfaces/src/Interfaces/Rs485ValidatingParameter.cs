namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Parameter of a variable of a network device that a validator checks.
    /// </summary>
    public enum Rs485ValidatingParameter
    {
        Register,
        Bit,
        Rd,
        ReadFunction,
        WriteFunction,
        VariableAddress,
        RegistersCount,
        CorrectAddress,
        GroupAddress,
        GroupCountBit,
        GroupReadFunc,
        GroupWriteFunc
    }
}
