/*
 * Builds one network variable from a CSV row of the variables table. The row's type selects an
 * RS-485 variable model from the device, and that model is added to the device. A mapping
 * parameter describing how the variable is named, limited, shown and edited over the network is
 * then stored in the repository under the new variable's id. Optional columns fall back to
 * defaults when absent, and conflicting values are corrected rather than rejected. Array elements
 * are not supported by this converter.
 */
using ProgramRelayFBD.DomainLayer.ContainersVer2;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;
using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ExternalInterfaces.Interfaces;
using Jalmenex.ProgrammableRelay;
using System;
using System.Data;
using System.Linq;
using ProgramRelayFBD.ApplicationLayer.Interfaces;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariablesTable;
using ProgramRelayFBD.InfrastructureLayer.Adapters.VariableTable;
using ProgramRelayFBD.Properties;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.VariablesTable;

public class CsvToNetworkVariablesConverter : CsvToVariablesConverter<NetworkVariableInfo>, IDeviceForCsvSource {
    private readonly IRs485DeviceInfo _rs485DeviceInfo;

    private readonly IMappingParameterRepository _mappingParameterRepository;

    public Guid DeviceId => _rs485DeviceInfo.UniqueId;

    public CsvToNetworkVariablesConverter(IRs485DeviceInfo rs485DeviceInfo, IMappingParameterRepository mappingParameterRepository, ITruncateNameToMaxLengthService truncateNameToMaxLengthService)
        : base(truncateNameToMaxLengthService) {
        _rs485DeviceInfo = rs485DeviceInfo ?? throw new NullReferenceException("rs485DeviceInfo");
        _mappingParameterRepository = mappingParameterRepository ?? throw new NullReferenceException("mappingParameterRepository");
    }

