/*
 * Translates variable data and its enums between the ContainersVer2 master types, the
 * ProgramRelayFbd.Messages types, the MasterModbus.Messages enums and the
 * Jalmenex.ProgrammableRelay enums. The record-level methods build the target record field by
 * field and pass the enum fields to the matching enum switches, so each enum mapping lives in one
 * place. Every switch lists its members explicitly and throws NotSupportedException for any value
 * it does not name. A member added to any of these enums therefore needs a new arm in each
 * affected switch.
 */
using ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;
using ProgramRelayFbd.Messages;
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Translators;

internal sealed class VariableTranslator
{
    /// <summary>
    /// Builds the message record from a RemoteVariableData; the enum fields go through the
    /// ToLogicMessage overloads chosen by their static types, so an unmapped function or type
    /// throws NotSupportedException. Here RegisterCount comes before VariableAsCommand and
    /// ByChanging, unlike in FromLogicMessage, so keep each argument list aligned with its own
    /// constructor.
    /// </summary>
    internal static RemoteNetworkVariableData ToLogicMessage(RemoteVariableData data)
    {
        return new RemoteNetworkVariableData(
            data.VariableUniqueId,
            data.Name,
            ToLogicMessage(data.VariableType),
            data.Register,
            data.Bit,
            data.Comment,
            ToLogicMessage(data.Function),
            data.Period,
            data.RegisterCount,
            data.VariableAsCommand,
            data.ByChanging);
    }

    /// <summary>
    /// Reverse of the method above. The type goes through the From overload picked by the static
    /// type of data.Type, the function goes through FromLogicMessage, and RegisterCount is passed
    /// last.
    /// </summary>
    internal static RemoteVariableData FromLogicMessage(RemoteNetworkVariableData data)
    {
        return new RemoteVariableData(
            data.UniqueId,
            data.NameVariable,
            From(data.Type),
            data.Register,
            data.Bit,
            data.Comment,
            FromLogicMessage(data.Function),
            data.Period,
            data.VariableAsCommand,
            data.ByChanging,
            data.RegisterCount
        );
    }

    /// <summary>
    /// Maps the RemoteVariableData function enum onto the message enum. The pairs match
    /// FromLogicMessage arm for arm, so a value survives a round trip; for example, OxO4 becomes
    /// IReadInputRegister and comes back as OxO4.
    /// </summary>
    public static ModbusFunction ToLogicMessage(RemoteVariableData.ModbusFunction function)
    {
        return function switch
        {
            RemoteVariableData.ModbusFunction.OxO1 => ModbusFunction.IReadDiscreteInput,
            RemoteVariableData.ModbusFunction.OxO2 => ModbusFunction.IReadCoil,
            RemoteVariableData.ModbusFunction.OxO3 => ModbusFunction.IReadHoldingRegister,
            RemoteVariableData.ModbusFunction.OxO4 => ModbusFunction.IReadInputRegister,
            RemoteVariableData.ModbusFunction.OxO5 => ModbusFunction.CWriteSingleCoil,
            RemoteVariableData.ModbusFunction.OxO6 => ModbusFunction.CWriteSingleRegister,
            RemoteVariableData.ModbusFunction.OxOf => ModbusFunction.CWriteMultipleCoil,
            RemoteVariableData.ModbusFunction.Ox1O => ModbusFunction.ReadDeviceIdentification,
            RemoteVariableData.ModbusFunction.None => ModbusFunction.None,
            _ => throw new NotSupportedException()
        };
    }

    /// <summary>
    /// Inverse of the switch above, with the arms in a different order; the order does not matter
    /// because each arm names a single constant.
    /// </summary>
    internal static RemoteVariableData.ModbusFunction FromLogicMessage(ModbusFunction data)
    {
        return data switch
        {
            ModbusFunction.IReadHoldingRegister => RemoteVariableData.ModbusFunction.OxO3,
            ModbusFunction.ReadDeviceIdentification => RemoteVariableData.ModbusFunction.Ox1O,
            ModbusFunction.IReadDiscreteInput => RemoteVariableData.ModbusFunction.OxO1,
            ModbusFunction.IReadCoil => RemoteVariableData.ModbusFunction.OxO2,
            ModbusFunction.IReadInputRegister => RemoteVariableData.ModbusFunction.OxO4,
            ModbusFunction.CWriteSingleCoil => RemoteVariableData.ModbusFunction.OxO5,
            ModbusFunction.CWriteSingleRegister => RemoteVariableData.ModbusFunction.OxO6,
            ModbusFunction.CWriteMultipleCoil => RemoteVariableData.ModbusFunction.OxOf,
            ModbusFunction.None => RemoteVariableData.ModbusFunction.None,
            _ => throw new NotSupportedException()
        };
    }

