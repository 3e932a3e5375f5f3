/*
 * Writes network variables as semicolon-separated CSV rows, pairing each variable with the mapping
 * parameter loaded from the repository by the variable's id. Header gives the column names and
 * HeaderDescription gives localized captions in the same order. Both add two enum columns when the
 * repository holds any enum-typed parameter. ConvertTo adds the two enum cells only for variables
 * whose own parameter is Enum. Most column names and cell words are the ones the
 * CSV-to-network-variable converter reads back.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using System;
using System.Linq;
using ProgramRelayFBD.ApplicationLayer.VariablesTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.VariablesTable;

public sealed class NetworkVariableToCsvConverter : BaseVariableToCsvConverter, IVariablesToCsvConverter<NetworkVariableInfo>, IDeviceForCsvSource {
    private readonly IMappingParameterRepository _mappingParameterRepository;

    public Guid DeviceId { get; }

    public NetworkVariableToCsvConverter(IMappingParameterRepository mappingParameterRepository, Guid deviceId) {
        _mappingParameterRepository = mappingParameterRepository;
        DeviceId = deviceId;
    }

    /// <summary>
    /// The repository is queried on every read, so the header reflects the parameters stored at
    /// that moment.
    /// </summary>
    public string Header {
        get {
            var text = string.Join(";", "VariableName", "VariableType", "IsRetain", "Register", "DefaultValue", "Comment", "ParameterName", "MinValue", "MaxValue", "Visibility", "ParameterPath", "DisplayFormat", "EditableByNetwork", "ShouldArchive", "MetaType", "CatalogPath");
            if (_mappingParameterRepository.LoadParametersWithEnumMappingType().Any()) {
                text = string.Join(";", text, "EnumValue", "EnumString");
            }
            return text;
        }
    }

    /// <summary>
    /// Must keep the same column count and order as Header, since both lines describe the same
    /// cells.
    /// </summary>
    public string HeaderDescription {
        get {
            var text = string.Join(";", Resources.String56, Resources.VariableType, Resources.String346, Resources.String567, Resources.String260, Resources.String46, Resources.VariableTable_ParameterName, Resources.VariableTable_MinimumValue, Resources.VariableTable_MaximumValue, Resources.VariableTable_Visibility, Resources.VariableTable_MappingParameterPath, Resources.VariableTable_MappingType, Resources.VariableTable_EditableByNetwork, Resources.VariableTable_Archivable, Resources.VariableTable_MetaTypeName, Resources.VariableTable_CatalogPath);
            if (_mappingParameterRepository.LoadParametersWithEnumMappingType().Any()) {
                text = string.Join(";", text, Resources.ValueString, Resources.StringType);
            }
            return text;
        }
    }

    public string ConvertTo(NetworkVariableInfo variable, VariableCatalogSection variableCatalogSection) {
        // Each exported variable is expected to have a mapping parameter stored under its
        // UniqueId.
        DomainLayer.ContainersVer2.Model.MappingParameter mappingParameter = _mappingParameterRepository.LoadByVariableUniqueId(variable.UniqueId);
        // Cells follow Header order. An empty or whitespace path is written as "Logic", and
        // missing min or max limits are written as empty cells.
        string text = string.Join(";", SanitizeForCsv(variable.NameVariable), TypeToUserName(variable.TypeVariable), BoolToUserString(variable.IsRetain), variable.VariableModel.Register, variable.DefaultValue.ToString(), SanitizeForCsv(variable.Comment), SanitizeForCsv(mappingParameter.Name), mappingParameter.MinValue?.ToString() ?? string.Empty, mappingParameter.MaxValue?.ToString() ?? string.Empty, BoolToUserString(mappingParameter.IsVisible), string.IsNullOrWhiteSpace(mappingParameter.Path) ? "Logic" : SanitizeForCsv(mappingParameter.Path), MappingTypeToUserString(mappingParameter.MappingType), BoolToUserString(mappingParameter.IsEditable), BoolToUserString(mappingParameter.IsArchivable), variable.MetaType, CatalogSectionToUserString(variableCatalogSection));
        if (mappingParameter.MappingType == MappingTypeEnum.Enum) {
            // Lists indices as "0| 1| 2" for three labels; an empty label list gives an empty
            // cell.
            var enumIndices = string.Join("| ", Enumerable.Range(0, mappingParameter.EnumValues.Count).Select((int i) => i.ToString()));
            // Labels are joined with a bare '|', which is the form the importer splits back into
            // EnumValues.
            text = string.Join(";", text, enumIndices, string.Join("|", mappingParameter.EnumValues.ToArray()));
        }
        return text;
    }

    /// <summary>
    /// Produces the same words the importer's DisplayFormat parsing accepts; an unrecognized value
    /// throws.
    /// </summary>
    private static string MappingTypeToUserString(MappingTypeEnum type) {
        return (type) switch
        {
            MappingTypeEnum.Decimal => "Decimal",
            MappingTypeEnum.Hex => "Hex",
            MappingTypeEnum.BitMask => "BitMask",
            MappingTypeEnum.Enum => "Enum",
            _ => throw new NotSupportedException(type.ToString()), 
        };
    }
}
