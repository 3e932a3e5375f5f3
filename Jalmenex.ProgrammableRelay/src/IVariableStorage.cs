using Jalmenex.General.Interfaces;

namespace Jalmenex.ProgrammableRelay
{
    /// <summary>
    /// Gives the variable of the compiled program that stands for it.
    /// </summary>
    public interface IVariableStorage
    {
        IRealVariable GetVariable(ProgramCode program);
    }
}
