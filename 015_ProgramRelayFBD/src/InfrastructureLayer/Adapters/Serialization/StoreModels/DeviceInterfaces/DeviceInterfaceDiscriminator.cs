/*
 * Discriminates device interface store models as RS-485 or device-as-slave, with None as zero.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DeviceInterfaces;

public enum DeviceInterfaceDiscriminator
{
    None = 0,
    Rs485,
    WhenDeviceAsSlave
}
