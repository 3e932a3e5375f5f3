/*
 * Obtains an input/output module for a host, looked up either by export metadata or by module and
 * company name.
 */
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.General;

namespace ProgramRelayFBD.ApplicationLayer
{
    public interface IDynamicInOutProxy
    {
        IInputOutputModule GetModule(IExportMetadata exportData, IModuleHost host);
        IInputOutputModule GetModule(string moduleName, string companyName, IModuleHost host);
    }
}
