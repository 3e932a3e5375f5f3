/*
 * Discriminates external variable reference store models by source kind; None is zero, so the
 * other kinds take the values one to three.
 */
namespace ProgramRelayFBD.InfrastructureLayer.Adapters.ContainersVer2.Serialization.StoreModels.VariableReferences;

public enum ExternalVariableReferenceDiscriminator
{
    None = 0,
    ReferenceFromContainer,
    VariableAsCommandReferenceFromMasterModbus,
    VariableReferenceFromSlaveDevice
}
