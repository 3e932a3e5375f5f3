/*
 * Holds the persisted form of a LoRa interface project setting, tagged through the Discriminator
 * of BaseProjectSettingStoreModel. From copies every snapshot field by name and converts the
 * nested device with LoraDeviceStoreModel.From. CreateSnapshot passes the fields back in
 * constructor order and rebuilds the device through LoraDeviceStoreModel.CreateSnapshot, which in
 * turn converts each variable. A full round trip runs From and then CreateSnapshot across all
 * three store models.
 */
using System;
using Jalmenex.InterfaceLora.Domain.Snapshots;
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DeviceInterfaces;

public sealed class LoraInterfaceStoreModel : BaseProjectSettingStoreModel
{
	public Guid UniqueId { get; init; }

	public int SlotNumber { get; init; }

	public LoraDeviceStoreModel Device { get; init; }

	public int Region { get; init; }

	public int DataRate { get; init; }

	public bool AdaptiveMode { get; init; }

	public bool NotifyOnPowerFail { get; init; }

	/// <summary>
	/// This is a ushort, while the device Timeout is a uint. Both are copied from their snapshots
	/// unchanged.
	/// </summary>
	public ushort Timeout { get; init; }

	public int ActivationType { get; init; }

	public string DeviceAddress { get; init; }

	public string NetworkSessionKey { get; init; }

	public string ApplicationSessionKey { get; init; }

	public string ApplicationId { get; init; }

	public string DeviceId { get; init; }

	public string EncryptingKey { get; init; }

	/// <summary>
	/// Computed on each read and never stored, so it has no init setter.
	/// </summary>
	public override int Discriminator => 11;

	/// <summary>
	/// Assignments are by name, so their order does not matter. A null snapshot.Device makes the
	/// nested From throw.
	/// </summary>
	public static LoraInterfaceStoreModel From(LoraInterfaceSnapshot snapshot) => new()
	{
		ActivationType = snapshot.ActivationType,
		AdaptiveMode = snapshot.AdaptiveMode,
		ApplicationId = snapshot.ApplicationId,
		ApplicationSessionKey = snapshot.ApplicationSessionKey,
		DataRate = snapshot.DataRate,
		Device = LoraDeviceStoreModel.From(snapshot.Device),
		DeviceAddress = snapshot.DeviceAddress,
		DeviceId = snapshot.DeviceId,
		EncryptingKey = snapshot.EncryptingKey,
		NetworkSessionKey = snapshot.NetworkSessionKey,
		NotifyOnPowerFail = snapshot.NotifyOnPowerFail,
		Region = snapshot.Region,
		SlotNumber = snapshot.SlotNumber,
		Timeout = snapshot.Timeout,
		UniqueId = snapshot.UniqueId
	};

	/// <summary>
	/// The arguments are positional and include six strings and four ints, so swapping two of the
	/// same type would still compile but put values in the wrong fields. A null Device throws here.
	/// </summary>
	public LoraInterfaceSnapshot CreateSnapshot() =>
		new(UniqueId,
			SlotNumber,
			Device.CreateSnapshot(),
			Region,
			DataRate, 
			AdaptiveMode,
			NotifyOnPowerFail,
			Timeout,
			ActivationType, 
			DeviceAddress,
			NetworkSessionKey,
			ApplicationSessionKey,
			ApplicationId,
			DeviceId,
			EncryptingKey);
}
