using Jalmenex.STLanguage.Domain.Compilation;

namespace Jalmenex.STLanguage.Backend
{
    /// <summary>
    /// The arrays that a network keeps on the stack, found by variable name.
    /// </summary>
    public interface IVariableArrayRangeRepository
    {
        bool ContainsByVariableName(string variableName, ProgramNetwork programNetwork);
        int GetArraySizeByVariableName(string variableName, ProgramNetwork programNetwork);
    }
}
