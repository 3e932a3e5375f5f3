/*
 * Computes the next network address of a variable type from storages and RS485 variables, giving
 * the register and bit as out values.
 */
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

internal interface IGetNextNetworkAddressService
{
    public bool GetNextAddress(
        IEnumerable<StorageDescription> storages,
        IEnumerable<IRs485VariableInfo> deviceVariables,
        VariableType variableType, 
        out uint register,
        out uint bit);
}
