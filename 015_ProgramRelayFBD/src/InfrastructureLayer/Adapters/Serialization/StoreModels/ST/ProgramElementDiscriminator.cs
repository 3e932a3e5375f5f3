/*
 * Discriminates ST program elements, plain or encrypted, for functions and function blocks.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.ST;

public enum ProgramElementDiscriminator
{
    None = 0,
    Function,
    FunctionBlock,
    EncryptedFunction,
    EncryptedFunctionBlock
}
