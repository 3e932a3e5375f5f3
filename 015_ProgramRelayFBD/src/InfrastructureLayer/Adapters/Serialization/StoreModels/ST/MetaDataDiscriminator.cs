/*
 * Discriminates ST metadata store models: Function is one and FunctionBlock is two.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;

public enum MetaDataDiscriminator
{
    None = 0,
    Function,
    FunctionBlock
}
