using System.Globalization;
using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Model;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Узлы логического контейнера, которые описывают добавленные переменные: входы и выходы логики
/// для связей с контейнерами устройства и сетевые переменные с их свойствами в сети.
/// </summary>
public sealed partial class NodeThatDescribeVariable
{
    internal static NodeThatDescribeVariable FromAdditionalInputVariable(AdditionalInputVariable variable, ProgramCode program)
    {
        var node = FromAdditionalVariable(variable, program, true);
        node.IsRetain = variable.IsRetain;
        return node;
    }

    internal static NodeThatDescribeVariable FromAdditionalOutputVariable(AdditionalOutputVariable variable, ProgramCode program)
    {
        return FromAdditionalVariable(variable, program, false);
    }

    internal static NodeThatDescribeVariable FromAdditionalNetworkInputVariable(AdditionalNetworkInputVariable variable, ProgramCode program)
    {
        var node = FromAdditionalVariable(variable, program, true);
        node.IsRetain = variable.IsRetain;
        node.ModbusRegister = checked((int)variable.Register);
        return node;
    }

    internal static NodeThatDescribeVariable FromAdditionalNetworkInputVariable(AdditionalNetworkInputVariable variable,
        MappingParameter mappingParameter, ProgramCode program, int? stringIndex)
    {
        var node = FromAdditionalNetworkInputVariable(variable, program);
        node.ApplyMappingParameter(mappingParameter, stringIndex);
        return node;
    }

    /// <summary>
    /// Сетевой выход; без параметра отображения узел остается со свойствами по умолчанию.
    /// </summary>
    internal static NodeThatDescribeVariable FromAdditionalNetworkOutputVariable(AdditionalNetworkOutputVariable variable,
        ProgramCode program, MappingParameter mappingParameter, int? stringIndex)
    {
        var node = FromAdditionalVariable(variable, program, false);
        node.ModbusRegister = checked((int)variable.Register);
        if (mappingParameter != null)
        {
            node.ApplyMappingParameter(mappingParameter, stringIndex);
        }

        return node;
    }

    /// <summary>
    /// Значение узла строится по области и адресу переменной, например "IN_001A", поэтому оно
    /// одно на переменную в контейнере.
    /// </summary>
    /// <summary>
    /// A node value that names an input ("VAR_IN5", "NET_IN40") describes an input.
    /// </summary>
    internal static NodeThatDescribeVariable FromVariableDescription(VariableDescription description, VariableType variableType)
    {
        return new NodeThatDescribeVariable(description.NodeValue, description.VariableId, variableType, description.NodeValue.Contains("_IN"))
        {
            VariableName = description.VariableName,
            DefaultValue = description.DefaultValue,
            ModbusRegister = description.ModbusRegister
        };
    }

    private static NodeThatDescribeVariable FromAdditionalVariable(BaseAdditionalVariable variable, ProgramCode program, bool isInput)
    {
        var realVariable = variable.GetRealVariable(program) ?? throw new InvalidOperationException();
        var nodeValue = (isInput ? "IN_" : "OUT_") + realVariable.Address.ToString("X4", CultureInfo.InvariantCulture);
        return new NodeThatDescribeVariable(nodeValue, realVariable.Address, variable.TypeVariable, isInput)
        {
            VariableName = variable.NameVariable,
            DefaultValue = variable.DefaultValue?.Value
        };
    }

    private void ApplyMappingParameter(MappingParameter mappingParameter, int? stringIndex)
    {
        if (!string.IsNullOrEmpty(mappingParameter.Name))
        {
            VariableName = mappingParameter.Name;
        }

        MappingType = mappingParameter.MappingType;
        MinValue = ToRawValue(mappingParameter.MinValue, VariableType);
        MaxValue = ToRawValue(mappingParameter.MaxValue, VariableType);
        IsVisible = mappingParameter.IsVisible;
        IsReadonly = !mappingParameter.IsEditable;
        IsArchivable = mappingParameter.IsArchivable;
        StringIndex = stringIndex;
    }

    /// <summary>
    /// Граница в том виде, в каком ее хранит дескриптор: число с плавающей точкой своими битами,
    /// целое в дополнительном коде.
    /// </summary>
    private static uint? ToRawValue(object value, VariableType variableType)
    {
        if (value == null)
        {
            return null;
        }

        if (variableType == VariableType.Float)
        {
            return BitConverter.ToUInt32(BitConverter.GetBytes(Convert.ToSingle(value, CultureInfo.InvariantCulture)), 0);
        }

        return unchecked((uint)Convert.ToInt64(value, CultureInfo.InvariantCulture));
    }
}
