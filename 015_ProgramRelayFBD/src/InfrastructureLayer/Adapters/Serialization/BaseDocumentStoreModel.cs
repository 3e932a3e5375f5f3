/*
 * Abstract root of document store models; subclasses supply an integer Discriminator.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

public abstract class BaseDocumentStoreModel : IDiscriminator
{
    public abstract int Discriminator { get; }
}
