/*
 * Abstract base that makes every project setting model report a numeric discriminator.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ProjectSettings;

public abstract class BaseProjectSettingStoreModel : IDiscriminator
{

    public abstract int Discriminator { get; }
}
