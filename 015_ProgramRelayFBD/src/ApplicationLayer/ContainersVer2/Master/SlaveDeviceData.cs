/*
 * Immutable carrier of a slave device's settings between the master services and their callers:
 * every value is set once in the constructor and exposed through get-only properties. FromModel
 * builds one from a device model, taking the ids of the model's variables and converting its
 * metadata. The component's Apply copies the fields the other way, except the variable ids.
 */
using System.Net;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

namespace ProgramRelayFBD.ApplicationLayer.ContainersVer2.Master;

/// <summary>
/// Данные подчиненного прибора мастера Modbus, как их берут и отдают службы мастера.
/// </summary>
public sealed class SlaveDeviceData
{
    public SlaveDeviceData(Guid uniqueId, string name, InterfaceType interfaceType, ModbusProtocol protocol, uint address,
        string interfaceName, int attemptCount, int responseTimeout, IPAddress ipAddress, uint port, string comment,
        Guid statusVariableUId, Guid pollVariableUId, bool isElderRegisterForward, bool isElderByteForward,
        bool useGroupRequests, ushort registersPerRequestCount, Guid[] variables, SlaveDeviceMetaData metaData,
        string variableNamesPrefix, string variableNamesPostfix)
    {
        // The constructor checks no argument except variables, so null names, addresses or
        // metadata are stored as given.
        UniqueId = uniqueId;
        Name = name;
        InterfaceType = interfaceType;
        Protocol = protocol;
        Address = address;
        InterfaceName = interfaceName;
        AttemptCount = attemptCount;
        ResponseTimeout = responseTimeout;
        IpAddress = ipAddress;
        Port = port;
        Comment = comment;
        StatusVariableUId = statusVariableUId;
        PollVariableUId = pollVariableUId;
        IsElderRegisterForward = isElderRegisterForward;
        IsElderByteForward = isElderByteForward;
        UseGroupRequests = useGroupRequests;
        RegistersPerRequestCount = registersPerRequestCount;
        // A null variables array becomes an empty one, so readers can enumerate Variables without
        // a null check.
        Variables = variables ?? new Guid[0];
        MetaData = metaData;
        VariableNamesPrefix = variableNamesPrefix;
        VariableNamesPostfix = variableNamesPostfix;
    }

    /// <summary>
    /// The component uses this id to find the model again on update.
    /// </summary>
    public Guid UniqueId { get; }

    public string Name { get; }

    public InterfaceType InterfaceType { get; }

    public ModbusProtocol Protocol { get; }

    public uint Address { get; }

    public string InterfaceName { get; }

    public int AttemptCount { get; }

    public int ResponseTimeout { get; }

    public IPAddress IpAddress { get; }

    public uint Port { get; }

    public string Comment { get; }

    public Guid StatusVariableUId { get; }

    public Guid PollVariableUId { get; }

    public bool IsElderRegisterForward { get; }

    public bool IsElderByteForward { get; }

    public bool UseGroupRequests { get; }

    public ushort RegistersPerRequestCount { get; }

    /// <summary>
    /// Holds only the ids of the device's variables, in the order GetDeviceVariables returns them.
    /// </summary>
    public Guid[] Variables { get; }

    /// <summary>
    /// May be null when the model has no template metadata.
    /// </summary>
    public SlaveDeviceMetaData MetaData { get; }

    public string VariableNamesPrefix { get; }

    public string VariableNamesPostfix { get; }

    /// <summary>
    /// The model's IsElderRegForward fills IsElderRegisterForward. Null metadata stays null rather
    /// than being converted.
    /// </summary>
    internal static SlaveDeviceData FromModel(RemoteSlaveDeviceModel model)
    {
        return new SlaveDeviceData(model.UniqueId, model.Name, model.InterfaceType, model.Protocol, model.Address,
            model.InterfaceName, model.AttemptCount, model.ResponseTimeout, model.IpAddress, model.Port, model.Comment,
            model.StatusVariableUId, model.PollVariableUId, model.IsElderRegForward, model.IsElderByteForward,
            model.UseGroupRequests, model.RegistersPerRequestCount,
            model.GetDeviceVariables().Select(item => item.VariableId).ToArray(),
            model.MetaData == null ? null : SlaveDeviceMetaData.FromModel(model.MetaData),
            model.VariableNamesPrefix, model.VariableNamesPostfix);
    }
}
