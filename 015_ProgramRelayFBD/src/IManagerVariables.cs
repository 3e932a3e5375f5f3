/*
 * Internal contract for selecting a variable in the current document from remote variable info. It
 * returns success and the chosen decorator through an out parameter.
 */
using Jalmenex.Configuration.OpcServer.DataStructures;
using ProgramRelayFBD.DomainLayer.Factories;

namespace ProgramRelayFBD
{
    interface IManagerVariables
    {
        bool SelectVariableFromCurrentDocument(
            BaseVariableInfo remoteVariableInfo,
            BaseTablePagesFactory pagesFactory,
            out VariableInfoBaseDecorator selectedDecorator,
            string textNullablePage);
    }
}
