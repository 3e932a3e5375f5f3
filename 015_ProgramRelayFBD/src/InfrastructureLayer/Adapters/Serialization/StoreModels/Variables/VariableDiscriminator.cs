/*
 * Discriminates variable store models by kind, from RamVariable at one to RamArrayElementVariable
 * at seven.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Variables;

public enum VariableDiscriminator
{
    None = 0,
    RamVariable,
    NetworkVariable,
    RemoteVariable,
    ServiceVariable,
    EmptyVariable,
    RamArrayVariable,
    RamArrayElementVariable,
}
