/*
 * Common base for macro property store models, each exposing a fixed integer type tag.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Elements
{
    public abstract class BaseMacroPropertyStoreModel: IDiscriminator
    {
        public abstract int Discriminator { get; }
    }
}
