/*
 * Abstract root for stored device-difference records; each subtype supplies a fixed integer
 * Discriminator for its kind.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.DeviceDifferences;

public abstract class BaseDeviceDifferencesStoreModel : IDiscriminator
{
    public abstract int Discriminator { get; }
}
