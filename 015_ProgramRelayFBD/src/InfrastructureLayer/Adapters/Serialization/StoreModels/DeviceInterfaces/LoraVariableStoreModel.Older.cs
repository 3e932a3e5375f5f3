/*
 * Stores one LoRa variable and keeps its enum-typed fields as plain ints. From casts Type,
 * ReadFunction and WriteFunction to int. CreateSnapshot casts them back to VariableType,
 * Rs485ReadFunction and Rs485WriteFunction.
 */
using System;
using Jalmenex.ProgrammableRelay;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DeviceInterfaces;

public sealed class LoraVariableStoreModel
{
	public string Name { get; init; }
	
	public uint Register { get; init; }
	
	public string Comment { get; init; }
	
	/// <summary>
	/// Holds an Rs485ReadFunction value as its int. WriteFunction and Type are stored the same way.
	/// </summary>
	public int ReadFunction { get; init; }
	
	public int WriteFunction { get; init; }
	
	public Guid VariableId { get; init; }
	
	public int Type { get; init; }
	
	public int RegisterCount { get; init; }

	internal static LoraVariableStoreModel From(Jalmenex.InterfaceLora.Domain.Snapshots.LoraVariableSnapshot snapshot) =>
		new()
		{
			Comment = snapshot.Comment,
			Name = snapshot.Name,
			Register = snapshot.Register,
			RegisterCount = snapshot.RegisterCount,
			Type = (int) snapshot.Type,
			ReadFunction = (int) snapshot.ReadFunction,
			WriteFunction = (int) snapshot.WriteFunction,
			VariableId = snapshot.VariableId
		};

	/// <summary>
	/// Enum casts do not check their input. A stored int with no matching member becomes an
	/// undefined enum value instead of throwing.
	/// </summary>
	internal Jalmenex.InterfaceLora.Domain.Snapshots.LoraVariableSnapshot CreateSnapshot() =>
		new(Name,
			Register,
			Comment,
			(Rs485ReadFunction)ReadFunction,
			(Rs485WriteFunction)WriteFunction,
			VariableId, 
			(VariableType) Type,
			RegisterCount);
}
