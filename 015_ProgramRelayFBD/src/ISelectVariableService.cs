/*
 * Declares selecting a variable from the current document through a pages factory, returning the
 * chosen decorator through an out parameter.
 */
using Jalmenex.DeviceContainersVer2;
using ProgramRelayFBD.DomainLayer.Factories;

namespace ProgramRelayFBD
{
    internal interface ISelectVariableService
    {
        bool SelectVariableFromCurrentDocument(BaseVariableInfo remoteVariableInfo, BaseTablePagesFactory pagesFactory, out VariableInfoBaseDecorator selectedDecorator, string textNullablePage);
    }
}
