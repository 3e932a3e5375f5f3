/*
 * Creates a CSV import service for network variables, bound to one RS-485 device, a mapping
 * parameter repository and a container version number.
 */
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.DomainLayer.ContainersVer2;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;

internal interface IImportNetworkVariablesFromCsvFileServiceFactory
{
    public ImportVariablesFromCsvFileService<NetworkVariableInfo> Create(IRs485DeviceInfo deviceInfo,
        IMappingParameterRepository mappingParameterRepository,
        int containerVersion);
}
