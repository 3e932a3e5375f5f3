using System;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay.Series200;

namespace Jalmenex.InterfaceRs485
{
    /// <summary>
    /// Makes the RS-485 interface module; the device descriptions name it by this class.
    /// </summary>
    public sealed class InterfaceRs485ModuleFactory : IInterfaceModuleFactory
    {
        public IInterfaceModule CreateInterfaceModule(BaseInterfaceDescription interfaceDescription, IModuleInterfaceHost host)
        {
            return new InterfaceRs485Module(
                interfaceDescription as Rs485InterfaceDescription ?? throw new ArgumentException(nameof(interfaceDescription)),
                host,
                new InterfaceRs485PresenterFactory());
        }
    }
}
