using ProgramRelayFBD.DomainLayer.Compilers;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    /// <summary>
    /// Компилятор схемы для реле с контейнерами второй версии.
    /// </summary>
    internal sealed class ContainersVer2Compiler : BaseCompiler
    {
    }
}
