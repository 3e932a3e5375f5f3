/*
 * Base for stored external variable references, each carrying the bound variable's id and a
 * discriminator supplied by the subtype.
 */
using ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.VariableReferences;

public abstract class BaseExternalVariableReferenceStoreModel : IDiscriminator
{
	public Guid BindingVariableUniqueId { get; init; }
	public abstract int Discriminator { get; }
}
