/*
 * Builds an ImportVariablesFromCsvFileService for network variables. It picks the CSV converter by
 * container version and wires two validator chains, in which each validator wraps the next as its
 * inner one. The file reader, the message service and the name-truncation service given to the
 * constructor go into every service it creates, together with the Network meta type.
 */
using System;
using Jalmenex.ExternalInterfaces;
using Jalmenex.ExternalInterfaces.Interfaces;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.VariablesTable.Validation;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable.Validation;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;

/// <summary>
/// Makes the CSV importer of the network variables of an RS-485 device, with the converter of the
/// device's container system and the checks of a network variables table.
/// </summary>
internal sealed class ImportNetworkVariablesFromCsvFileServiceFactory : IImportNetworkVariablesFromCsvFileServiceFactory
{
    private readonly IStructuredTextFileReader _textFileReader;
    private readonly IShowingMessage _showMessageService;
    private readonly ITruncateNameToMaxLengthService _truncateNameToMaxLengthService;

    public ImportNetworkVariablesFromCsvFileServiceFactory(IStructuredTextFileReader textFileReader,
        IShowingMessage showMessageService,
        ITruncateNameToMaxLengthService truncateNameToMaxLengthService)
    {
        _textFileReader = textFileReader ?? throw new ArgumentNullException(nameof(textFileReader));
        // Unlike the other two dependencies, this one is not checked and may be null.
        _showMessageService = showMessageService;
        _truncateNameToMaxLengthService = truncateNameToMaxLengthService ?? throw new ArgumentNullException(nameof(truncateNameToMaxLengthService));
    }

    /// <summary>
    /// Container versions 0 and 1 read the table as the first container system wrote it; version 2
    /// also maps the variables to the parameters of the containers.
    /// </summary>
    public ImportVariablesFromCsvFileService<NetworkVariableInfo> Create(IRs485DeviceInfo deviceInfo,
        IMappingParameterRepository mappingParameterRepository,
        int containerVersion)
    {
        // Version 0 or 1 gives the VariableTable converter, which does not receive
        // mappingParameterRepository. Version 2 gives the ContainersVer2 converter together with
        // that repository. Any other version, such as 3, throws NotSupportedException with "3" as
        // its message.
        CsvToVariablesConverter<NetworkVariableInfo> converter = containerVersion switch
        {
            0 or 1 => new VariableTable.CsvToNetworkVariablesConverter(deviceInfo, _truncateNameToMaxLengthService),
            2 => new ContainersVer2.VariablesTable.CsvToNetworkVariablesConverter(deviceInfo, mappingParameterRepository, _truncateNameToMaxLengthService),
            _ => throw new NotSupportedException(containerVersion.ToString())
        };

        // Outermost is TableDataExistenceValidator; the Network meta type check and the column,
        // important-cell and register validators sit inside it in that order. This chain is passed
        // to the service as its critical validator.
        var criticalValidator = new TableDataExistenceValidator(
            new VariableTableMetaTypeValidator(VariableMetaType.Network,
                new NetworkVariableTableColumnsValidator(
                    new NetworkVariableTableImportantCellsValidator(
                        new NetworkVariableTableRegistersValidator()))));

        // A second, separate chain, passed to the service as its ordinary validator, with the
        // file-wide names check outermost and the name-length check innermost.
        var validator = new VariableNamesInFileValidator(
            new NetworkVariableTableCellsValidator(
                new VariableNamesValidator(
                    new VariableNamesLengthValidator())));

        return new ImportVariablesFromCsvFileService<NetworkVariableInfo>(converter, criticalValidator, validator,
            VariableMetaType.Network, _textFileReader, _showMessageService);
    }
}
