/*
 * Abstract base for stored program elements, each reporting a numeric discriminator; the shown
 * subtypes use 1 to 4.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;

public abstract class BaseProgramElementStoreModel : IDiscriminator
{
    public abstract int Discriminator { get; }
}
