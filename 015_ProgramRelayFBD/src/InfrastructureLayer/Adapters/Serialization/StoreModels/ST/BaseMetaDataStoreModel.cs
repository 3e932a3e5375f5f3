/*
 * Abstract base making each metadata store model report a numeric discriminator; functions use 1
 * and function blocks use 2.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;

public abstract class BaseMetaDataStoreModel : IDiscriminator
{
    public abstract int Discriminator { get; }
}
