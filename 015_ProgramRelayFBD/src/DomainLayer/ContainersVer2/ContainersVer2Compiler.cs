using Jalmenex.ProgrammableRelay;
using Nevron.Diagram.WinForm;
using ProgramRelayFBD.DomainLayer.Compilers;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2
{
    /// <summary>
    /// Компилятор схемы для реле с контейнерами второй версии.
    /// </summary>
    public abstract class ContainersVer2Compiler : BaseCompiler
    {
        protected ContainersVer2Compiler(NDrawingView view, DeviceDescription deviceDescription)
            : base(view, deviceDescription)
        {
        }
    }
}
