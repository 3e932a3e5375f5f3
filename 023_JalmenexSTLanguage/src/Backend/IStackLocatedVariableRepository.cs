using Jalmenex.STLanguage.Domain.Compilation;

namespace Jalmenex.STLanguage.Backend
{
    /// <summary>
    /// Where each variable of a network lies on the stack, counted from the top at the network's
    /// start.
    /// </summary>
    public interface IStackLocatedVariableRepository
    {
        int GetStackPosition(string variableName, ProgramNetwork programNetwork);
    }
}
