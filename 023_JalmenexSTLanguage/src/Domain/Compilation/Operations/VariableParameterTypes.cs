namespace Jalmenex.STLanguage.Domain.Compilation.Operations
{
    /// <summary>
    /// How a variable is passed, kept in the high byte of the attribute's low word.
    /// </summary>
    public enum VariableParameterTypes : byte
    {
        Untyped
    }
}