    /// <summary>
    /// Uses the same pairs as FromLogicMessage but reads from the MasterModbus.Messages enum, so
    /// both message enums land on the same RemoteVariableData values.
    /// </summary>
    internal static RemoteVariableData.ModbusFunction From(MasterModbus.Messages.ModbusFunction data)
    {
        return data switch
        {
            MasterModbus.Messages.ModbusFunction.IReadHoldingRegister => RemoteVariableData.ModbusFunction.OxO3,
            MasterModbus.Messages.ModbusFunction.ReadDeviceIdentification => RemoteVariableData.ModbusFunction.Ox1O,
            MasterModbus.Messages.ModbusFunction.IReadDiscreteInput => RemoteVariableData.ModbusFunction.OxO1,
            MasterModbus.Messages.ModbusFunction.IReadCoil => RemoteVariableData.ModbusFunction.OxO2,
            MasterModbus.Messages.ModbusFunction.IReadInputRegister => RemoteVariableData.ModbusFunction.OxO4,
            MasterModbus.Messages.ModbusFunction.CWriteSingleCoil => RemoteVariableData.ModbusFunction.OxO5,
            MasterModbus.Messages.ModbusFunction.CWriteSingleRegister => RemoteVariableData.ModbusFunction.OxO6,
            MasterModbus.Messages.ModbusFunction.CWriteMultipleCoil => RemoteVariableData.ModbusFunction.OxOf,
            MasterModbus.Messages.ModbusFunction.None => RemoteVariableData.ModbusFunction.None,
            _ => throw new NotSupportedException()
        };
    }

    /// <summary>
    /// Maps the five relay variable types one to one onto the message enum, by name.
    /// </summary>
    public static VariableType ToLogicMessage(Jalmenex.ProgrammableRelay.VariableType type)
    {
        return type switch
        {
            Jalmenex.ProgrammableRelay.VariableType.Bool => VariableType.Bool,
            Jalmenex.ProgrammableRelay.VariableType.String => VariableType.String,
            Jalmenex.ProgrammableRelay.VariableType.Int => VariableType.Int,
            Jalmenex.ProgrammableRelay.VariableType.Float => VariableType.Float,
            Jalmenex.ProgrammableRelay.VariableType.None => VariableType.None,
            _ => throw new NotSupportedException()
        };
    }

    /// <summary>
    /// Inverse of the mapping above.
    /// </summary>
    internal static Jalmenex.ProgrammableRelay.VariableType From(VariableType type)
    {
        return type switch
        {
            VariableType.Bool => Jalmenex.ProgrammableRelay.VariableType.Bool,
            VariableType.String => Jalmenex.ProgrammableRelay.VariableType.String,
            VariableType.Int => Jalmenex.ProgrammableRelay.VariableType.Int,
            VariableType.Float => Jalmenex.ProgrammableRelay.VariableType.Float,
            VariableType.None => Jalmenex.ProgrammableRelay.VariableType.None,
            _ => throw new NotSupportedException()
        };
    }

    /// <summary>
    /// Uses the same one-to-one mapping, taking the MasterModbus.Messages enum as its source.
    /// </summary>
    internal static Jalmenex.ProgrammableRelay.VariableType From(MasterModbus.Messages.VariableType type)
    {
        return type switch
        {
            MasterModbus.Messages.VariableType.Bool => Jalmenex.ProgrammableRelay.VariableType.Bool,
            MasterModbus.Messages.VariableType.String => Jalmenex.ProgrammableRelay.VariableType.String,
            MasterModbus.Messages.VariableType.Int => Jalmenex.ProgrammableRelay.VariableType.Int,
            MasterModbus.Messages.VariableType.Float => Jalmenex.ProgrammableRelay.VariableType.Float,
            MasterModbus.Messages.VariableType.None => Jalmenex.ProgrammableRelay.VariableType.None,
            _ => throw new NotSupportedException()
        };
    }

    /// <summary>
    /// Reduces a variable descriptor to its id, name and message type. Null throws
    /// ArgumentNullException before the switch. The cases are tried in order, so a descriptor
    /// matching several patterns takes the first, and any other descriptor kind throws
    /// NotSupportedException.
    /// </summary>
    internal static VariableData ToLogicMessage(Jalmenex.ProgrammableRelay.IVariableDescriptor variableDescriptor)
    {
        if (variableDescriptor is null)
        {
            throw new ArgumentNullException(nameof(variableDescriptor));
        }

        return variableDescriptor switch
        {
            VariableInfo variableInfo => new VariableData(variableInfo.UniqueId, variableInfo.NameVariable, ToLogicMessage(variableInfo.TypeVariable)),
            NetworkVariableInfo networkVariableInfo => new VariableData(networkVariableInfo.UniqueId, networkVariableInfo.NameVariable, ToLogicMessage(networkVariableInfo.TypeVariable == Jalmenex.ProgrammableRelay.VariableType.String ? Jalmenex.ProgrammableRelay.VariableType.Float : networkVariableInfo.TypeVariable)),
            EmptyVariableInfo emptyVariableInfo => new VariableData(Guid.Empty, emptyVariableInfo.NameVariable, ToLogicMessage(emptyVariableInfo.TypeVariable)),
            _ => throw new NotSupportedException()
        };
    }
}
