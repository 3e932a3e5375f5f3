/*
 * Converts variable descriptions and their enum fields between the application-layer containers,
 * the domain and external-interface types, and the ProgramRelayFbd.Messages types. Every method is
 * static and keeps no state, so there is no call order to respect. The record converters build
 * their result field by field and hand the nested enum fields to the enum overloads, which the
 * compiler picks by parameter type. Each switch throws NotSupportedException for a value it does
 * not list, so a new enum member on either side needs a matching arm here.
 */
using System;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters;

internal sealed class VariableTranslator
{
    /// <summary>
    /// Copies the container field for field into a message, converting VariableType with To and
    /// Function with the ModbusFunction overload of ToLogicMessage; an unmapped type or function
    /// throws before anything is built.
    /// </summary>
    internal static ProgramRelayFbd.Messages.RemoteNetworkVariableData ToLogicMessage(
        ApplicationLayer.ContainersVer2.Master.RemoteVariableData data)
    {
        // The message constructor takes Period, RegisterCount, VariableAsCommand, ByChanging in
        // that order, while the container constructor in FromLogicMessage puts RegisterCount last,
        // so positional arguments must follow each constructor's own order.
        var remoteVariableData = new ProgramRelayFbd.Messages.RemoteNetworkVariableData(
            data.VariableUniqueId, data.Name, To(data.VariableType), data.Register, data.Bit, data.Comment,
            ToLogicMessage(data.Function), data.Period, data.RegisterCount, data.VariableAsCommand, data.ByChanging);
        return remoteVariableData;
    }
        
    /// <summary>
    /// Inverse of ToLogicMessage: the type goes back through From and RegisterCount is passed last
    /// to match this constructor. Because To folds Int into Long, a container typed Int comes back
    /// typed Long after a round trip.
    /// </summary>
    internal static ApplicationLayer.ContainersVer2.Master.RemoteVariableData FromLogicMessage(
        ProgramRelayFbd.Messages.RemoteNetworkVariableData data) =>
            new(
                data.UniqueId,  data.NameVariable, From(data.Type), data.Register, data.Bit, data.Comment, 
                FromLogicMessage(data.Function), data.Period, data.VariableAsCommand, data.ByChanging, data.RegisterCount);
    
    /// <summary>
    /// Name-for-name mapping of the nine container function codes; a value outside them, such as an
    /// integer cast to the enum, throws NotSupportedException.
    /// </summary>
    public static ProgramRelayFbd.Messages.ModbusFunction ToLogicMessage(
        ApplicationLayer.ContainersVer2.Master.RemoteVariableData.ModbusFunction function) =>
        function switch
        {
            ApplicationLayer.ContainersVer2.Master.RemoteVariableData.ModbusFunction.OxO1 => ProgramRelayFbd.Messages.ModbusFunction.OxO1,
            ApplicationLayer.ContainersVer2.Master.RemoteVariableData.ModbusFunction.OxO2 => ProgramRelayFbd.Messages.ModbusFunction.OxO2,
            ApplicationLayer.ContainersVer2.Master.RemoteVariableData.ModbusFunction.OxO3 => ProgramRelayFbd.Messages.ModbusFunction.OxO3,
            ApplicationLayer.ContainersVer2.Master.RemoteVariableData.ModbusFunction.OxO4 => ProgramRelayFbd.Messages.ModbusFunction.OxO4,
            ApplicationLayer.ContainersVer2.Master.RemoteVariableData.ModbusFunction.OxO5 => ProgramRelayFbd.Messages.ModbusFunction.OxO5,
            ApplicationLayer.ContainersVer2.Master.RemoteVariableData.ModbusFunction.OxO6 => ProgramRelayFbd.Messages.ModbusFunction.OxO6,
            ApplicationLayer.ContainersVer2.Master.RemoteVariableData.ModbusFunction.OxOf => ProgramRelayFbd.Messages.ModbusFunction.OxOf,
            ApplicationLayer.ContainersVer2.Master.RemoteVariableData.ModbusFunction.Ox1O => ProgramRelayFbd.Messages.ModbusFunction.Ox1O,
            ApplicationLayer.ContainersVer2.Master.RemoteVariableData.ModbusFunction.None => ProgramRelayFbd.Messages.ModbusFunction.None,
            _ => throw new NotSupportedException()
        };

