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

    /// <summary>
    /// Registers the new variable model on the device and stores its mapping parameter as side
    /// effects, so every call adds a variable even when the caller later discards the result.
    /// </summary>
    public override NetworkVariableInfo CreateVariableFromCsvRow(DataRow dataRow) {
        VariableType variableType = UserNameToType(dataRow.GetValue("VariableType"));
        IRs485VariableInfo rs485VariableInfo = _rs485DeviceInfo.CreateVariableModel(variableType);
        rs485VariableInfo.Name = TruncateNameToMaxLengthService.Truncate(dataRow.GetValue("VariableName"));
        rs485VariableInfo.Register = Convert.ToUInt32(dataRow.GetValue("Register"));
        NetworkVariableInfo networkVariableInfo = new(rs485VariableInfo, Guid.Empty) {
            IsRetain = dataRow.TryGetValue("IsRetain", out var value) && UserStringToBoolWithFalseAsDefault(value),
            DefaultValue = new ValuePropertyEx(GetDefaultValueFromUserStringByVariableType(variableType, dataRow.TryGetValue("DefaultValue", out var value2) ? value2 : "0")),
            Comment = (dataRow.TryGetValue("Comment", out var value3) ? value3 : string.Empty)
        };
        // The model must carry the network variable's id before it is added, so the mapping
        // parameter and the model refer to the same variable.
        rs485VariableInfo.VariableId = networkVariableInfo.UniqueId;
        _rs485DeviceInfo.AddVariableModel(rs485VariableInfo);
        string value4 = dataRow.GetValue("ParameterPath");
        // An absent or blank parameter name falls back to the already truncated variable name.
        string path = (dataRow.TryGetValue("ParameterName", out var value5) ? ((string.IsNullOrWhiteSpace(value5) ? rs485VariableInfo.Name : TruncateNameToMaxLengthService.Truncate(value5))) : rs485VariableInfo.Name);
        // "Logic" is the export marker for an empty path, so it maps back to a null path.
        string path2 = ((!(value4 == "Logic")) ? TruncateNameToMaxLengthService.Truncate(value4) : null);
        MappingParameter mappingParameter = new(rs485VariableInfo.Name, variableType, null, null) {
            Name = path,
            MinValue = (dataRow.TryGetValue("MinValue", out var value6) ? GetValueFromUserStringByVariableType(variableType, value6) : null),
            MaxValue = (dataRow.TryGetValue("MaxValue", out var value7) ? GetValueFromUserStringByVariableType(variableType, value7) : null),
            Path = path2,
            MappingType = UserStringToMappingType(dataRow, variableType),
            IsVisible = (!dataRow.TryGetValue("Visibility", out var value8) || UserStringToBoolWithTrueAsDefault(value8)),
            IsEditable = (!dataRow.TryGetValue("EditableByNetwork", out var value9) || UserStringToBoolWithTrueAsDefault(value9)),
            IsArchivable = (dataRow.TryGetValue("ShouldArchive", out var value10) && UserStringToBoolWithFalseAsDefault(value10))
        };
        if (mappingParameter.MappingType == MappingTypeEnum.Enum) {
            string text = (dataRow.TryGetValue("EnumString", out var value11) ? value11 : string.Empty);
            if (string.IsNullOrEmpty(text)) {
                text = Resources.DefaultMappingParameterEnumValue;
            }
            mappingParameter.EnumValues = text.Split('|').ToList();
            // Enum defaults index into the list; e.g. three labels allow 0 to 2, and any larger
            // index resets the default to 0.
            if ((uint)networkVariableInfo.DefaultValue.Value > mappingParameter.EnumValues.Count - 1) {
                networkVariableInfo.DefaultValue.Value = 0u;
            }
        }
        else {
            // When the default lies outside the imported range, both bounds are dropped rather
            // than the default being changed.
            double num = double.Parse(networkVariableInfo.DefaultValue.Value.ToString() ?? "0");
            if ((mappingParameter.MinValue != null && num < double.Parse(mappingParameter.MinValue.ToString() ?? "0")) || (mappingParameter.MaxValue != null && num > double.Parse(mappingParameter.MaxValue.ToString() ?? "0"))) {
                mappingParameter.MinValue = null;
                mappingParameter.MaxValue = null;
            }
        }
        _mappingParameterRepository.Store(networkVariableInfo.UniqueId, mappingParameter);
        return networkVariableInfo;
    }

    /// <summary>
    /// Network variables are never arrays, so array element rows are rejected.
    /// </summary>
    public override NetworkVariableInfo CreateArrayElementVariable(DataRow dataRow, NetworkVariableInfo arrayVariable) {
        throw new NotSupportedException();
    }

    private static MappingTypeEnum UserStringToMappingType(DataRow dataRow, VariableType variableType) {
        // Float variables support only decimal display, whatever the cell says.
        if (variableType == VariableType.Float) {
            return MappingTypeEnum.Decimal;
        }
        // A missing or unknown format falls back to Decimal.
        string str = (dataRow.TryGetValue("DisplayFormat", out var value) ? value : "Decimal");
        return str switch
        {
            "Decimal" => MappingTypeEnum.Decimal,
            "Hex" => MappingTypeEnum.Hex,
            "BitMask" => MappingTypeEnum.BitMask,
            "Enum" => MappingTypeEnum.Enum,
            _ => MappingTypeEnum.Decimal, 
        };
    }
}
