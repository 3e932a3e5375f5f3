/*
 * Two abstract bases whose only requirement is an integer Discriminator through IDiscriminator;
 * neither holds state.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Variables
{
    public abstract class BaseVariableStoreModel : IDiscriminator
    {
        public abstract int Discriminator { get; }
    }

    public abstract class BaseVariableStoreModelByModbus : IDiscriminator
    {
        public abstract int Discriminator { get; }
    }
}
