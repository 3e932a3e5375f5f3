namespace Jalmenex.ProgrammableRelay.LowLevelStructures
{
    /// <summary>
    /// How the device treats a variable of a function block that an instruction reaches.
    /// </summary>
    public enum VariableParameterTypes : byte
    {
        Default
    }
}
