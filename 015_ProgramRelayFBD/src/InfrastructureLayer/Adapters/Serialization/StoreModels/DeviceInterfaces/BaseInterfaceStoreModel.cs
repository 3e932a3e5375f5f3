namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.DeviceInterfaces;

/// <summary>
/// Base for stored device interfaces; Discriminator picks the concrete type when an interface is
/// read back.
/// </summary>
public abstract class BaseInterfaceStoreModel : IDiscriminator
{
    public abstract int Discriminator { get; }
}