    /// <summary>
    /// Reverse of the mapping above over the same nine codes; the arm order differs but has no
    /// effect, since each arm matches one distinct constant.
    /// </summary>
    internal static ApplicationLayer.ContainersVer2.Master.RemoteVariableData.ModbusFunction FromLogicMessage(
        ProgramRelayFbd.Messages.ModbusFunction data) =>
            data switch
            {
                ProgramRelayFbd.Messages.ModbusFunction.OxO3 => ApplicationLayer.ContainersVer2.Master.RemoteVariableData.ModbusFunction.OxO3,
                ProgramRelayFbd.Messages.ModbusFunction.Ox1O => ApplicationLayer.ContainersVer2.Master.RemoteVariableData.ModbusFunction.Ox1O,
                ProgramRelayFbd.Messages.ModbusFunction.OxO1 => ApplicationLayer.ContainersVer2.Master.RemoteVariableData.ModbusFunction.OxO1,
                ProgramRelayFbd.Messages.ModbusFunction.OxO2 => ApplicationLayer.ContainersVer2.Master.RemoteVariableData.ModbusFunction.OxO2,
                ProgramRelayFbd.Messages.ModbusFunction.OxO4 => ApplicationLayer.ContainersVer2.Master.RemoteVariableData.ModbusFunction.OxO4,
                ProgramRelayFbd.Messages.ModbusFunction.OxO5 => ApplicationLayer.ContainersVer2.Master.RemoteVariableData.ModbusFunction.OxO5,
                ProgramRelayFbd.Messages.ModbusFunction.OxO6 => ApplicationLayer.ContainersVer2.Master.RemoteVariableData.ModbusFunction.OxO6,
                ProgramRelayFbd.Messages.ModbusFunction.OxOf => ApplicationLayer.ContainersVer2.Master.RemoteVariableData.ModbusFunction.OxOf,
                ProgramRelayFbd.Messages.ModbusFunction.None => ApplicationLayer.ContainersVer2.Master.RemoteVariableData.ModbusFunction.None,
                _ => throw new NotSupportedException()
            };

    /// <summary>
    /// Maps the MasterModbus message enum onto the container enum by name, with the same nine codes
    /// and the same exception; it shares the name From with the VariableType overload and is told
    /// apart only by parameter type.
    /// </summary>
    internal static ApplicationLayer.ContainersVer2.Master.RemoteVariableData.ModbusFunction From(
        MasterModbus.Messages.ModbusFunction data) => 
            data switch
            {
                MasterModbus.Messages.ModbusFunction.OxO3 => ApplicationLayer.ContainersVer2.Master.RemoteVariableData.ModbusFunction.OxO3,
                MasterModbus.Messages.ModbusFunction.Ox1O => ApplicationLayer.ContainersVer2.Master.RemoteVariableData.ModbusFunction.Ox1O,
                MasterModbus.Messages.ModbusFunction.OxO1 => ApplicationLayer.ContainersVer2.Master.RemoteVariableData.ModbusFunction.OxO1,
                MasterModbus.Messages.ModbusFunction.OxO2 => ApplicationLayer.ContainersVer2.Master.RemoteVariableData.ModbusFunction.OxO2,
                MasterModbus.Messages.ModbusFunction.OxO4 => ApplicationLayer.ContainersVer2.Master.RemoteVariableData.ModbusFunction.OxO4,
                MasterModbus.Messages.ModbusFunction.OxO5 => ApplicationLayer.ContainersVer2.Master.RemoteVariableData.ModbusFunction.OxO5,
                MasterModbus.Messages.ModbusFunction.OxO6 => ApplicationLayer.ContainersVer2.Master.RemoteVariableData.ModbusFunction.OxO6,
                MasterModbus.Messages.ModbusFunction.OxOf => ApplicationLayer.ContainersVer2.Master.RemoteVariableData.ModbusFunction.OxOf,
                MasterModbus.Messages.ModbusFunction.None => ApplicationLayer.ContainersVer2.Master.RemoteVariableData.ModbusFunction.None,
                _ => throw new NotSupportedException()
            };

    /// <summary>
    /// Int and Long both become Long and NotSet becomes None; any value not listed throws
    /// NotSupportedException. Example: Int goes to Long here, and From then returns Long, not Int.
    /// </summary>
    public static ProgramRelayFbd.Messages.VariableType To(Jalmenex.ProgrammableRelay.VariableType type)
    {
        var variableType = type switch
        {
            Jalmenex.ProgrammableRelay.VariableType.NotSet => ProgramRelayFbd.Messages.VariableType.None,
            Jalmenex.ProgrammableRelay.VariableType.UInt => ProgramRelayFbd.Messages.VariableType.UInt,
            Jalmenex.ProgrammableRelay.VariableType.Int or Jalmenex.ProgrammableRelay.VariableType.Long => ProgramRelayFbd.Messages.VariableType.Long,
            Jalmenex.ProgrammableRelay.VariableType.Byte => ProgramRelayFbd.Messages.VariableType.Byte,
            Jalmenex.ProgrammableRelay.VariableType.Discrete => ProgramRelayFbd.Messages.VariableType.Boolean,
            Jalmenex.ProgrammableRelay.VariableType.FloatingAnalog => ProgramRelayFbd.Messages.VariableType.Float,
            Jalmenex.ProgrammableRelay.VariableType.Array => ProgramRelayFbd.Messages.VariableType.Array,
            _ => throw new NotSupportedException()
        };
        return variableType;
    }

