/*
 * Interface store model for a device working as a slave, carrying its main device model, with
 * discriminator 2.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DeviceInterfaces;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels;

public class InterfaceWhenDeviceAsSlaveStoreModel : BaseInterfaceStoreModel
{
	public MainDeviceStoreModel MainDeviceModel { get; init; } = null!;

	public override int Discriminator => 2;
}
