/*
 * Abstract base for stored variable kinds; VariableTranslator maps each concrete subtype to and
 * from its domain variable info.
 */
using ProgramRelayFBD.DomainLayer.VariableDescriptors;

namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Variables;

public abstract class BaseVariableStoreModel : IDiscriminator
{
    #region IDiscriminator members

    public abstract int Discriminator { get; }

    #endregion
}