    /// <summary>
    /// Each of the seven message types maps to exactly one relay type: Float becomes FloatingAnalog
    /// and Boolean becomes Discrete, the reverse of To.
    /// </summary>
    internal static Jalmenex.ProgrammableRelay.VariableType From(ProgramRelayFbd.Messages.VariableType type) =>
        type switch
        {
            ProgramRelayFbd.Messages.VariableType.UInt => Jalmenex.ProgrammableRelay.VariableType.UInt,
            ProgramRelayFbd.Messages.VariableType.Long => Jalmenex.ProgrammableRelay.VariableType.Long,
            ProgramRelayFbd.Messages.VariableType.Byte => Jalmenex.ProgrammableRelay.VariableType.Byte,
            ProgramRelayFbd.Messages.VariableType.Float => Jalmenex.ProgrammableRelay.VariableType.FloatingAnalog,
            ProgramRelayFbd.Messages.VariableType.Boolean => Jalmenex.ProgrammableRelay.VariableType.Discrete,
            ProgramRelayFbd.Messages.VariableType.Array => Jalmenex.ProgrammableRelay.VariableType.Array,
            ProgramRelayFbd.Messages.VariableType.None => Jalmenex.ProgrammableRelay.VariableType.NotSet,
            _ => throw new NotSupportedException()
        };
    
    /// <summary>
    /// Builds a message VariableData from whichever descriptor kind the switch recognises; only the
    /// remote network kind also passes its Comment.
    /// </summary>
    internal static ProgramRelayFbd.Messages.VariableData To(Jalmenex.ProgrammableRelay.IVariableDescriptor variableDescriptor)
    {
        // Rejects null up front with ArgumentNullException; otherwise null would reach the discard
        // arm and surface as NotSupportedException.
        if (variableDescriptor == null)
        {
            throw new ArgumentNullException(nameof(variableDescriptor));
        }

        // Arms are tested top to bottom and the first matching type pattern wins, so if one
        // descriptor type derives from another, the more specific one must come first. Any
        // descriptor type not listed throws NotSupportedException.
        return variableDescriptor switch
        {
            VariableInfo info =>
                new ProgramRelayFbd.Messages.VariableData(info.UniqueId, info.NameVariable, To(info.TypeVariable)),
            ProgramRelayFBD.DomainLayer.VariableDescriptors.ArrayElementVariableInfo element =>
                new ProgramRelayFbd.Messages.VariableData(element.UniqueId, element.NameVariable, To(element.TypeVariable)),
            NetworkVariableInfo networkVariableInfo =>
                new ProgramRelayFbd.Messages.VariableData(networkVariableInfo.UniqueId, networkVariableInfo.NameVariable,
                    To(networkVariableInfo.TypeVariable == Jalmenex.ProgrammableRelay.VariableType.FloatingAnalog ?
                        Jalmenex.ProgrammableRelay.VariableType.Analog : networkVariableInfo.TypeVariable)),
            EmptyVariableInfo empty =>
                new ProgramRelayFbd.Messages.VariableData(Guid.Empty, empty.NameVariable, To(empty.TypeVariable)),
            ProgramRelayFBD.Helper.RemoteNetworkVariableInfo info =>
                new ProgramRelayFbd.Messages.VariableData(info.UniqueId, info.NameVariable, To(info.TypeVariable), info.Comment),
            _ => throw new System.NotSupportedException()
        };
    }

    /// <summary>
    /// Register and Bit pass through Convert.ToInt32, which throws OverflowException for a value
    /// beyond the Int32 range; Type goes through To.
    /// </summary>
    internal static ProgramRelayFbd.Messages.NetworkVariableData To(Jalmenex.ExternalInterfaces.Interfaces.IRs485VariableInfo m) =>
        new(m.VariableId, m.Name, To(m.Type), Convert.ToInt32(m.Register), Convert.ToInt32(m.Bit), m.Comment);

    /// <summary>
    /// Builds the same NetworkVariableData shape as the RS-485 overload from a Modbus device
    /// variable, with the same Int32 conversion of Register and Bit and the same type mapping.
    /// </summary>
    internal static ProgramRelayFbd.Messages.NetworkVariableData ToCloudFormat(Jalmenex.ExternalInterfaces.Interfaces.IModbusDeviceVariable m) =>
        new(m.VariableId, m.Name, To(m.Type), Convert.ToInt32(m.Register), Convert.ToInt32(m.Bit), m.Comment);
}
