/*
 * Converts a LoRa device snapshot to and from a store model with init-only properties. From copies
 * each scalar and maps every variable through LoraVariableStoreModel.From into a list.
 * CreateSnapshot rebuilds the snapshot by calling CreateSnapshot on each stored variable.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DeviceInterfaces;

public sealed class LoraDeviceStoreModel
{
	public Guid UniqueId { get; init; }
	
	public uint PollingTime { get; init; }
	
	public uint Timeout { get; init; }
	
	public uint Attempts { get; init; }

	public IReadOnlyCollection<LoraVariableStoreModel> Variables { get; init; }
	
	public Guid StartDataTransmissionVariableId { get; init; }

	/// <summary>
	/// ToList builds the variable sequence into a new list, so Variables holds the converted items
	/// rather than a deferred query over the snapshot.
	/// </summary>
	internal static LoraDeviceStoreModel From(Jalmenex.InterfaceLora.Domain.Snapshots.LoraDeviceSnapshot snapshot) =>
		new()
		{
			UniqueId = snapshot.UniqueId,
			PollingTime = snapshot.PollingTime,
			Timeout = snapshot.Timeout,
			Attempts = snapshot.Attempts,
			Variables = snapshot.Variables.Select(LoraVariableStoreModel.From).ToList(),
			StartDataTransmissionVariableId = snapshot.StartDataTransmissionVariableId
		};

	/// <summary>
	/// The arguments are positional, so their order must match the snapshot constructor. A null
	/// Variables makes Select throw here.
	/// </summary>
	internal Jalmenex.InterfaceLora.Domain.Snapshots.LoraDeviceSnapshot CreateSnapshot() =>
		new(UniqueId, 
			PollingTime, 
			Timeout, 
			Attempts, 
			this.Variables.Select(item => item.CreateSnapshot()).ToArray(),
			StartDataTransmissionVariableId);
}
