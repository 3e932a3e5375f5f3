/*
 * Abstract root of element store models; subclasses supply an integer Discriminator.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

public abstract class BaseElementStoreModel : IDiscriminator
{
    public abstract int Discriminator { get; }
}