    public override NetworkVariableInfo CreateVariableFromCsvRow(DataRow dataRow) {
        // VariableType, VariableName, Register and ParameterPath are read with GetValue, unlike
        // the optional columns below, which go through TryGetValue with a fallback.
        VariableType variableType = UserNameToType(dataRow.GetValue("VariableType"));
        IRs485VariableInfo rs485VariableInfo = _rs485DeviceInfo.CreateVariableModel(variableType);
        rs485VariableInfo.Name = TruncateNameToMaxLengthService.Truncate(dataRow.GetValue("VariableName"));
        // Convert.ToUInt32 throws on non-numeric or negative register text, which stops the
        // conversion of this row.
        rs485VariableInfo.Register = Convert.ToUInt32(dataRow.GetValue("Register"));
        // A missing IsRetain means false, a missing DefaultValue is parsed as "0" for the
        // variable's type, and a missing Comment means an empty string.
        NetworkVariableInfo networkVariableInfo = new(rs485VariableInfo, Guid.Empty) {
            IsRetain = dataRow.TryGetValue("IsRetain", out var isRetain) && UserStringToBoolWithFalseAsDefault(isRetain),
            DefaultValue = new ValuePropertyEx(GetDefaultValueFromUserStringByVariableType(variableType, dataRow.TryGetValue("DefaultValue", out var defaultValue) ? defaultValue : "0")),
            Comment = (dataRow.TryGetValue("Comment", out var comment) ? comment : string.Empty)
        };
        // The model takes the wrapper's UniqueId, so the model and the network variable are linked
        // before the model is added to the device.
        rs485VariableInfo.VariableId = networkVariableInfo.UniqueId;
        _rs485DeviceInfo.AddVariableModel(rs485VariableInfo);
        string parameterPath = dataRow.GetValue("ParameterPath");
        // The parameter name falls back to the already truncated variable name when the column is
        // missing or blank; otherwise the given name is truncated.
        string mappingName = (dataRow.TryGetValue("ParameterName", out var parameterName) ? ((string.IsNullOrWhiteSpace(parameterName) ? rs485VariableInfo.Name : TruncateNameToMaxLengthService.Truncate(parameterName))) : rs485VariableInfo.Name);
        // The path "Logic" is stored as null, and the exporter writes an empty path back as
        // "Logic".
        string mappingPath = ((!(parameterPath == "Logic")) ? TruncateNameToMaxLengthService.Truncate(parameterPath) : null);
        // A missing Visibility or EditableByNetwork means true, a missing ShouldArchive means
        // false, and missing MinValue or MaxValue leave the limit null.
        MappingParameter mappingParameter = new(rs485VariableInfo.Name, variableType, null, null) {
            Name = mappingName,
            MinValue = (dataRow.TryGetValue("MinValue", out var minValue) ? GetValueFromUserStringByVariableType(variableType, minValue) : null),
            MaxValue = (dataRow.TryGetValue("MaxValue", out var maxValue) ? GetValueFromUserStringByVariableType(variableType, maxValue) : null),
            Path = mappingPath,
            MappingType = UserStringToMappingType(dataRow, variableType),
            IsVisible = (!dataRow.TryGetValue("Visibility", out var visibility) || UserStringToBoolWithTrueAsDefault(visibility)),
            IsEditable = (!dataRow.TryGetValue("EditableByNetwork", out var editableByNetwork) || UserStringToBoolWithTrueAsDefault(editableByNetwork)),
            IsArchivable = (dataRow.TryGetValue("ShouldArchive", out var shouldArchive) && UserStringToBoolWithFalseAsDefault(shouldArchive))
        };
        // Enum labels are split on '|', and an empty cell uses the resource default. A default
        // beyond the last index is reset to 0; e.g. "Off|On|Auto" allows 0 to 2, so a default of 5
        // becomes 0.
        if (mappingParameter.MappingType == MappingTypeEnum.Enum) {
            string enumLabels = (dataRow.TryGetValue("EnumString", out var enumString) ? enumString : string.Empty);
            if (string.IsNullOrEmpty(enumLabels)) {
                enumLabels = Resources.DefaultMappingParameterEnumValue;
            }
            mappingParameter.EnumValues = enumLabels.Split('|').ToList();
            if ((uint)networkVariableInfo.DefaultValue.Value > mappingParameter.EnumValues.Count - 1) {
                networkVariableInfo.DefaultValue.Value = 0u;
            }
        }
        else {
            // For other formats, a default outside [MinValue, MaxValue] clears both limits and
            // leaves the default as it is; e.g. default 50 with max 10 drops both min and max.
            double defaultNumber = double.Parse(networkVariableInfo.DefaultValue.Value.ToString() ?? "0");
            if ((mappingParameter.MinValue != null && defaultNumber < double.Parse(mappingParameter.MinValue.ToString() ?? "0")) || (mappingParameter.MaxValue != null && defaultNumber > double.Parse(mappingParameter.MaxValue.ToString() ?? "0"))) {
                mappingParameter.MinValue = null;
                mappingParameter.MaxValue = null;
            }
        }
        // Stored under the network variable's UniqueId, the key the exporter uses with
        // LoadByVariableUniqueId.
        _mappingParameterRepository.Store(networkVariableInfo.UniqueId, mappingParameter);
        return networkVariableInfo;
    }

    public override NetworkVariableInfo CreateArrayElementVariable(DataRow dataRow, NetworkVariableInfo arrayVariable) {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Float is always Decimal; a missing column or unrecognized text also gives Decimal.
    /// </summary>
    private static MappingTypeEnum UserStringToMappingType(DataRow dataRow, VariableType variableType) {
        if (variableType == VariableType.Float) {
            return MappingTypeEnum.Decimal;
        }
        string displayFormat = (dataRow.TryGetValue("DisplayFormat", out var value) ? value : "Decimal");
        return displayFormat switch
        {
            "Decimal" => MappingTypeEnum.Decimal,
            "Hex" => MappingTypeEnum.Hex,
            "BitMask" => MappingTypeEnum.BitMask,
            "Enum" => MappingTypeEnum.Enum,
            _ => MappingTypeEnum.Decimal, 
        };
    }
}
