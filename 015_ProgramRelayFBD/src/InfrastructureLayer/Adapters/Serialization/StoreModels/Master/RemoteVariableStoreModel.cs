/*
 * Stores one remote device variable: its register, register count, bit, period, read and write
 * function codes, data type and linked variable ids. From casts the enum fields to ints.
 * CreateVariableSnapshot turns them back with Enum.ToObject and passes every field positionally to
 * the snapshot constructor.
 */
using System;

using Jalmenex.ProgrammableRelay;
using ProgramRelayFBD.DomainLayer.ContainersVer2.Master;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Master;

public class RemoteVariableStoreModel
{
    public Guid UniqueId { get; init; }

    public Guid OwnerDeviceUId { get; init; }

    public int ReadFunction { get; init; }

    public int WriteFunction { get; init; }

    public int DataType { get; init; }

    public string Name { get; init; }

    public Guid VariableAsCommandUId { get; init; }

    public bool ByChanging { get; init; }

    public uint Register { get; init; }

    public int RegisterCount { get; init; }

    public int Period { get; init; }

    public Guid VariableId { get; init; }

    public uint Bit { get; init; }

    public string Comment { get; init; }


    /// <summary>
    /// Enum fields are stored as their integer values, so renumbering members of the read function,
    /// write function or variable type enums changes how saved data loads.
    /// </summary>
    internal static RemoteVariableStoreModel From(RemoteVariableSnapshot snapshot) => new()
    {
        UniqueId = snapshot.UniqueId,
        OwnerDeviceUId = snapshot.OwnerDeviceUId,
        Register = snapshot.Register,
        RegisterCount = snapshot.RegisterCount,
        Comment = snapshot.Comment,
        VariableId = snapshot.VariableId,
        ByChanging = snapshot.ByChanging,
        Period = snapshot.Period,
        Bit = snapshot.Bit,
        DataType = (int)snapshot.DataType,
        Name = snapshot.Name,
        ReadFunction = (int)snapshot.ReadFunction,
        WriteFunction = (int)snapshot.WriteFunction,
        VariableAsCommandUId = snapshot.VariableAsCommandUId,
    };

    /// <summary>
    /// Arguments are positional and must match the RemoteVariableSnapshot constructor's order. Bit
    /// is passed before Period here, even though the stored fields list Period first.
    /// </summary>
    public RemoteVariableSnapshot CreateVariableSnapshot() => new(
        UniqueId,
        OwnerDeviceUId,
        (Rs485ReadFunction)Enum.ToObject(typeof(Rs485ReadFunction), ReadFunction),
        (Rs485WriteFunction)Enum.ToObject(typeof(Rs485WriteFunction), WriteFunction),
        (VariableType)Enum.ToObject(typeof(VariableType), DataType),
        Name,
        VariableAsCommandUId,
        ByChanging,
        Register,
        RegisterCount,
        Bit,
        Period,
        VariableId,
        Comment
        );
}
