using Jalmenex.Compiling;

namespace ProgramRelayFBD.DomainLayer.Compilers
{
    /// <summary>
    /// Базовый компилятор схемы FBD в программу реле.
    /// </summary>
    public abstract class BaseCompiler
    {
    }
}
