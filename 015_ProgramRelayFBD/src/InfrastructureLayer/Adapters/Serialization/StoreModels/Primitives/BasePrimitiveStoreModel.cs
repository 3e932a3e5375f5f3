/*
 * Common base that gives every primitive store model an integer type discriminator.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Primitives;

public abstract class BasePrimitiveStoreModel : IDiscriminator
{
	public abstract int Discriminator { get; }
}
