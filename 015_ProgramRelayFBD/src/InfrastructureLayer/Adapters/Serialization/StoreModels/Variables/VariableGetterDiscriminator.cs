/*
 * Discriminates variable getter store models as clock or Lora, with None as zero.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.Serialization.StoreModels.Variables;

public enum VariableGetterDiscriminator
{
    None = 0,
    ClockVariable,
    LoraVariable
}
