/*
 * Persists a remote slave device's settings and its variables as a project setting under
 * discriminator 5. From flattens a RemoteSlaveDeviceSnapshot into primitives: enums become ints,
 * the IP address becomes bytes, and variables become RemoteVariableStoreModel entries.
 * CreateDeviceSnapshot reverses each step. Absent optional data gets fallbacks on load: a null
 * prefix or postfix becomes empty, and missing template metadata gets a fresh identifier.
 */
using System;
using System.Linq;
using System.Net;

using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Master;

public class RemoteDeviceStoreModel : BaseProjectSettingStoreModel
{
    public Guid UniqueId { get; init; }

    public string Name { get; init; }

    public string InterfaceName { get; init; }

    public int InterfaceType { get; init; }

    public uint Address { get; init; }

    public string Comment { get; init; }

    public int AttemptCount { get; init; }

    public int Protocol { get; init; }

    public Guid StatusVariableUId { get; init; }

    public Guid PollVariableUId { get; init; }

    public bool IsElderRegForward { get; init; }

    public bool IsElderByteForward { get; init; }

    public int ResponseTimeout { get; init; }

    public bool UseGroupRequests { get; init; }

    /// <summary>
    /// Stays 16 unless it is assigned, so a model created without this value reads back 16
    /// registers per request.
    /// </summary>
    public ushort RegistersPerRequestCount { get; init; } = 16;

    public RemoteVariableStoreModel[] VariableModels { get; init; }

    /// <summary>
    /// Holds the raw bytes from IPAddress.GetAddressBytes, which is 4 bytes for IPv4 and 16 for
    /// IPv6. The IPAddress(byte[]) constructor used on load accepts only those lengths.
    /// </summary>
    public byte[] IpAddress { get; init; }

    public uint Port { get; init; }

    public RemoteDeviceTemplateMetaDataStoreModel MetaData { get; init; }

    public string VariableNamesPrefix { get; init; }
    public string VariableNamesPostfix { get; init; }

    public override int Discriminator => 5;

    internal static RemoteDeviceStoreModel From(RemoteSlaveDeviceSnapshot snapshot) => new()
    {
        UniqueId = snapshot.UniqueId,
        Comment = snapshot.Comment,
        Address = snapshot.Address,
        AttemptCount = snapshot.AttemptCount,
        InterfaceName = snapshot.InterfaceName,
        StatusVariableUId = snapshot.StatusVariableUId,
        PollVariableUId = snapshot.PollVariableUId,
        IsElderByteForward = snapshot.IsElderByteForward,
        IsElderRegForward = snapshot.IsElderRegForward,
        UseGroupRequests = snapshot.UseGroupRequests,
        RegistersPerRequestCount = snapshot.RegistersPerRequestCount,
        Name = snapshot.Name,
        Protocol = (int)snapshot.Protocol,
        ResponseTimeout = snapshot.ResponseTimeout,
        VariableModels = snapshot.VariableSnapshots.Select(RemoteVariableStoreModel.From).ToArray(),
        IpAddress = snapshot.IpAddress.GetAddressBytes(),
        Port = snapshot.Port,
        InterfaceType = (int)snapshot.InterfaceType,
        MetaData = RemoteDeviceTemplateMetaDataStoreModel.FromSnapshot(snapshot.MetaData),
        VariableNamesPrefix = snapshot.VariableNamesPrefix,
        VariableNamesPostfix = snapshot.VariableNamesPostfix
    };

    /// <summary>
    /// Arguments are positional, so their order must match the snapshot constructor. Enum.ToObject
    /// accepts any integer, so a stored protocol or interface code with no matching member becomes
    /// an unnamed enum value instead of an error.
    /// </summary>
    public RemoteSlaveDeviceSnapshot CreateDeviceSnapshot() => new(
        UniqueId,
        Name,
        InterfaceName,
        Address,
        Comment,
        AttemptCount,
        (ModbusProtocol)Enum.ToObject(typeof(ModbusProtocol), Protocol),
        StatusVariableUId,
        PollVariableUId,
        IsElderRegForward,
        IsElderByteForward,
        ResponseTimeout,
        UseGroupRequests,
        RegistersPerRequestCount,
        VariableModels.Select(item => item.CreateVariableSnapshot()),
        new IPAddress(IpAddress),
        Port,
        (InterfaceType)Enum.ToObject(typeof(InterfaceType), InterfaceType),
        CreateMetaDataSnapshot(),
        VariableNamesPrefix ?? string.Empty,
        VariableNamesPostfix ?? string.Empty
        );

    private DeviceTemplateMetaDataSnapshot CreateMetaDataSnapshot()
    {
        // Without stored metadata, the result has a newly generated template id and a default
        // creation time, so each load of such data produces a different id.
        if (MetaData == null)
        {
            return new DeviceTemplateMetaDataSnapshot(Guid.NewGuid(), default);
        }

        return MetaData.CreateSnapshot();
    }
}
