/*
 * Stores one template variable as plain values, keeping its data type as the int of the enum, and
 * converts it back into a DeviceMetaDataVariable.
 */
using Jalmenex.DeviceTemplates.DomainLayer;
using Jalmenex.ProgrammableRelay;
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.DeviceTemplates;

internal sealed class VariableMetaDataStoreModel
{
    public string Name { get; init; }
    /// <summary>Тип данных</summary>
    public int DataType { get; init; }
    /// <summary>Регистр</summary>
    public uint Register { get; init; }
    public string Comment { get; init; }

    internal static VariableMetaDataStoreModel From(DeviceMetaDataVariable m)
    {
        return new VariableMetaDataStoreModel
        {
            Name = m.VariableName,
            Comment = m.Comment,
            DataType = (int)m.VariableDataType,
            Register = m.VariableRegister
        };
    }

    public DeviceMetaDataVariable CreateDeviceMetaDataVariable()
    {
        // Enum.ToObject does not validate its input, so a stored int not defined in VariableType
        // becomes an undefined enum value instead of failing.
        return new DeviceMetaDataVariable(Name, (VariableType)Enum.ToObject(typeof(VariableType), DataType), Register, Comment);
    }
}
