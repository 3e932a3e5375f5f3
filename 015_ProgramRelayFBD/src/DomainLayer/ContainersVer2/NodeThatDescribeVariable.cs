using Jalmenex.DeviceContainersVer2.ValueObjects;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.DomainLayer.ContainersVer2;

/// <summary>
/// Узел программы контейнера, который описывает переменную: значение узла, адрес переменной в
/// программе, ее тип, направление и то, что о ней знает сеть (регистр Modbus, строка, границы,
/// видимость).
/// </summary>
public sealed partial class NodeThatDescribeVariable
{
    private NodeThatDescribeVariable(string nodeValue, int variableAddress, VariableType variableType, bool isInput)
    {
        NodeValue = nodeValue ?? throw new ArgumentNullException(nameof(nodeValue));
        VariableAddress = variableAddress;
        VariableType = variableType;
        IsInput = isInput;
    }

    /// <summary>
    /// Значение узла; из него строятся имена дескриптора ("DES_") и свойства ("PR_").
    /// </summary>
    public string NodeValue { get; }

    /// <summary>
    /// Адрес переменной в памяти программы.
    /// </summary>
    public int VariableAddress { get; }

    public VariableType VariableType { get; }

    /// <summary>
    /// Узел входа программы (значение пишется извне); иначе узел выхода.
    /// </summary>
    public bool IsInput { get; }

    /// <summary>
    /// Имя переменной, которое видит пользователь; null, если у узла его нет.
    /// </summary>
    public string VariableName { get; private set; }

    public object DefaultValue { get; private set; }

    public uint? MinValue { get; private set; }

    public uint? MaxValue { get; private set; }

    /// <summary>
    /// Регистр Modbus переменной; -1, если она недоступна по Modbus.
    /// </summary>
    public int ModbusRegister { get; private set; } = -1;

    /// <summary>
    /// Номер строки с описанием переменной, если он есть.
    /// </summary>
    public int? StringIndex { get; private set; }

    public MappingTypeEnum MappingType { get; private set; } = MappingTypeEnum.None;

    public bool IsRetain { get; private set; }

    public bool IsVisible { get; private set; } = true;

    public bool IsReadonly { get; private set; }

    public bool IsArchivable { get; private set; }

    /// <summary>
    /// Узел контейнера ведущего Modbus: переменная без имени и сетевых свойств.
    /// </summary>
    public static NodeThatDescribeVariable ForMasterContainer(string nodeValue, int address, VariableType variableType, bool isInput, object defaultValue)
    {
        return new NodeThatDescribeVariable(nodeValue, address, variableType, isInput)
        {
            DefaultValue = defaultValue
        };
    }

    /// <summary>
    /// Тот же узел с отображением значения, которое задает связанный параметр контейнера.
    /// </summary>
    internal NodeThatDescribeVariable WithMappingType(MappingTypeEnum mappingType)
    {
        var node = (NodeThatDescribeVariable)MemberwiseClone();
        node.MappingType = mappingType;
        return node;
    }
}
