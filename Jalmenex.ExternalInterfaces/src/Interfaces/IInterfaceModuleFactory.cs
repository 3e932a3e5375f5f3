using Jalmenex.ProgrammableRelay.Series200;

namespace Jalmenex.ExternalInterfaces.Interfaces
{
    /// <summary>
    /// Entry class of an interface module library; the host creates it by class name.
    /// </summary>
    public interface IInterfaceModuleFactory
    {
        IInterfaceModule CreateInterfaceModule(BaseInterfaceDescription interfaceDescription, IModuleInterfaceHost host);
    }
}
